// Aim jobs: builds the aim line and the bouncing arrow as a scene would hold them.
using System;
using System.Globalization;
using System.Linq;
using QuameVio.BubbleShooter;
using UnityEngine;

public static partial class Program
{
    static partial void RegisterAreaJobs()
    {
        Add("aimline", "<x,y> <x,y> [<x,y>...] <colour: " + string.Join("|", BubbleColorMaskExtensions.GetValues()) + ">", RunAimLine);
        Add("bounce", "[frames]", RunBounce);
    }

    private static Vector2 ParsePoint(string text)
    {
        var parts = text.Split(',');
        if (parts.Length != 2)
            throw new FormatException("a point is x,y: " + text);
        return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    /// <summary>The aim line with its dot prefab, one colour pair per bubble colour.</summary>
    public static AimLine CreateAimLine()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var circlePrefab = new GameObject("AimLineCircle");
        var circle = circlePrefab.AddComponent<AimLineCircle>();
        circle.spriteRenderer = circlePrefab.AddComponent<SpriteRenderer>();
        circlePrefab.SetActive(false);

        var lineObject = new GameObject("AimLine");
        var normal = lineObject.AddComponent<NormalAimLine>();
        normal.circlePrefab = circlePrefab;
        normal.circleMaterial = new Material("AimLineCircle");
        var aimLine = lineObject.AddComponent<AimLine>();
        aimLine.normalAimLine = normal;
        var colors = new[] { Color.white, Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, new Color(1f, 0.5f, 0f) };
        var pairs = BubbleColorMaskExtensions.GetValues()
            .Select((mask, i) => new ColorUnityColorPair { m_colorMask = mask, m_unityColor = colors[i] }).ToArray();
        typeof(AimLine).GetField("m_colorPairsArray", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(aimLine, pairs);
        return aimLine;
    }

    private static void RunAimLine(string[] args)
    {
        if (args.Length < 3)
            throw new ArgumentException("needs at least two points and a colour");
        var points = args.Take(args.Length - 1).Select(ParsePoint).ToArray();
        BubbleColorMask colour;
        if (!Enum.TryParse(args[args.Length - 1], out colour))
            throw new ArgumentException("unknown colour " + args[args.Length - 1]);
        var aimLine = CreateAimLine();
        aimLine.SetColorMask(colour);
        aimLine.SetWorldSpacePoints(points);
        for (int frame = 1; frame <= 3; frame++)
        {
            EngineLoop.Step(0.1f);
            var dots = UnityEngine.Object.FindObjectsOfType<AimLineCircle>();
            Console.WriteLine("frame " + frame + ": " + dots.Length + " dots, tint " + aimLine.normalAimLine.color);
            foreach (var dot in dots)
                Console.WriteLine("  " + dot.distanceFromOrigin.ToString("F2", CultureInfo.InvariantCulture) + " along -> " + dot.transform.position);
        }
    }

    private static void RunBounce(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 12;
        var arrow = new GameObject("Arrow");
        arrow.AddComponent<BounceArrow>();
        for (int frame = 1; frame <= frames; frame++)
        {
            EngineLoop.Step(0.1f);
            Console.WriteLine("t=" + Time.time.ToString("F1", CultureInfo.InvariantCulture) + "s local y " + arrow.transform.localPosition.y.ToString("F2", CultureInfo.InvariantCulture));
        }
    }
}
