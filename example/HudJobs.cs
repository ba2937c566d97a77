// Boss and HUD jobs: builds the boss, its life HUD, the coin counter, the bubble objective and
// the sliding panels as a scene would hold them, then drives them as the game mode does.
using System;
using System.Globalization;
using System.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    private static void RegisterHudJobs()
    {
        // Each argument is one hit. It gives the boss life after that hit, where 1 is full.
        Add("boss", "<boss life after each hit, 1 = full...>", RunBoss);
        Add("hud", "coins <start> <new count...> | objective <board file> <pops> | slide", args =>
        {
            // The first argument picks the sub-job, and the sub-job gets only the arguments after
            // it. For example, "hud coins 10 25" passes "10 25" to RunCoinHud.
            switch (Arg(args, 0, "coins, objective or slide"))
            {
                case "coins": RunCoinHud(args.Skip(1).ToArray()); break;
                case "objective": RunObjectiveHud(args.Skip(1).ToArray()); break;
                case "slide": RunSlideHud(); break;
                default: throw new ArgumentException("hud takes coins, objective or slide");
            }
        });
    }

    /// <summary>
    /// The object is made inactive before the component is added, so Unity holds back Awake.
    /// Callers set the serialized fields and then activate the object, and Awake then runs with
    /// those fields in place.
    /// </summary>
    private static T CreateInactive<T>(string name, Transform parent = null) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        if (parent != null)
            gameObject.transform.SetParent(parent);
        return gameObject.AddComponent<T>();
    }

    /// <summary>The boss with its animator, mesh, sorting layer and clips; the intro clip lasts
    /// introLength seconds. Awake has run.</summary>
    public static BossAnimationController CreateBoss(float introLength)
    {
        // An AudioManager is created only when AudioManager.instance is null.
        if (AudioManager.instance == null)
            new GameObject("AudioManager").AddComponent<AudioManager>();
        // All references below are set while the boss is still inactive. Awake runs when the boss
        // is activated at the end, so it sees the animator, renderer, sorting layer and clips.
        var boss = CreateInactive<BossAnimationController>("Boss");
        var animator = new GameObject("BossAnimator").AddComponent<Animator>();
        animator.transform.SetParent(boss.transform);
        SetSerialized(boss, "m_bossAnimator", animator);
        SetSerialized(boss, "m_renderer", boss.gameObject.AddComponent<MeshRenderer>());
        var sortingLayer = boss.gameObject.AddComponent<SortingLayer>();
        SetSerialized(sortingLayer, "m_sortingLayerName", "Boss");
        SetSerialized(boss, "m_sortingLayer", sortingLayer);
        // The intro clip's length is introLength. RunBoss passes 2, which gives a two-second intro
        // clip.
        SetSerialized(boss, "m_bossIntroSFX", new AudioClip { name = "intro", length = introLength });
        SetSerialized(boss, "m_bossHitSFX", new AudioClip { name = "hit", length = 0.5f });
        SetSerialized(boss, "m_bossCastSFX", new LocalizedAudio { defaultAudio = new AudioClip { name = "cast", length = 1f } });
        SetSerialized(boss, "m_bossRaiseBubblesSFX", new LocalizedAudio { defaultAudio = new AudioClip { name = "raise", length = 1f } });
        boss.gameObject.SetActive(true);
        return boss;
    }

    /// <summary>A BossHud with two life meters and the boss portrait.</summary>
    public static BossHud CreateBossHud()
    {
        // The two meters and the portrait are wired in while the HUD is inactive. Activation at
        // the end then runs Awake on a complete HUD.
        var hud = CreateInactive<BossHud>("BossHud");
        var meters = new ImageFillMeter[2];
        for (int i = 0; i < meters.Length; i++)
        {
            meters[i] = new GameObject("LifeMeter" + i).AddComponent<ImageFillMeter>();
            meters[i].transform.SetParent(hud.transform);
            SetSerialized(meters[i], "m_image", meters[i].gameObject.AddComponent<Image>());
        }
        SetSerialized(hud, "m_bossLifeMeters", meters);
        var portrait = new GameObject("BossImage").AddComponent<Image>();
        portrait.transform.SetParent(hud.transform);
        SetSerialized(hud, "m_bossImage", portrait);
        SetSerialized(hud, "m_gargamelHeadImage", new Sprite { name = "gargamel head" });
        SetSerialized(hud, "m_azraelHeadImage", new Sprite { name = "azrael head" });
        hud.gameObject.SetActive(true);
        return hud;
    }

    public static string DescribeBossHud(BossHud hud)
    {
        // The portrait is the one child Image without an ImageFillMeter, because each meter
        // carries its own Image. Passing true includes inactive children, so a hidden HUD can
        // still be described.
        var portrait = hud.GetComponentsInChildren<Image>(true).First(i => i.GetComponent<ImageFillMeter>() == null);
        return "HUD " + (hud.gameObject.activeSelf ? "shown" : "hidden") + ", portrait " + (portrait.sprite == null ? "none" : portrait.sprite.name)
            + ", meters " + string.Join(" ", hud.GetComponentsInChildren<ImageFillMeter>(true)
                .Select(m => m.GetComponent<Image>().fillAmount.ToString("0.00", CultureInfo.InvariantCulture)));
    }

    public static string DescribeAnimator(Animator animator)
    {
        // Parameters are sorted by key, so the printed order does not depend on the order in which
        // they were set.
        return string.Join(", ", animator.parameters.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>
    /// Prints the boss's renderer, animator and parameters after Awake, after Intro, and after the
    /// closing Cast, LowHealth and Die calls. It also prints the life HUD in a plain mode and in a
    /// boss mode as hits lower the boss life.
    /// </summary>
    private static void RunBoss(string[] args)
    {
        var boss = CreateBoss(2f);
        var animator = boss.GetComponentInChildren<Animator>(true);
        var meshRenderer = boss.GetComponent<MeshRenderer>();
        Action<string> show = step => Console.WriteLine(step + ": renderer " + (meshRenderer.enabled ? "on" : "off") + ", animator "
            + (animator.gameObject.activeSelf ? "active" : "inactive") + ", layer " + meshRenderer.sortingLayerName + ", parameters: " + DescribeAnimator(animator));
        show("after Awake");
        boss.Intro();
        // One frame is stepped, so anything Intro leaves for the next frame has run before the
        // state is printed.
        EngineLoop.Step();
        show("after Intro");

        // This HUD is set up with a plain BubbleShooter rather than a boss mode. Its printout can
        // be compared with the boss-mode HUD below.
        var plainHud = CreateBossHud();
        plainHud.SetUp(new GameObject("PlainMode").AddComponent<QuameVio.BubbleShooter.BubbleShooter>());
        Console.WriteLine("plain mode: " + DescribeBossHud(plainHud));

        var mode = new GameObject("BossMode").AddComponent<BossBubbleShooter>();
        var hud = CreateBossHud();
        hud.SetUp(mode);
        hud.Begin();
        Console.WriteLine("boss mode: " + DescribeBossHud(hud));
        foreach (var life in args.Select(ParseFloat))
        {
            // Each hit sets the new bossLife and then runs one second of frames, so the HUD can
            // follow the change before it is printed. With arguments "0.5 0", two hits print life
            // 0.5 and then life 0.
            boss.GetHit();
            mode.bossLife = life;
            EngineLoop.RunFor(1f);
            Console.WriteLine("hit, life " + life.ToString(CultureInfo.InvariantCulture) + ": " + DescribeBossHud(hud));
        }
        boss.Cast();
        boss.LowHealth();
        boss.Die();
        // 1.5 seconds of frames run after the three calls, so their effects show in the printout.
        EngineLoop.RunFor(1.5f);
        show("after Cast, LowHealth and Die");
        hud.Finish();
        Console.WriteLine("finished: " + DescribeBossHud(hud));
    }

    /// <summary>A CoinCountHud with its counting text and shop button.</summary>
    public static CoinCountHud CreateCoinCountHud()
    {
        // The UITextInteger is read from the HUD's own object. Its text is wired to a Text on that
        // same object, and the HUD counts through the UITextInteger.
        var hud = CreateInactive<CoinCountHud>("CoinCountHud");
        SetSerialized(hud.GetComponent<UITextInteger>(), "m_text", hud.gameObject.AddComponent<Text>());
        SetSerialized(hud, "m_countText", hud.GetComponent<UITextInteger>());
        SetSerialized(hud, "m_shopButton", hud.gameObject.AddComponent<Button>());
        hud.gameObject.SetActive(true);
        return hud;
    }

    private static void RunCoinHud(string[] args)
    {
        var hud = CreateCoinCountHud();
        var text = hud.GetComponent<Text>();
        hud.ShopButtonClickAction += () => Console.WriteLine("shop button click handed on");
        hud.Init(int.Parse(Arg(args, 0, "start"), CultureInfo.InvariantCulture));
        // One frame is stepped, so the start count reaches the text before it is printed.
        EngineLoop.Step();
        Console.WriteLine("shows " + text.text);
        foreach (var count in args.Skip(1).Select(a => int.Parse(a, CultureInfo.InvariantCulture)))
        {
            hud.HandleNewCoinCount(count);
            var shown = new System.Collections.Generic.List<string>();
            // Eight samples a quarter second apart cover two seconds. They show how the text moves
            // from the old count toward the new one.
            for (int i = 0; i < 8; i++)
            {
                EngineLoop.RunFor(0.25f);
                shown.Add(text.text);
            }
            Console.WriteLine("new count " + count + ", shown each quarter second: " + string.Join(" ", shown));
        }
        Console.WriteLine("clicking the shop button");
        // Invoking onClick runs the button's listeners as a click would. The line added to
        // ShopButtonClickAction prints only if the HUD passes the click on.
        hud.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>A GameplayBubbleObjectiveHud with its count display.</summary>
    public static GameplayBubbleObjectiveHud CreateObjectiveHud()
    {
        var hud = CreateInactive<GameplayBubbleObjectiveHud>("GameplayBubbleObjectiveHud");
        // The objective HUD is parented to the outer HUD. Only the outer HUD is activated below,
        // so the child keeps its own inactive flag.
        var objective = CreateInactive<SingleBubbleObjectiveHud>("SingleBubbleObjectiveHud", hud.transform);
        SetSerialized(objective, "m_quantityText", objective.gameObject.AddComponent<Text>());
        SetSerialized(hud, "m_objectiveHud", objective);
        hud.gameObject.SetActive(true);
        return hud;
    }

    private static void RunObjectiveHud(string[] args)
    {
        var board = CreateBoardScene(0f);
        LoadBubbles(board, Arg(args, 0, "board file"), CreateBubblePrefab());
        int pops = int.Parse(Arg(args, 1, "pops"), CultureInfo.InvariantCulture);
        var mode = new GameObject("PopBubblesMode").AddComponent<LannodexBubbleShooter>();
        // GameMode is stored as the enum's name in text, because JsonLevel keeps it as a string.
        mode.levelData = new JsonLevel { GameMode = GameMode.PopBubbles.ToString() };
        mode.Board = board;
        var hud = CreateObjectiveHud();
        // includeInactive is true because the Text sits on the objective child, which stays
        // inactive.
        var text = hud.GetComponentInChildren<Text>(true);
        hud.Setup(mode);
        Console.WriteLine("tracked bubbles " + hud.TotalTrackedBubbles + ", shown \"" + text.text + "\"");
        // Only bubbles of type 1 are popped, and only the first `pops` of them. If the board holds
        // fewer, all of them are popped.
        foreach (var bubble in BubblesOf(board).Where(b => b.bubbleType == 1).Take(pops))
        {
            Console.WriteLine("pop " + Describe(bubble));
            // When a bubble's pop ends, its cell on the board is set to null.
            bubble.PopEndEvent += b => board.SetCell(b.Position, null);
            bubble.Pop();
        }
        // Two seconds of frames let the pops finish before the quantity is refreshed and printed.
        EngineLoop.RunFor(2f);
        hud.RefreshBubbleQuantity();
        Console.WriteLine("after the pops, shown \"" + text.text + "\"");
        Console.WriteLine("win");
        mode.StartWin();
    }

    /// <summary>A sliding panel whose animator bool is slid out at valueToSlideOut.</summary>
    public static Animator CreateSlidePanel(string name, bool enabled, bool valueToSlideOut)
    {
        // The panel's animator and slide-out value are set while the panel is inactive. Passing
        // enabled false leaves the panel inactive for good.
        var panel = CreateInactive<GameplayHudSlide>(name);
        var animator = panel.gameObject.AddComponent<Animator>();
        SetSerialized(panel, "m_slideAnimation", animator);
        SetSerialized(panel, "m_animValueToSlideOut", valueToSlideOut);
        panel.gameObject.SetActive(enabled);
        return animator;
    }

    private static void RunSlideHud()
    {
        var panels = new[]
        {
            CreateSlidePanel("TopPanel", true, true),
            CreateSlidePanel("ReversedPanel", true, false),
            CreateSlidePanel("DisabledPanel", false, true)
        };
        // A panel prints "unset" when its animator has no SlideOut parameter yet.
        Action<string> show = step => Console.WriteLine(step + ": " + string.Join(", ", panels.Select(a => a.name + " "
            + (a.parameters.ContainsKey("SlideOut") ? "SlideOut=" + a.GetBool("SlideOut") : "unset"))));
        // SlideOut and SlideIn are static, and no panel is passed to them. The three panels are an
        // enabled one, one with the slide-out value reversed, and a disabled one, and the printout
        // shows how each responds.
        GameplayHudSlide.SlideOut();
        show("SlideOut");
        GameplayHudSlide.SlideIn();
        show("SlideIn");
    }
}
