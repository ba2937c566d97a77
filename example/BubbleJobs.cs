// Board and bubble jobs: builds the board, the bubble prefab with its art and pop effect, the
// super meter and the camera as a scene would hold them, then runs the bubbles' lifecycle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public static partial class Program
{
    /// <summary>
    /// Four jobs are registered; each builds its own scene from the arguments.
    /// </summary>
    private static void RegisterBubbleJobs()
    {
        Add("bubbles", "<board file>", RunBubbles);
        Add("onscreen", "<board file> <camera y>", RunOnScreen);
        Add("counter", "<count|infinite>", RunCounter);
        Add("fireworks", "<board file> <n>", RunFireworks);
    }

    /// <summary>The colour of each board file letter.</summary>
    public static readonly Dictionary<char, BubbleColorMask> BubbleLetters = new Dictionary<char, BubbleColorMask>
    {
        { 'r', BubbleColorMask.red }, { 'b', BubbleColorMask.blue }, { 'g', BubbleColorMask.green },
        { 'y', BubbleColorMask.yellow }, { 'p', BubbleColorMask.purple }, { 'o', BubbleColorMask.orange }
    };

    /// <summary>
    /// Searches from the object's own type up through its bases. A private field is found at the
    /// level that declares it, which a single lookup on the derived type would miss. The most
    /// derived match is set, and a name found nowhere throws MissingFieldException naming the
    /// object's type.
    /// </summary>
    private static void SetSerialized(object target, string name, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    private static float ParseFloat(string text)
    {
        // "1.5" reads as 1.5 whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>An inactive ColoredBubble prefab with its art, collider and a pop effect whose
    /// particles outlast its flight to the meter orb.</summary>
    public static ColoredBubble CreateBubblePrefab()
    {
        var art = new GameObject("BubbleArt");
        // The art's SpriteRenderer is the one the on-screen job reads to tell whether a bubble is
        // visible.
        art.AddComponent<BubbleArtPoolable>().spriteRenderer = art.AddComponent<SpriteRenderer>();
        art.SetActive(false);
        var effect = new GameObject("PopEffect");
        effect.AddComponent<PopEffectPoolable>().flightTime = 0.5f;
        effect.AddComponent<ParticleSystem>().duration = 1f;
        effect.SetActive(false);
        var prefab = new GameObject("ColoredBubble");
        // The prefab is deactivated before ColoredBubble is added, so the bubble's Awake is held
        // back and the prefab stays an inactive template for the pool.
        prefab.SetActive(false);
        prefab.AddComponent<CircleCollider2D>();
        var bubble = prefab.AddComponent<ColoredBubble>();
        bubble.artPrefab = art;
        // The art is placed on the prefab's own transform.
        bubble.artPlacement = prefab.transform;
        // popEffectPrefab is set by name through SetSerialized, which also finds it on a base
        // type.
        SetSerialized(bubble, "popEffectPrefab", effect);
        return bubble;
    }

    /// <summary>The camera at the given height, the super meter with its orb at the top of the
    /// view and an empty board whose top-left cell is at (-3, 4).</summary>
    public static Board CreateBoardScene(float cameraY)
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        // At z -10 the camera looks at the board plane, z 0, from in front.
        camera.transform.position = new Vector3(0f, cameraY, -10f);
        new GameObject("SuperManager").AddComponent<SuperManager>();
        var orb = new GameObject("MeterOrb");
        // The orb sits 4.5 units above and 2.5 units right of the camera's centre, so it moves
        // with the camera height.
        orb.transform.position = new Vector3(2.5f, cameraY + 4.5f, 0f);
        new GameObject("SuperMeterHud").AddComponent<SuperMeterHud>().MeterOrbLocationTransform = orb.transform;
        var board = new GameObject("Board").AddComponent<Board>();
        board.transform.position = new Vector3(-3f, 4f, 0f);
        return board;
    }

    /// <summary>Fills the board from a board file, one row a line and one pooled ColoredBubble a
    /// letter ('.' or a space is an empty cell); a capital letter is a target bubble (type 1) of
    /// that colour.</summary>
    public static void LoadBubbles(Board board, string path, ColoredBubble prefab)
    {
        // Reversing, skipping blank lines and reversing again drops trailing blank lines only;
        // leading blank lines stay and count as empty rows.
        var lines = File.ReadAllLines(path).Reverse().SkipWhile(line => line.Trim().Length == 0).Reverse().ToList();
        board.rows = lines.Count;
        // The width is the longest line without trailing whitespace; an empty file gives 0 columns
        // through DefaultIfEmpty.
        board.columns = lines.Select(line => line.TrimEnd().Length).DefaultIfEmpty(0).Max();
        // Row 0 is the file's first line; the inner loop runs over the untrimmed line, so trailing
        // spaces are skipped as empty cells.
        for (int row = 0; row < lines.Count; row++)
            for (int col = 0; col < lines[row].Length; col++)
            {
                char letter = lines[row][col];
                if (letter == '.' || char.IsWhiteSpace(letter))
                    continue;
                BubbleColorMask color;
                // The letter is looked up lower-cased, so 'R' and 'r' are both red; any other
                // letter throws, naming the file.
                if (!BubbleLetters.TryGetValue(char.ToLowerInvariant(letter), out color))
                    throw new FormatException("unknown bubble letter '" + letter + "' in " + path);
                // Every bubble is a pooled instance of the prefab, placed with its colour and
                // type.
                var bubble = PoolManager.GetInstance(prefab.gameObject).GetComponent<ColoredBubble>();
                bubble.bubbleColorMask = color;
                bubble.bubbleType = char.IsUpper(letter) ? 1 : 0;
                board.SetCell(VectorHex.FromColumnRowCoordinates(col, row), bubble);
            }
    }

    private static List<BaseBubble> BubblesOf(Board board)
    {
        // Bubbles are sorted into reading order, row then column. The default overload counts only
        // active bubbles.
        return board.GetComponentsInChildren<BaseBubble>().OrderBy(b => b.row).ThenBy(b => b.col).ToList();
    }

    private static string Describe(IBubble bubble)
    {
        // The cast throws for any IBubble that is not a BaseBubble.
        var baseBubble = (BaseBubble)bubble;
        return baseBubble.bubbleColorMask + " (" + baseBubble.col + "," + baseBubble.row + ")";
    }

    private static string Now()
    {
        return "t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "s ";
    }

    /// <summary>Prints each lifecycle event of the bubble as it is raised.</summary>
    public static void WatchBubble(BaseBubble bubble, Action<string> print)
    {
        // Each handler is added once and never removed here, so it prints for as long as the
        // bubble raises that event.
        bubble.PopEvent += b => print(Now() + Describe(b) + " pop");
        bubble.PopScheduledEvent += (b, delay) => print(Now() + Describe(b) + " pop scheduled in " + delay.ToString(CultureInfo.InvariantCulture) + "s");
        bubble.ActivateEvent += b => print(Now() + Describe(b) + " activate");
        bubble.ParticlesReachedMeterEvent += b => print(Now() + Describe(b) + " particles reached the meter");
        bubble.PopEndEvent += b => print(Now() + Describe(b) + " pop end");
        bubble.DropEvent += b => print(Now() + Describe(b) + " drop");
        bubble.DropEndEvent += b => print(Now() + Describe(b) + " drop end");
    }

    /// <summary>
    /// Needs four bubbles. The first three are watched and given a pop, a pop scheduled for 0.5 s,
    /// and a drop. The fourth is saved and its data loaded into a fresh pooled bubble.
    /// </summary>
    private static void RunBubbles(string[] args)
    {
        var board = CreateBoardScene(0f);
        var prefab = CreateBubblePrefab();
        LoadBubbles(board, Arg(args, 0, "board file"), prefab);
        var bubbles = BubblesOf(board);
        if (bubbles.Count < 4)
            throw new ArgumentException("the board needs at least four bubbles");
        foreach (var bubble in bubbles.Take(3))
            WatchBubble(bubble, Console.WriteLine);
        bubbles[0].Pop();
        bubbles[1].SchedulePop(0.5f, true);
        bubbles[2].Drop();
        // Four seconds cover the scheduled 0.5 s pop followed by the 0.5 s flight and 1 s
        // particles of its pop effect.
        EngineLoop.RunFor(4f);

        var saveData = bubbles[3].GetSaveData();
        Console.WriteLine("saved " + Describe(bubbles[3]) + ": " + string.Join(", ", saveData.Select(kv => kv.Key + "=" + kv.Value)));
        // The fresh bubble's row and column are printed before Load so the change Load makes can
        // be seen.
        var fresh = PoolManager.GetInstance(prefab.gameObject).GetComponent<ColoredBubble>();
        Console.WriteLine("fresh bubble: row " + fresh.row + " col " + fresh.col);
        fresh.Load(saveData);
        Console.WriteLine("loaded bubble: row " + fresh.row + " col " + fresh.col + " colour " + fresh.bubbleColorMask);
    }

    private static void RunOnScreen(string[] args)
    {
        var path = Arg(args, 0, "board file");
        var board = CreateBoardScene(ParseFloat(Arg(args, 1, "camera y")));
        var detectorObject = new GameObject("BoardOnScreenDetector");
        // The detector stays inactive while its board is assigned, so its start-up sees the board;
        // the bubbles are loaded only after it is activated.
        detectorObject.SetActive(false);
        detectorObject.AddComponent<BoardOnScreenDetector>().board = board;
        detectorObject.SetActive(true);
        LoadBubbles(board, path, CreateBubblePrefab());
        var bubbles = BubblesOf(board);
        // Every bubble starts marked as shown, so any bubble hidden at step 0 is reported as
        // having left the screen.
        var shown = bubbles.ToDictionary(b => b, b => true);
        for (int step = 0; step <= 5; step++)
        {
            // Step 0 leaves the board in place; the five later steps raise it by 2 each, moving
            // its top from y 4 to y 14.
            if (step > 0)
                board.transform.position += new Vector3(0f, 2f, 0f);
            EngineLoop.Step();
            Console.WriteLine("board top at y=" + board.transform.position.y.ToString(CultureInfo.InvariantCulture) + ":");
            foreach (var bubble in bubbles)
            {
                // A bubble counts as visible when its art's SpriteRenderer is enabled.
                bool visible = bubble.bubbleArt.GetComponent<SpriteRenderer>().enabled;
                if (visible != shown[bubble])
                    Console.WriteLine("  " + Describe(bubble) + (visible ? " entered the screen" : " left the screen"));
                shown[bubble] = visible;
            }
        }
    }

    private static void RunCounter(string[] args)
    {
        var input = Arg(args, 0, "count or infinite");
        var queue = new GameObject("BubbleQueue").AddComponent<BubbleQueue>();
        queue.isBubbleInfinite = input == "infinite";
        // "infinite" sets the count to 30 together with the infinite flag; any other text must be
        // an integer.
        queue.bubbleCount = queue.isBubbleInfinite ? 30 : int.Parse(input, CultureInfo.InvariantCulture);

        var labelObject = new GameObject("BubbleCounterLabel");
        // The label is inactive while its text, symbol and fields are set, so it starts with them
        // in place.
        labelObject.SetActive(false);
        new GameObject("Text").AddComponent<TextMesh>().transform.SetParent(labelObject.transform);
        var infinity = new GameObject("Infinity");
        infinity.SetActive(false);
        infinity.transform.SetParent(labelObject.transform);
        var label = labelObject.AddComponent<BubbleCounterLabel>();
        SetSerialized(label, "bubbleQueue", queue);
        SetSerialized(label, "infinitySymbol", infinity);
        labelObject.SetActive(true);
        EngineLoop.Step();

        var text = labelObject.GetComponentInChildren<TextMesh>();
        Console.WriteLine("label \"" + text.text + "\" infinity " + (infinity.activeSelf ? "shown" : "hidden"));
        // At most three shots, stopping at zero: a count of 2 prints two lines, ending at "queue
        // 0".
        for (int shot = 0; shot < 3 && queue.bubbleCount > 0; shot++)
        {
            queue.bubbleCount--;
            Console.WriteLine("queue " + queue.bubbleCount + ": label \"" + text.text + "\"");
        }
    }

    private static void RunFireworks(string[] args)
    {
        var path = Arg(args, 0, "board file");
        int count = int.Parse(Arg(args, 1, "bubble count"), CultureInfo.InvariantCulture);
        var board = CreateBoardScene(0f);
        var prefab = CreateBubblePrefab();
        LoadBubbles(board, path, prefab);
        var queue = new GameObject("BubbleQueue").AddComponent<BubbleQueue>();
        queue.bubblePrefab = prefab;
        queue.bubbleFireworkSpawnPoint = new GameObject("FireworkSpawnPoint").transform;
        queue.bubbleFireworkSpawnPoint.position = new Vector3(0f, -4f, 0f);
        // The queue starts with 12 bubbles, while the firework count comes from the arguments.
        queue.bubbleCount = 12;

        var launcher = new GameObject("BubbleFireworkLauncher").AddComponent<BubbleFireworkLauncher>();
        launcher.Init(board, queue);
        bool ended = false;
        int launched = 0, popped = 0;
        launcher.BubbleFireworkStartEvent += () => Console.WriteLine(Now() + "fireworks start, queue " + queue.bubbleCount + ", colours " + board.levelBubbleColors);
        launcher.BubbleFireworkEndEvent += () => { ended = true; Console.WriteLine(Now() + "fireworks end"); };
        launcher.BubbleLaunchedEvent += b => { launched++; Console.WriteLine(Now() + "launched " + ((BaseBubble)b).bubbleColorMask); };
        launcher.BubblePopEndedEvent += b => { popped++; Console.WriteLine(Now() + "popped " + ((BaseBubble)b).bubbleColorMask); };
        launcher.StartBubbleFireworks(count);
        // Steps until the fireworks have ended, every launched bubble has popped and the launcher
        // is no longer playing, up to 6000 frames.
        for (int frame = 0; frame < 6000 && !(ended && popped == launched && !launcher.isPlaying); frame++)
            EngineLoop.Step();
        Console.WriteLine("launched " + launched + ", popped " + popped);
    }
}
