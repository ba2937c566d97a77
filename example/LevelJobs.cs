// Level data jobs: a level written as JSON is saved as a FlatBuffers file, and such a file is
// loaded back and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.Agnostic;
using QuameVio.Smurfs;

public static partial class Program
{
    /// <summary>A level as the JSON input file gives it; field names are those of ILevelData.</summary>
    public sealed class JsonLevel : ILevelData
    {
        /// <summary>
        /// Property names match ILevelData's members. PropertyNameCaseInsensitive also lets JSON
        /// keys differ from them in case.
        /// </summary>
        public string version { get; set; }
        public int rowCount { get; set; }
        public List<BubbleTypeBubbleDataPair> bubbles { get; set; }
        public ColorRandomizer[] colorRandomizers { get; set; }
        public short bubbleCount { get; set; }
        public ObservedList<BubbleColorMask> startingBubbles { get; set; }
        public ColorWeightPair[] colorWeights { get; set; }
        public string GameMode { get; set; }
        public int starScore1 { get; set; }
        public int starScore2 { get; set; }
        public int starScore3 { get; set; }
        public SmurfsLevelData SmurfsData { get; set; }
        public int targetWinRate { get; set; }
    }

    private static void RegisterLevelJobs()
    {
        // "save" turns a JSON level into FlatBuffers bytes. "load" turns a bytes file back into a
        // level and prints it.
        Add("level", "save <level.json> <out.bytes> | load <file.bytes>", args =>
        {
            var loader = new FlatBuffersLoader();
            switch (Arg(args, 0, "save or load"))
            {
                case "save":
                    byte[] bytes;
                    // If conversion fails, the job prints a message and returns before the output
                    // path is read. No file is written, and a missing output path is only reported
                    // after a successful conversion.
                    if (!loader.TryToBytes(ReadJsonLevel(File.ReadAllText(Arg(args, 1, "level.json"))), out bytes))
                    {
                        Console.WriteLine("TryToBytes failed");
                        return;
                    }
                    File.WriteAllBytes(Arg(args, 2, "out.bytes"), bytes);
                    // args[2] exists here, because Arg checked it on the line before.
                    Console.WriteLine("saved " + bytes.Length + " bytes to " + args[2]);
                    break;
                case "load":
                    ILevelData level;
                    // A failed load is printed, not thrown, so the job still exits with 0.
                    if (!loader.TryLoadFromAbsolutePath(Arg(args, 1, "file.bytes"), out level))
                        Console.WriteLine("TryLoadFromAbsolutePath failed: no level data from " + args[1]);
                    else
                        Console.Write(DescribeLevel(level));
                    break;
                default:
                    throw new ArgumentException("level takes save or load");
            }
        });
    }

    /// <summary>
    /// Reads the JSON level. Bubble data values arrive as the editor gives them: whole numbers as
    /// long, true/false as bool, text as string.
    /// </summary>
    public static ILevelData ReadJsonLevel(string json)
    {
        // IncludeFields lets public fields be filled as well as properties. The enum converter
        // accepts enum values written as their names.
        var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        options.Converters.Add(new JsonStringEnumConverter());
        var level = JsonSerializer.Deserialize<JsonLevel>(json, options);
        // A missing bubbles list is looped over as empty, but level.bubbles itself stays null.
        foreach (var bubble in level.bubbles ?? new List<BubbleTypeBubbleDataPair>())
        {
            // Deserializing into object values yields JsonElement, so each value is replaced with
            // a plain CLR value. For example, 3 becomes 3L, true becomes true, and "x" becomes
            // "x". A JSON null becomes null, and a number that does not fit in a long throws
            // FormatException, which Main reports.
            bubble.bubbleData = (bubble.bubbleData ?? new Dictionary<string, object>()).ToDictionary(kvp => kvp.Key, kvp =>
            {
                var e = (JsonElement)kvp.Value;
                switch (e.ValueKind)
                {
                    case JsonValueKind.Number: return (object)e.GetInt64();
                    case JsonValueKind.True:
                    case JsonValueKind.False: return e.GetBoolean();
                    default: return e.GetString();
                }
            });
        }
        return level;
    }

    /// <summary>Every field of the level, then FlatLevelData's queries on it.</summary>
    public static string DescribeLevel(ILevelData level)
    {
        var w = new StringWriter();
        w.WriteLine("version " + level.version + ", GameMode " + level.GameMode + ", rowCount " + level.rowCount + ", bubbleCount " + level.bubbleCount);
        w.WriteLine("starScores " + level.starScore1 + " " + level.starScore2 + " " + level.starScore3 + ", targetWinRate " + level.targetWinRate);
        // Each weight prints as color:weight, with no separator other than the colon.
        w.WriteLine("colorWeights " + string.Join(" ", level.colorWeights.Select(c => c.color + ":" + c.weight)));
        w.WriteLine("startingBubbles " + string.Join(" ", level.startingBubbles));
        foreach (var r in level.colorRandomizers)
            w.WriteLine("colorRandomizer " + r.randomType + " " + r.randomMethod + " blue " + r.blueRandomWeight + " red " + r.redRandomWeight + " green " + r.greenRandomWeight
                + " yellow " + r.yellowRandomWeight + " purple " + r.purpleRandomWeight + " teal " + r.tealRandomWeight);
        var s = level.SmurfsData;
        w.WriteLine("SmurfsData SuperType " + s.SuperType + ", SuperColor " + s.SuperColor + ", SuperBubblesRequired " + s.SuperBubblesRequired
            + ", FreezeBallsRequired " + s.FreezeBallsRequired + ", Location " + s.Location);
        foreach (var c in s.BossCounterAttacks)
            w.WriteLine("counterAttack enabled " + c.enabled + ", health " + c.healthPercent + "%, cover " + c.coverPercent + "%, attacks " + c.numberOfAttacks
                + ", weights red " + c.redWeight + " blue " + c.blueWeight + " yellow " + c.yellowWeight + " green " + c.greenWeight + " teal " + c.tealWeight
                + " purple " + c.purpleWeight + " stone " + c.stoneWeight + " chompy " + c.chompyWeight + " dragonfly " + c.dragonFlyWeight);
        foreach (var b in level.bubbles)
            w.WriteLine("bubble type " + b.bubbleType + ": " + string.Join(", ", b.bubbleData
                .Where(kvp => !(kvp.Value is bool flag && !flag) && !(kvp.Value is IConvertible n && !(n is string) && Convert.ToInt64(n) == 0))
                .Select(kvp => kvp.Key + " " + kvp.Value)));
        w.WriteLine("GetIsBossLevel " + FlatLevelData.GetIsBossLevel(level));
        w.WriteLine("GetSuperSmurfId " + FlatLevelData.GetSuperSmurfId(level));
        var objectives = FlatLevelData.GetLevelCollectObjectives(level);
        // A null objectives result prints "none". An empty one prints nothing after the label.
        w.WriteLine("GetLevelCollectObjectives " + (objectives == null ? "none" : string.Join(" ", objectives.Select(o => o.stringId + " x" + o.totalQuantity))));
        return w.ToString();
    }
}
