/*
 * These tests check the aim dots, the bouncing arrow and the impact previews of each special
 * bubble. Each test builds its own board from text rows, with one character per cell, and adds a
 * launcher and the preview under test. The preview's private marker prefabs are filled in by
 * reflection. Draw then aims straight up at one cell, and Markers reads back the names of the
 * marker copies under the preview. Assertions match these names: each copy is named after the
 * field that supplied its prefab, with "m_" dropped and "(Clone)" added.
 */
using System.Linq;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;
using Xunit;

public class AimTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the engine loop is reset before every test.
    /// </summary>
    public AimTests()
    {
        EngineLoop.Reset();
    }

    /// <summary>
    /// Sets a private instance field by name. GetField returns null for a missing name, so a
    /// misspelled field fails here with a NullReferenceException.
    /// </summary>
    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Builds an inactive template object to hand to a preview as marker art. Its name becomes the
    /// base of the copies' names, for example "impactFilledArtwork" gives
    /// "impactFilledArtwork(Clone)".
    /// </summary>
    private static BubbleArtPoolable Art(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<BubbleArtPoolable>();
    }

    /// <summary>A board of the given rows (one character a cell, '.' empty), a launcher on it and
    /// the preview with its three marker prefabs.</summary>
    private static (T preview, BubbleLauncher launcher) Setup<T>(params string[] rows) where T : BaseImpactAimline
    {
        // The rows are joined with newlines into a temp file, and the board loads from that file,
        // so row 0 is the first string.
        var board = new GameObject("Board").AddComponent<Board>();
        Program.LoadBubbles(board, ServiceTests.WriteTemp(string.Join("\n", rows)), Program.CreateBubblePrefab());
        var launcher = new GameObject("Launcher").AddComponent<BubbleLauncher>();
        launcher.board = board;
        launcher.bubbleQueue = launcher.gameObject.AddComponent<BubbleQueue>();
        var preview = new GameObject("Preview").AddComponent<T>();
        // Only fields the preview type actually has are set, because not every preview declares
        // all three markers. Substring(2) strips the "m_" prefix from the name.
        foreach (var field in new[] { "m_impactEmptyArtwork", "m_impactFilledArtwork", "m_landingOnBoardArtwork" })
            if (typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) != null)
                SetField(preview, field, Art(field.Substring(2)));
        return (preview, launcher);
    }

    /// <summary>
    /// Only components under the preview are read, so the template objects are never counted.
    /// </summary>
    private static string[] Markers(BaseImpactAimline preview)
    {
        return preview.GetComponentsInChildren<BubbleArtPoolable>().Select(a => a.name).ToArray();
    }

    /// <summary>
    /// The path runs from the origin one unit up. The impact point is the world position of the
    /// given cell.
    /// </summary>
    private static void Draw(BaseImpactAimline preview, BubbleLauncher launcher, int col, int row)
    {
        var cell = VectorHex.FromColumnRowCoordinates(col, row);
        preview.DrawImpactAimline(launcher, new[] { Vector2.zero, Vector2.up }, launcher.board.GetWorldPosition(cell), cell);
    }

    [Fact]
    public void AimDotsFollowThePathTintedByBubbleColour()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var circlePrefab = new GameObject("circle");
        circlePrefab.AddComponent<AimLineCircle>().spriteRenderer = circlePrefab.AddComponent<SpriteRenderer>();
        var normal = new GameObject("line").AddComponent<NormalAimLine>();
        normal.circlePrefab = circlePrefab;
        normal.circleMaterial = new Material("dot");
        var aimLine = normal.gameObject.AddComponent<AimLine>();
        aimLine.normalAimLine = normal;
        SetField(aimLine, "m_colorPairsArray", new[] { new ColorUnityColorPair { m_colorMask = BubbleColorMask.blue, m_unityColor = Color.blue } });
        aimLine.SetColorMask(BubbleColorMask.blue);
        aimLine.SetWorldSpacePoints(new[] { Vector2.zero, new Vector2(0f, 2f) });
        EngineLoop.Step(0.1f);
        // The prefab also carries an AimLineCircle, so it is left out of the count of dots.
        var dots = Object.FindObjectsOfType<AimLineCircle>().Where(d => d != circlePrefab.GetComponent<AimLineCircle>()).ToArray();
        Assert.Equal(5, dots.Length);
        Assert.Equal(Color.blue, dots[0].spriteRenderer.material.color);
        Assert.Equal(0.3f, dots[0].transform.position.y, 3);

        // A moved end point, with as many points as before, moves the dots too.
        aimLine.SetWorldSpacePoints(new[] { Vector2.zero, new Vector2(1f, 2f) });
        EngineLoop.Step(0.1f);
        Assert.Contains(Object.FindObjectsOfType<AimLineCircle>(), d => d.transform.position.x > 0.1f);
        // A path shorter than every dot drops them all without an error and fills again.
        var logged = new System.Collections.Generic.List<LogType>();
        // Every log type is collected, so the test can prove that no exception was logged while
        // the dots were dropped.
        Debug.logMessageReceived += (text, type) => logged.Add(type);
        aimLine.SetWorldSpacePoints(new[] { Vector2.zero, new Vector2(0f, 0.1f) });
        EngineLoop.Run(2, 0.1f);
        Assert.DoesNotContain(LogType.Exception, logged);
        // Apart from the prefab, exactly one dot is left after two steps on the short path.
        Assert.Single(Object.FindObjectsOfType<AimLineCircle>(), d => d != circlePrefab.GetComponent<AimLineCircle>());
    }

    [Fact]
    public void BounceArrowBobsUpAndBack()
    {
        var arrow = new GameObject("arrow");
        arrow.AddComponent<BounceArrow>();
        // Six steps of 0.1 s reach a height of 0.6. Five more steps bring the arrow back to 0.
        EngineLoop.Run(6, 0.1f);
        Assert.Equal(0.6f, arrow.transform.localPosition.y, 3);
        EngineLoop.Run(5, 0.1f);
        Assert.Equal(0f, arrow.transform.localPosition.y, 3);
    }

    [Fact]
    public void SingleBubbleMarksLandingCellAndMarkersDoNotPileUp()
    {
        // Drawing twice at the same cell must reuse the one landing marker rather than add a
        // second.
        var (preview, launcher) = Setup<SingleBubbleImpactAimline>("...", "...");
        Draw(preview, launcher, 1, 1);
        Draw(preview, launcher, 1, 1);
        var markers = preview.GetComponentsInChildren<BubbleArtPoolable>();
        Assert.Single(markers);
        Assert.Equal(launcher.board.GetWorldPosition(VectorHex.FromColumnRowCoordinates(1, 1)), markers[0].transform.position);
        preview.ClearImpactAimline(launcher);
        Assert.Empty(Markers(preview));
    }

    [Fact]
    public void VerticalZapMarksTheColumnAboveAndFewerAtTheEdge()
    {
        // The board has 13 rows of six empty cells, with a single red bubble at column 2, row 11.
        // Aiming at column 3, row 12 gives 15 markers, one of them on the red bubble. Aiming at
        // column 0 gives 10, because part of the shape falls off the board.
        var rows = Enumerable.Repeat("......", 13).ToArray();
        rows[11] = "..r...";
        var (preview, launcher) = Setup<VerticalZapImpactAimline>(rows);
        Draw(preview, launcher, 3, 12);
        var markers = Markers(preview);
        Assert.Equal(15, markers.Length);
        Assert.Single(markers, "impactFilledArtwork(Clone)");
        Draw(preview, launcher, 0, 12);
        Assert.Equal(10, Markers(preview).Length);
    }

    [Fact]
    public void HorizontalZapWalksToTheEdgeOrTwentyCells()
    {
        // One blue bubble at column 0 and four empty cells. Aiming at column 2 gives five markers
        // with one filled. A 30-wide row aimed at column 0 stops at 21 markers.
        var (preview, launcher) = Setup<HorizontalZapImpactAimline>("b....");
        Draw(preview, launcher, 2, 0);
        Assert.Equal(5, Markers(preview).Length);
        Assert.Single(Markers(preview), "impactFilledArtwork(Clone)");
        var (wide, wideLauncher) = Setup<HorizontalZapImpactAimline>(new string('.', 30));
        Draw(wide, wideLauncher, 0, 0);
        Assert.Equal(21, Markers(wide).Length);
    }

    [Theory]
    [InlineData(typeof(RainbowImpactAimline), 2, 2, 7, 3)]
    [InlineData(typeof(RainbowImpactAimline), 0, 0, 3, 2)]
    [InlineData(typeof(HeftySuperImpactAimline), 3, 3, 19, 1)]
    [InlineData(typeof(BrainySuperImpactAimline), 0, 5, 10, 3)]
    [InlineData(typeof(SmurfetteSuperImpactAimline), 5, 10, 23, 0)]
    public void AreaPreviewsMarkTheirShapeAndFewerAtTheEdge(System.Type kind, int col, int row, int markers, int filled)
    {
        // Setup is generic, but the type arrives as test data, so it is called through
        // MakeGenericMethod. The rows array is the single argument for its params parameter.
        var setup = typeof(AimTests).GetMethod(nameof(Setup), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(kind);
        // Every row holds two red bubbles and then eight empty cells, so the filled count shows
        // how much of the first two columns a shape covers.
        var rows = Enumerable.Repeat("rr........", 12).ToArray();
        // The value tuple comes back boxed, so its two parts are read through ITuple.
        var pair = (System.Runtime.CompilerServices.ITuple)setup.Invoke(null, new object[] { rows });
        var (preview, launcher) = ((BaseImpactAimline)pair[0], (BubbleLauncher)pair[1]);
        Draw(preview, launcher, col, row);
        Assert.Equal(markers, Markers(preview).Length);
        // Every area preview has exactly one landing marker.
        Assert.Single(Markers(preview), "landingOnBoardArtwork(Clone)");
        Assert.Equal(filled, Markers(preview).Count(m => m == "impactFilledArtwork(Clone)"));
    }

    [Fact]
    public void ClumsyHandsTheBubblesOnItsPathToTheActiveBounceBubble()
    {
        // The top row has red and blue at columns 0 and 1. A bounce super bubble is made the
        // active bubble, so the preview hands it the bubbles its path crosses.
        var (preview, launcher) = Setup<ClumsySuperImpactAimline>("rb.", "...");
        var bounce = new GameObject("bounce").AddComponent<BounceSuperBubble>();
        launcher.bubbleQueue.activeBubble = bounce;
        var cell = VectorHex.FromColumnRowCoordinates(0, 1);
        Vector2 impact = launcher.board.GetWorldPosition(cell);
        // The path rises three units from below straight to the impact at column 0, row 1.
        preview.DrawImpactAimline(launcher, new[] { impact + Vector2.down * 3f, impact }, impact, cell);
        // Colours are sorted before comparing, so the order in which bubbles are collected does
        // not matter.
        Assert.Equal(new[] { "blue", "red" }, bounce.BubblesToPop.Select(b => b.GetComponent<ColoredBubble>().bubbleColorMask.ToString()).OrderBy(c => c));
        Assert.Equal(new[] { "impactEmptyArtwork(Clone)", "impactFilledArtwork(Clone)", "impactFilledArtwork(Clone)" }, Markers(preview));

        // An aim whose path crosses no bubble leaves the bounce bubble nothing to pop.
        cell = VectorHex.FromColumnRowCoordinates(2, 1);
        impact = launcher.board.GetWorldPosition(cell);
        preview.DrawImpactAimline(launcher, new[] { impact + Vector2.down * 3f, impact }, impact, cell);
        // The path to column 2 crosses no bubble, so the list left from the previous draw must be
        // emptied.
        Assert.Empty(bounce.BubblesToPop);
    }

    [Fact]
    public void ColorClearMarksTheHitColourButNotUnderFog()
    {
        // Red sits at (0,0), (2,0), (1,1) and (2,1). A fog bubble then replaces (2,1).
        var (preview, launcher) = Setup<ColorClearBoosterImpactAimline>("rbr", "brr");
        var shooter = new GameObject("shooter").AddComponent<BubbleShooter>();
        new GameObject("manager").AddComponent<ColorClearBoosterBubbleManager>().transform.SetParent(shooter.transform);
        ((Board)launcher.board).SetCell(VectorHex.FromColumnRowCoordinates(2, 1), new GameObject("fog").AddComponent<FogBubble>(), 1);
        // One step runs the new shooter and its manager before the draw.
        EngineLoop.Step(0.1f);
        Draw(preview, launcher, 0, 0);
        // Aiming at red (0,0) marks the three red cells not under fog, plus the landing marker.
        Assert.Equal(new[] { "landingOnBoardArtwork(Clone)", "impactFilledArtwork(Clone)", "impactFilledArtwork(Clone)", "impactFilledArtwork(Clone)" }, Markers(preview));
    }
}
