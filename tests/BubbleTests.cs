/*
 * These tests check a bubble's life on the board through the engine loop. They cover the order of
 * the events that pop, scheduled pop and drop raise, and returning a falling bubble to the pool.
 * They also cover save data, the on-screen detector hiding art, the bubble counter label and the
 * firework launcher. Each test gets a new board scene and a bubble prefab. Load fills the board
 * from text rows and returns the bubbles sorted by row and then column.
 */
using System.Collections.Generic;
using System.Linq;
using QuameVio.BubbleShooter;
using UnityEngine;
using Xunit;

public class BubbleTests
{
    /// <summary>
    /// The prefab that boards and queues copy bubbles from. The pool keys on its game object.
    /// </summary>
    private readonly ColoredBubble m_prefab;
    private readonly Board m_board;

    // Every scene keeps the camera at y 0: the detector caches the screen edges (5 and -5) once.
    public BubbleTests()
    {
        EngineLoop.Reset();
        m_board = Program.CreateBoardScene(0f);
        m_prefab = Program.CreateBubblePrefab();
    }

    private List<BaseBubble> Load(params string[] rows)
    {
        Program.LoadBubbles(m_board, ServiceTests.WriteTemp(string.Join("\n", rows)), m_prefab);
        // Sorting by row and then column makes the list index follow reading order: "rbg" gives
        // red, blue and green at columns 0, 1 and 2.
        return m_board.GetComponentsInChildren<BaseBubble>().OrderBy(b => b.row).ThenBy(b => b.col).ToList();
    }

    [Fact]
    public void PopScheduleAndDropRaiseTheirEndEventsAfterTheEffect()
    {
        var bubbles = Load("rbg");
        var events = new List<string>();
        foreach (var bubble in bubbles)
            Program.WatchBubble(bubble, line => events.Add(line.Substring(line.IndexOf(' ') + 1)));
        bubbles[0].Pop();
        bubbles[1].SchedulePop(0.5f, true);
        bubbles[2].Drop();
        // Within 0.9 s the red bubble pops at once, the blue one activates and pops at 0.5 s, and
        // red's particles reach the meter.
        EngineLoop.RunFor(0.9f);
        Assert.Equal(new[] { "red (0,0) pop", "blue (1,0) pop scheduled in 0.5s", "green (2,0) drop",
            "red (0,0) particles reached the meter", "blue (1,0) activate", "blue (1,0) pop" }, events);
        // Two more seconds let blue's particles arrive and all three end events fire.
        EngineLoop.RunFor(2f);
        // The dropped bubble falls off screen, so it skips the effect and ends as it pops.
        Assert.Equal(new[] { "blue (1,0) particles reached the meter", "red (0,0) pop end", "blue (1,0) pop end", "green (2,0) drop end" },
            events.Skip(6));
        Assert.True(bubbles[2].isDropped);
        // The Rigidbody2D used for the drop is removed once the drop ends.
        Assert.Null(bubbles[2].GetComponent<Rigidbody2D>());

        // A bubble pooled while it falls comes back on its own layer and without the drop's body.
        bubbles[1].Drop();
        // One step lets the drop begin before the bubble goes back to the pool.
        EngineLoop.Step();
        PoolManager.PoolObject(bubbles[1]);
        var reused = PoolManager.GetInstance(m_prefab.gameObject);
        Assert.Same(bubbles[1].gameObject, reused);
        // The reused object is the same game object, back on layer 0 with no drop body.
        Assert.Equal((0, null), (reused.layer, reused.GetComponent<Rigidbody2D>()));
    }

    [Fact]
    public void RepeatedScheduleOnlyMovesThePopEarlierAndPoppedBubblesIgnoreIt()
    {
        var bubble = Load("r")[0];
        int scheduled = 0;
        // Three schedule calls raise the event only once.
        bubble.PopScheduledEvent += (b, delay) => scheduled++;
        bubble.SchedulePop(2f, false);
        bubble.SchedulePop(0.5f, false);
        bubble.SchedulePop(5f, false);
        // It has popped by 0.6 s, so the 0.5 s delay won over 2 s, and the later 5 s call did not
        // push it back.
        EngineLoop.RunFor(0.6f);
        Assert.True(bubble.isPopped);
        Assert.Equal(1, scheduled);
        // A popped bubble ignores a new schedule and raises nothing.
        bubble.SchedulePop(1f, false);
        Assert.Equal(1, scheduled);
    }

    [Fact]
    public void SaveDataRoundTripsCellAndColourFromStoredNumbers()
    {
        // The rows "." and ".y" put the only bubble, a yellow one, at column 1, row 1.
        var saved = Load(".", ".y")[0].GetSaveData();
        Assert.Equal(new object[] { 1, 1, BubbleColorMask.yellow }, new[] { saved["col"], saved["row"], saved["colorMask"] });
        var fresh = PoolManager.GetInstance(m_prefab.gameObject).GetComponent<ColoredBubble>();
        // The numbers come as longs, and colour mask 8 loads as yellow. The unknown key is
        // ignored.
        fresh.Load(new Dictionary<string, object> { { "col", 3L }, { "row", 2L }, { "colorMask", 8L }, { "unknown", 1 } });
        Assert.Equal((3, 2, BubbleColorMask.yellow), (fresh.col, fresh.row, fresh.bubbleColorMask));
    }

