// Aim jobs: builds the aim line and the bouncing arrow as a scene would hold them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public static partial class Program
{
    /// <summary>
    /// Each job is registered under its name with a usage text; the colour choices and preview
    /// kinds in the usage are built from BubbleColorMaskExtensions.GetValues and the PreviewKinds
    /// keys, so the help text follows those lists.
    /// </summary>
    static partial void RegisterAreaJobs()
    {
        Add("aimline", "<x,y> <x,y> [<x,y>...] <colour: " + string.Join("|", BubbleColorMaskExtensions.GetValues()) + ">", RunAimLine);
        Add("bounce", "[frames]", RunBounce);
        Add("preview", "<" + string.Join("|", PreviewKinds.Keys) + "> <board file> <col> <row>", RunPreview);
    }

    /// <summary>The shot preview of each kind that the preview job takes.</summary>
    private static readonly Dictionary<string, Type> PreviewKinds = new Dictionary<string, Type>
    {
        { "single", typeof(SingleBubbleImpactAimline) }, { "rainbow", typeof(RainbowImpactAimline) },
        { "hefty", typeof(HeftySuperImpactAimline) }, { "brainy", typeof(BrainySuperImpactAimline) },
        { "smurfette", typeof(SmurfetteSuperImpactAimline) }, { "vzap", typeof(VerticalZapImpactAimline) },
        { "hzap", typeof(HorizontalZapImpactAimline) }, { "clumsy", typeof(ClumsySuperImpactAimline) },
        { "colorclear", typeof(ColorClearBoosterImpactAimline) }
    };

    /// <summary>The cell of the board whose centre is at the given world position.</summary>
    private static string CellAt(Board board, Vector3 position)
    {
        // Scans the cells row by row and returns the first whose world centre lies within 0.01
        // units of the position, so a call costs up to rows × columns lookups; a 10 by 8 board
        // checks at most 80 centres.
        for (int row = 0; row < board.rows; row++)
            for (int col = 0; col < board.columns; col++)
                if (Vector3.Distance(board.GetWorldPosition(VectorHex.FromColumnRowCoordinates(col, row)), position) < 0.01f)
                    return "(" + col + "," + row + ")";
        // A position that matches no cell centre, such as one off the board, prints as the vector
        // itself instead of failing.
        return position.ToString();
    }

    /// <summary>
    /// Loads a board from the file and sets up a shooter and a launcher whose queue holds a
    /// BounceSuperBubble as its active bubble. Adds one preview of the chosen kind and draws it for
    /// a straight shot from the launcher to the given cell. Then prints the markers drawn, what the
    /// bounce bubble would pop, and how many markers remain after clearing.
    /// </summary>
    private static void RunPreview(string[] args)
    {
        Type kind;
        // An unknown kind throws before any scene object is created.
        if (!PreviewKinds.TryGetValue(Arg(args, 0, "kind"), out kind))
            throw new ArgumentException("unknown preview kind " + args[0]);
        var board = CreateBoardScene(0f);
        LoadBubbles(board, Arg(args, 1, "board file"), CreateBubblePrefab());
        // Column and row are parsed with the invariant culture and combined into one hex
        // coordinate.
        var cell = VectorHex.FromColumnRowCoordinates(int.Parse(Arg(args, 2, "col"), CultureInfo.InvariantCulture),
            int.Parse(Arg(args, 3, "row"), CultureInfo.InvariantCulture));

        var shooter = new GameObject("BubbleShooter").AddComponent<BubbleShooter>();
        new GameObject("ColorClearBoosterBubbleManager").AddComponent<ColorClearBoosterBubbleManager>().transform.SetParent(shooter.transform);
        var launcher = new GameObject("BubbleLauncher").AddComponent<BubbleLauncher>();
        // The launcher sits at y -6, below the board whose top-left cell is at (-3, 4), so the
        // shot path runs upward.
        launcher.transform.position = new Vector3(0f, -6f, 0f);
        launcher.board = board;
        launcher.bubbleQueue = launcher.gameObject.AddComponent<BubbleQueue>();
        var bounce = new GameObject("BounceSuperBubble").AddComponent<BounceSuperBubble>();
        // Making the bounce bubble the active bubble lets its BubblesToPop be read after drawing.
        launcher.bubbleQueue.activeBubble = bounce;

        // AddComponent with a runtime type returns a plain Component; the cast requires each kind
        // in PreviewKinds to derive from BaseImpactAimline.
        var preview = (BaseImpactAimline)new GameObject(kind.Name).AddComponent(kind);
        // Each artwork field gets an object named empty, filled or landing, so every printed
        // marker shows which artwork it came from.
        foreach (var (name, fieldName) in new[] { ("empty", "m_impactEmptyArtwork"), ("filled", "m_impactFilledArtwork"), ("landing", "m_landingOnBoardArtwork") })
        {
            // Type.GetField does not return a field that is private to a base class; when the kind
            // lacks the field, the result is null and the null-conditional skips the assignment.
            var field = kind.GetField(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var art = new GameObject(name);
            art.SetActive(false);
            field?.SetValue(preview, art.AddComponent<BubbleArtPoolable>());
        }
        // One 0.1 s step gives the newly added components a frame before drawing.
        EngineLoop.Step(0.1f);

        // The impact point is the cell's world centre with z dropped by the cast to Vector2.
        var impact = (Vector2)board.GetWorldPosition(cell);
        preview.DrawImpactAimline(launcher, new[] { (Vector2)launcher.transform.position, impact }, impact, cell);
        // The default GetComponentsInChildren overload skips inactive objects, so only active
        // markers are counted and printed.
        var markers = preview.GetComponentsInChildren<BubbleArtPoolable>();
        Console.WriteLine(kind.Name + " landing at " + CellAt(board, impact) + ": " + markers.Length + " markers");
        foreach (var marker in markers)
            Console.WriteLine("  " + CellAt(board, marker.transform.position) + " " + marker.name.Replace("(Clone)", ""));
        if (bounce.BubblesToPop != null)
            Console.WriteLine("BounceSuperBubble will pop: " + string.Join(", ", bounce.BubblesToPop.Select(b => CellAt(board, b.transform.position))));
        preview.ClearImpactAimline(launcher);
        // Counting again after ClearImpactAimline shows how many active markers clearing left
        // under the preview.
        Console.WriteLine("after clear: " + preview.GetComponentsInChildren<BubbleArtPoolable>().Length + " markers");
    }

    /// <summary>
    /// Exactly one comma is accepted: "1.5,-2" gives (1.5, -2), while "3" or "1,2,3" throws. The
    /// invariant culture makes the dot the decimal separator on any machine.
    /// </summary>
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
        // The camera is tagged MainCamera, the tag Unity's Camera.main looks up.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var circlePrefab = new GameObject("AimLineCircle");
        var circle = circlePrefab.AddComponent<AimLineCircle>();
        circle.spriteRenderer = circlePrefab.AddComponent<SpriteRenderer>();
        // The circle object stays inactive as a template for the dots.
        circlePrefab.SetActive(false);

        var lineObject = new GameObject("AimLine");
        var normal = lineObject.AddComponent<NormalAimLine>();
        normal.circlePrefab = circlePrefab;
        normal.circleMaterial = new Material("AimLineCircle");
        var aimLine = lineObject.AddComponent<AimLine>();
        aimLine.normalAimLine = normal;
        // Colours are matched to mask values by position: the first value gets white, the second
        // red, and so on. This indexing holds for at most seven values.
        var colors = new[] { Color.white, Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, new Color(1f, 0.5f, 0f) };
        var pairs = BubbleColorMaskExtensions.GetValues()
            .Select((mask, i) => new ColorUnityColorPair { m_colorMask = mask, m_unityColor = colors[i] }).ToArray();
        // m_colorPairsArray is a non-public field of AimLine, so it is set by reflection. If it is
        // renamed, GetField returns null and SetValue throws.
        typeof(AimLine).GetField("m_colorPairsArray", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(aimLine, pairs);
        return aimLine;
    }

    /// <summary>
    /// Every argument but the last is a point and the last is the colour, so "0,0 1,5 red" draws
    /// one segment in red. Fewer than three arguments throw.
    /// </summary>
    private static void RunAimLine(string[] args)
    {
        if (args.Length < 3)
            throw new ArgumentException("needs at least two points and a colour");
        var points = args.Take(args.Length - 1).Select(ParsePoint).ToArray();
        BubbleColorMask colour;
        // Enum.TryParse without the ignore-case flag matches names case-sensitively.
        if (!Enum.TryParse(args[args.Length - 1], out colour))
            throw new ArgumentException("unknown colour " + args[args.Length - 1]);
        var aimLine = CreateAimLine();
        aimLine.SetColorMask(colour);
        aimLine.SetWorldSpacePoints(points);
        // Over three 0.1 s frames, every active AimLineCircle is printed with its distance along
        // the line; FindObjectsOfType leaves out the inactive circle template.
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
        // Defaults to 12 frames, or 1.2 s at 0.1 s a step; zero or a negative count prints
        // nothing.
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
