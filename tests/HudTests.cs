/*
 * Exercises the boss, the boss HUD, the coin-count HUD, the objective HUD and the gameplay slide
 * panels by driving them through the simulated EngineLoop. Each test builds its objects through
 * Program factory methods, calls the component methods a game would call, advances time with Step
 * or RunFor, and then checks component state: renderer and active flags, meter fill amounts, text,
 * and animator triggers and parameters. The constructor resets EngineLoop so each test starts from
 * a fresh loop. Log-based checks subscribe to Debug.logMessageReceived and filter by message text
 * or log type.
 */
using System.Collections.Generic;
using System.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    public HudTests()
    {
        EngineLoop.Reset();
    }

    /// <summary>
    /// Includes inactive meters because of the true argument, so a hidden meter still contributes
    /// its fill value, in child order.
    /// </summary>
    private static float[] Meters(BossHud hud)
    {
        return hud.GetComponentsInChildren<ImageFillMeter>(true).Select(m => m.GetComponent<Image>().fillAmount).ToArray();
    }

    [Fact]
    public void BossIntroHitsAndDeathDriveAnimatorRendererAndLifeMeters()
    {
        var boss = Program.CreateBoss(2f);
        var meshRenderer = boss.GetComponent<MeshRenderer>();
        var animator = boss.GetComponentInChildren<Animator>(true);
        Assert.False(meshRenderer.enabled);
        Assert.False(animator.gameObject.activeSelf);
        // Intro does not show the boss in the same call; the renderer stays off until the next
        // EngineLoop.Step.
        boss.Intro();
        Assert.False(meshRenderer.enabled);
        EngineLoop.Step();
        Assert.True(meshRenderer.enabled);
        Assert.True(animator.gameObject.activeSelf);

        var mode = new GameObject("BossMode").AddComponent<BossBubbleShooter>();
        mode.hasRainbowChest = true;
        var hud = Program.CreateBossHud();
        hud.SetUp(mode);
        hud.Begin();
        boss.GetHit();
        mode.bossLife = 0.5f;
        // A quarter second after life drops to 0.5, every meter is still partway there, between
        // 0.74 and 0.76. Another second later both read exactly 0.5, so the meters move over time
        // rather than jumping.
        EngineLoop.RunFor(0.25f);
        Assert.All(Meters(hud), fill => Assert.InRange(fill, 0.74f, 0.76f));
        EngineLoop.RunFor(1f);
        Assert.Equal(new[] { 0.5f, 0.5f }, Meters(hud));
        Assert.Contains("gargamel", hud.GetComponentsInChildren<Image>().Last().sprite.name);
        boss.LowHealth();
        boss.Die();
        // Only GetHit and Die appear in the trigger list, in call order. LowHealth shows up only
        // through the WhichIdle integer, which reads 1 afterwards.
        Assert.Equal(new[] { "GetHitState", "DeathState" }, animator.triggers);
        Assert.Equal(1, animator.GetInteger("WhichIdle"));
        Assert.Equal("Default", meshRenderer.sortingLayerName);
        hud.Finish();
        Assert.False(hud.gameObject.activeSelf);
    }

    [Fact]
    public void BossSoundEffectsAreSkippedWhileTheIntroSoundPlays()
    {
        var boss = Program.CreateBoss(2f);
        var skipped = new List<string>();
        // The handler collects any log line containing "did not play". Nothing here removes it.
        Debug.logMessageReceived += (text, type) => { if (text.Contains("did not play")) skipped.Add(text); };
        boss.Intro();
        boss.GetHit();
        // A hit during the intro logs one skip. After 2.1 seconds the intro sound has finished, so
        // the second hit plays and the count stays at one.
        Assert.Single(skipped);
        EngineLoop.RunFor(2.1f);
        boss.GetHit();
        Assert.Single(skipped);
    }

    [Fact]
    public void BossHudTurnsOffForAModeWithoutABoss()
    {
        var hud = Program.CreateBossHud();
        // A plain BubbleShooter is not a BossBubbleShooter, so SetUp hides the HUD and each of its
        // meters instead of binding to it.
        hud.SetUp(new GameObject("PlainMode").AddComponent<QuameVio.BubbleShooter.BubbleShooter>());
        Assert.False(hud.gameObject.activeSelf);
        Assert.All(hud.GetComponentsInChildren<ImageFillMeter>(true), meter => Assert.False(meter.gameObject.activeSelf));
    }

    [Fact]
    public void CoinHudCountsTowardTheNewCountAndHandsOnShopClicksUntilDestroyed()
    {
        var hud = Program.CreateCoinCountHud();
        int clicks = 0;
        hud.ShopButtonClickAction += () => clicks++;
        hud.Init(100);
        EngineLoop.Step();
        var text = hud.GetComponent<Text>();
        Assert.Equal("100", text.text);
        hud.HandleNewCoinCount(300);
        EngineLoop.Step();
        // One step after the new count, the text lies strictly between the old and new values, so
        // it counts up over several frames. It reaches 300 within 3 seconds.
        Assert.InRange(int.Parse(text.text), 101, 299);
        EngineLoop.RunFor(3f);
        Assert.Equal("300", text.text);
        var button = hud.GetComponent<Button>();
        button.onClick.Invoke();
        // Destroy takes effect at the next Step. After that the button's second click no longer
        // reaches the subscriber, so the count stays at one.
        Object.Destroy(hud.gameObject);
        EngineLoop.Step();
        button.onClick.Invoke();
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void ObjectiveHudCountsTargetBubblesAndLogsAWinWithBubblesLeft()
    {
        var board = Program.CreateBoardScene(0f);
        // The two-row layout gives the PopBubbles mode three tracked bubbles.
        Program.LoadBubbles(board, ServiceTests.WriteTemp("rRB\ngY"), Program.CreateBubblePrefab());
        var mode = new GameObject("Mode").AddComponent<LannodexBubbleShooter>();
        mode.levelData = new Program.JsonLevel { GameMode = GameMode.PopBubbles.ToString() };
        mode.Board = board;
        var hud = Program.CreateObjectiveHud();
        hud.Setup(mode);
        Assert.Equal(3, hud.TotalTrackedBubbles);
        // Clearing cell (1, 0) removes one tracked bubble, and the text shows 2 once
        // RefreshBubbleQuantity has run.
        board.SetCell(VectorHex.FromColumnRowCoordinates(1, 0), null);
        hud.RefreshBubbleQuantity();
        var text = hud.GetComponentInChildren<Text>(true);
        Assert.Equal("2", text.text);
        var errors = new List<string>();
        Debug.logMessageReceived += (message, type) => { if (type == LogType.Error) errors.Add(message); };
        mode.StartWin();
        // Winning while tracked bubbles remain logs exactly one error, and that error reports how
        // many were left.
        Assert.Contains("Game won with 2 remaining", Assert.Single(errors));
    }

    [Fact]
    public void ObjectiveHudHidesOutsideThePopBubblesModeAndRejectsOtherShooters()
    {
        var mode = new GameObject("Mode").AddComponent<LannodexBubbleShooter>();
        mode.levelData = new Program.JsonLevel { GameMode = GameMode.RescueSmurf.ToString() };
        var hud = Program.CreateObjectiveHud();
        var objective = hud.GetComponentInChildren<SingleBubbleObjectiveHud>(true);
        // The objective is forced active first, so the later inactive check proves Setup hid it
        // for RescueSmurf rather than it starting hidden.
        objective.gameObject.SetActive(true);
        hud.Setup(mode);
        Assert.False(objective.gameObject.activeSelf);
        var errors = new List<string>();
        Debug.logMessageReceived += (message, type) => { if (type == LogType.Error) errors.Add(message); };
        // A shooter that is not a LannodexBubbleShooter is refused with one error naming the type
        // that was received.
        hud.Setup(new GameObject("Plain").AddComponent<QuameVio.BubbleShooter.BubbleShooter>());
        Assert.Contains("instead received QuameVio.BubbleShooter.BubbleShooter", Assert.Single(errors));
    }

    [Fact]
    public void SlideSetsEachEnabledPanelsBoolWithItsOwnValueAndSkipsDisabledPanels()
    {
        // The third argument is the value a panel takes for SlideOut when sliding out, and SlideIn
        // sets the opposite value. The disabled panel gets no parameters at all.
        var normal = Program.CreateSlidePanel("Normal", true, true);
        var reversed = Program.CreateSlidePanel("Reversed", true, false);
        var disabled = Program.CreateSlidePanel("Disabled", false, true);
        GameplayHudSlide.SlideOut();
        Assert.True(normal.GetBool("SlideOut"));
        Assert.False(reversed.GetBool("SlideOut"));
        Assert.Empty(disabled.parameters);
        GameplayHudSlide.SlideIn();
        Assert.False(normal.GetBool("SlideOut"));
        Assert.True(reversed.GetBool("SlideOut"));
        Assert.Empty(disabled.parameters);
    }
}