    [Fact]
    public void DetectorHidesBubblesOffScreenAndRestoresThemOnReturnOrRemoval()
    {
        var detector = new GameObject("Detector");
        // The detector is added while inactive, so its board is set before the object becomes
        // active.
        detector.SetActive(false);
        detector.AddComponent<BoardOnScreenDetector>().board = m_board;
        detector.SetActive(true);
        // Twelve single red rows. After one step only row 11 is hidden, below the cached edge.
        var rows = Enumerable.Repeat("r", 12).ToArray();
        var bubbles = Load(rows);
        EngineLoop.Step();
        var hidden = bubbles.Where(b => !b.bubbleArt.GetComponent<SpriteRenderer>().enabled).Select(b => b.row).ToArray();
        Assert.Equal(new[] { 11 }, hidden);

        // Moving the board up 2 units brings row 11 back on screen and pushes row 0 off.
        m_board.transform.position += Vector3.up * 2f;
        EngineLoop.Step();
        Assert.True(bubbles[11].bubbleArt.GetComponent<SpriteRenderer>().enabled);
        Assert.False(bubbles[0].bubbleArt.GetComponent<SpriteRenderer>().enabled);

        // Taking a bubble off the board shows its art again, even though it sits off screen.
        m_board.SetCell(bubbles[0].Position, null);
        Assert.True(bubbles[0].bubbleArt.GetComponent<SpriteRenderer>().enabled);
        Assert.False(bubbles[0].isOnBoard);
    }

    /// <summary>
    /// The label is built inactive, so its private queue and infinity fields are set before it
    /// activates. One step follows.
    /// </summary>
    private static (BubbleQueue queue, TextMesh text, GameObject infinity) Counter(int count, bool infinite)
    {
        var queue = new GameObject("Queue").AddComponent<BubbleQueue>();
        queue.isBubbleInfinite = infinite;
        queue.bubbleCount = count;
        var label = new GameObject("Label");
        label.SetActive(false);
        var text = new GameObject("Text").AddComponent<TextMesh>();
        text.transform.SetParent(label.transform);
        var infinity = new GameObject("Infinity");
        infinity.SetActive(false);
        var component = label.AddComponent<BubbleCounterLabel>();
        typeof(BubbleCounterLabel).GetField("bubbleQueue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, queue);
        typeof(BubbleCounterLabel).GetField("infinitySymbol", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, infinity);
        label.SetActive(true);
        EngineLoop.Step();
        return (queue, text, infinity);
    }

    [Fact]
    public void CounterFollowsTheQueueUnlessItIsInfinite()
    {
        var counted = Counter(7, false);
        Assert.Equal("7", counted.text.text);
        // No step runs between the change and the check, so the label has to update at once.
        counted.queue.bubbleCount--;
        Assert.Equal("6", counted.text.text);

        var infinite = Counter(30, true);
        // An infinite queue shows empty text and the infinity symbol, whatever the count.
        Assert.Equal("", infinite.text.text);
        Assert.True(infinite.infinity.activeSelf);
        infinite.queue.bubbleCount--;
        Assert.Equal("", infinite.text.text);
    }

    [Fact]
    public void FireworksWaitForEveryPopThenDropPerBubbleListeners()
    {
        Load("rb");
        var queue = new GameObject("Queue").AddComponent<BubbleQueue>();
        queue.bubblePrefab = m_prefab;
        queue.bubbleFireworkSpawnPoint = new GameObject("Spawn").transform;
        queue.bubbleCount = 9;
        var launcher = new GameObject("Launcher").AddComponent<BubbleFireworkLauncher>();
        launcher.Init(m_board, queue);
        var colours = new List<BubbleColorMask>();
        int popped = 0, ends = 0;
        launcher.BubbleLaunchedEvent += b => colours.Add(((BaseBubble)b).bubbleColorMask);
        launcher.BubblePopEndedEvent += b => popped++;
        launcher.BubbleFireworkEndEvent += () => ends++;
        // Three fireworks take all nine queued bubbles at once, leaving a count of 0.
        launcher.StartBubbleFireworks(3);
        Assert.Equal(0, queue.bubbleCount);
        EngineLoop.RunFor(3.9f);
        Assert.Equal(3, colours.Count);
        // Fired colours come only from those on the board, red and blue.
        Assert.All(colours, c => Assert.True(c == BubbleColorMask.red || c == BubbleColorMask.blue));
        // At 3.9 s all three bubbles have launched and the end event has fired, but no pop has
        // ended. One more second ends all three pops.
        Assert.Equal((0, 1), (popped, ends));
        EngineLoop.RunFor(1f);
        Assert.Equal((3, 1), (popped, ends));

        launcher.StartBubbleFireworks(2);
        EngineLoop.RunFor(5f);
        // A second run of two adds no launch or pop but raises one more end event.
        Assert.Equal((3, 3, 2), (colours.Count, popped, ends));
    }
}
