// Decoration, popup and coin-effect jobs: the engine's part builds the views' objects and steps
// frames; the game code does the rest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Facebook.Unity;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.ChallengeMode;
using QuameVio.Popups;
using QuameVio.Smurfs;
using QuameVio.Smurfs.Collection;
using QuameVio.ToolTips;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    /// <summary>
    /// Shape of the collection JSON. The members are public fields, so the file is read with
    /// IncludeFields set, because System.Text.Json skips fields otherwise. A key absent from the
    /// JSON leaves its list as the empty list from the initializer.
    /// </summary>
    private sealed class CollectionFile
    {
        public List<CollectionLocationData> locations = new List<CollectionLocationData>();
        public List<DecorationData> decorations = new List<DecorationData>();
        public List<PinnedQuestData> pinnedQuests = new List<PinnedQuestData>();
    }

    /// <summary>
    /// Registers the decor, popup and coins jobs through Add, each with its usage text and a
    /// handler that receives the job's arguments.
    /// </summary>
    private static void RegisterShopJobs()
    {
        // The tutorial runs first, while the pane still shows the tab it loaded with. Every tab is
        // visited next, and the purchase runs last, starting from whichever tab the loop left
        // selected.
        Add("decor", "<collection.json> <playerdata.json> [buy ITEM | tutorial]", args =>
        {
            var pane = OpenDecorations(Arg(args, 0, "collection file"), Arg(args, 1, "player data file"));
            Console.WriteLine("tabs: " + DescribeTabs(pane));
            // The length check comes first, so a bare "decor a b" never indexes past the array.
            if (args.Length > 2 && args[2] == "tutorial")
                RunDecorationsTutorial(pane);
            // A locked tab's button is pressed directly so its locked tooltip can open. An open
            // tab goes through ClickDecorationTab, which also waits for the grid to reload before
            // the grid is described.
            foreach (Transform tab in DecorationTabs(pane))
            {
                // The lock state is read back from the Lock child's animator bool, the same value
                // DescribeTabs reports.
                bool locked = tab.Find("Lock").GetComponent<Animator>().GetBool("isLocked");
                if (locked)
                    tab.GetComponent<Button>().onClick.Invoke();
                else
                    ClickDecorationTab(pane, tab.name);
                Console.WriteLine(tab.name + ": " + (locked ? "locked, " + OpenToolTip("DecorationTabLockedText") : DescribeDecorations(pane)));
            }
            // Arg(args, 3, …) supplies the decoration id, so "buy" must be followed by one.
            if (args.Length > 2 && args[2] == "buy")
                BuyDecoration(pane, Arg(args, 3, "decoration to buy"));

            SmurfsPlayerData player = SmurfsSaveService.Instance.playerData;
            // Grouping by id turns repeated entries into counts. For example, unlockedNPCs ["a",
            // "a", "b"] prints "a 2, b 1".
            Console.WriteLine("berries " + player.GetSmurfBerries() + "; stored: " + string.Join(", ", player.unlockedNPCs.GroupBy(id => id).Select(g => g.Key + " " + g.Count())));
        });
        Add("popup", "sendlives <friends.json> [ticks: all | FRIEND_ID | send ...] | lose <hearts> <streakActive> <previous> <current> [minimap] | challenge <playerId> [id=score ...] | dailygift <day> | copydata", args =>
        {
            // Every case below opens its popup through NewPopupService.Instance, so the service
            // and an audio manager are created before the switch.
            new GameObject("Popups").AddComponent<NewPopupService>();
            new GameObject("AudioManager").AddComponent<AudioManager>();
            switch (Arg(args, 0, "popup"))
            {
                case "sendlives":
                    RunSendLives(Arg(args, 1, "friends file"), args.Skip(2).ToArray());
                    break;
                case "lose":
                    // Argument order is hearts, streak active, previous streak, current streak.
                    // "minimap" may appear anywhere in the arguments.
                    var lose = OpenLosePopup(ParseInt(args, 1), bool.Parse(Arg(args, 2, "streak active")), ParseInt(args, 3), ParseInt(args, 4), args.Contains("minimap"));
                    // The streak animator's From and To integers are read after the popup has
                    // opened, to show which streak values UpdateData passed on.
                    var streak = lose.transform.Find("m_streakAnimator").GetComponent<Animator>();
                    Console.WriteLine("lose: " + DescribePopup(lose) + "; hearts " + string.Join(" ", lose.m_heartSprites.Select(h => h.color == Color.white ? "white" : "black"))
                        + "; streak " + streak.GetInteger("From") + " to " + streak.GetInteger("To"));
                    break;
                case "challenge":
                    // Each remaining argument is split at '='. For example, "p1=120" becomes p1 →
                    // 120. An argument without '=' throws on index 1, and a repeated id makes
                    // ToDictionary throw.
                    var challenge = OpenChallengeEnd(Arg(args, 1, "player id"), args.Skip(2).ToDictionary(a => a.Split('=')[0], a => int.Parse(a.Split('=')[1], CultureInfo.InvariantCulture)));
                    Console.WriteLine("challenge: " + DescribePopup(challenge) + "; rank " + ActiveChallengeData.playerRank);
                    break;
                case "dailygift":
                    var gift = OpenDailyGift(ParseInt(args, 1), out Animator[] animators);
                    // Each of the seven day animators prints as collected or waiting, plus "now"
                    // when its IsInstant flag is off.
                    Console.WriteLine("day " + gift.dailyGiftDay + ": " + string.Join(", ", animators.Select(a => a.name + (a.GetBool("IsCollected") ? " collected" : " waiting") + (a.GetBool("IsInstant") ? "" : " now"))));
                    break;
                case "copydata":
                    var copy = Build<CopyPlayerDataDebugPopup>("CopyPlayerDataDebugPopup", NewPopupService.Instance.transform);
                    // CloseEvent is wired before opening, so pressing the close button below is
                    // what removes the popup from the service. The last line reports the result
                    // through activeSelf.
                    copy.CloseEvent += () => NewPopupService.Instance.ClosePopup(copy);
                    NewPopupService.Instance.OpenAndGoToFrontOfQueue(copy);
                    Console.WriteLine("copydata: " + DescribePopup(copy));
                    copy.transform.Find("m_closeButton").GetComponent<Button>().onClick.Invoke();
                    Console.WriteLine("after close: " + (copy.gameObject.activeSelf ? "open" : "closed"));
                    break;
                default:
                    throw new ArgumentException("unknown popup " + args[0]);
            }
        });
        Add("coins", "<delta> <value>", args =>
        {
            int delta = ParseInt(args, 0), value = ParseInt(args, 1);
            var hud = CreateCoinFloatHud();
            hud.CoinFloatUpdate += coins => Console.WriteLine(Stamp() + "CoinFloatUpdate " + coins);
            // The coins start from a source at the origin and fly toward a destination at (0, 5,
            // 0). The destination's position is set through a nested object initializer on its
            // transform.
            hud.StartFloat(delta, value, new GameObject("Source").transform, Vector3.zero, new GameObject("Destination") { transform = { position = new Vector3(0f, 5f, 0f) } }.transform);
            // Tooltips and floaters exist only after StartFloat has spawned them, so they are
            // looked up and subscribed here.
            foreach (var tooltip in hud.GetComponentsInChildren<CurrencyCountTooltip>())
            {
                Console.WriteLine("tooltip " + tooltip.GetComponentInChildren<Text>().text);
                tooltip.DoneTooltip += t => Console.WriteLine(Stamp() + "tooltip done");
            }
            var floaters = hud.GetComponentsInChildren<CoinFloater>();
            Console.WriteLine(floaters.Length + " floaters");
            for (int i = 0; i < floaters.Length; i++)
            {
                // The index is copied because the lambda would otherwise capture the shared loop
                // variable. Every handler would then print floaters.Length.
                int index = i;
                floaters[i].DoneFloater += f => Console.WriteLine(Stamp() + "floater " + index + " arrived at " + f.transform.position);
            }
            // With the settings of CreateCoinFloatHud, a coin's trip is 0.2 + 0.1 + 0.5 = 0.8 s,
            // and each later coin starts 0.05 s after the one before. Two seconds at 30 frames per
            // second therefore covers up to 25 coins (0.8 + 24 × 0.05 = 2.0).
            EngineLoop.RunFor(2f, 1f / 30f);

            var counter = new GameObject("CountUp");
            // Components added to an inactive object do not run Awake or OnEnable until it is
            // activated. As a result, the target value is already set when CountUpText first runs.
            counter.SetActive(false);
            counter.AddComponent<Text>();
            counter.AddComponent<CountUpText>().SetTargetValue(value);
            counter.SetActive(true);
            // Six samples a quarter second apart, so the text is seen at 0, 0.25, … 1.25 s after
            // activation.
            for (int step = 0; step <= 5; step++)
            {
                Console.WriteLine(Stamp() + "count " + counter.GetComponent<Text>().text);
                EngineLoop.RunFor(0.25f, 0.25f);
            }
        });
    }

    /// <summary>Whether the popup is open, with its texts and the parts it shows.</summary>
    public static string DescribePopup(Component popup)
    {
        // GetComponentsInChildren skips inactive objects by default, so only texts on visible
        // objects are listed, and empty ones are dropped.
        var texts = popup.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + " \"" + t.text + "\"");
        // Only objects whose names end in Object, Parent or Screen count as parts. The open/closed
        // status uses the popup's own activeSelf.
        var shown = popup.GetComponentsInChildren<Transform>().Where(t => t.gameObject.activeInHierarchy).Where(t => t.name.EndsWith("Object") || t.name.EndsWith("Parent") || t.name.EndsWith("Screen")).Select(t => t.name);
        return (popup.gameObject.activeSelf ? "open" : "closed") + ", texts: " + string.Join(", ", texts) + ", shown: " + string.Join(", ", shown);
    }

    /// <summary>
    /// Opens the send-lives popup for the friends in the file (id to name), applies the ticks and
    /// sends with the send button; after a send the popup closes and opens again.
    /// </summary>
    public static SendLivesPopup RunSendLives(string friendsFile, string[] ticks)
    {
        if (!File.Exists(friendsFile))
            throw new FileNotFoundException("no friends file " + friendsFile);
        // The friends file is a JSON object of id to display name. The list is cleared first so a
        // repeated run does not keep friends from an earlier file.
        FB.Friends.Clear();
        foreach (var friend in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(friendsFile)))
            FB.Friends.Add(friend.Key, friend.Value);
        // A save service is created only when none exists yet. It is backed by playerdata.json
        // under persistentDataPath.
        if (SmurfsSaveService.Instance == null)
            new GameObject("SaveService").AddComponent<SmurfsSaveService>().Init(Path.Combine(Application.persistentDataPath, "playerdata.json"));
        var services = new GameObject("Facebook");
        services.AddComponent<FbService>();
        services.AddComponent<TransactionalManager>();
        var itemPrefab = BuildPrefab<SendLivesItem>("SendLivesItem");
        var popup = Build<SendLivesPopup>("SendLivesPopup", NewPopupService.Instance.transform);
        // The item prefab waits under an inactive holder, and the popup gets it in its
        // m_sendLivesItemPrefab field so it can clone one item per friend.
        SetSerialized(popup, "m_sendLivesItemPrefab", itemPrefab);
        var send = popup.transform.Find("m_sendLivesButton").GetComponent<Button>();
        // The built button has no listener of its own, so the popup's handler is attached here.
        // Both the send tick and the state report then go through this same button.
        send.onClick.AddListener(popup.HandleSendLivesButtonClick);
        popup.CloseEvent += () =>
        {
            Console.WriteLine("closed");
            NewPopupService.Instance.ClosePopup(popup);
        };
        NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
        Console.WriteLine("friends: " + SendLivesState(popup));
        foreach (var tick in ticks)
        {
            if (tick == "all")
                popup.transform.Find("m_selectAllToggle").GetComponent<Toggle>().isOn ^= true;
            else if (tick == "send")
            {
                send.onClick.Invoke();
                Console.WriteLine("requests: " + string.Join("; ", FB.SentRequests.Select(r => string.Join(" ", r.To) + " \"" + r.Message + "\""))
                    + "; messages: " + string.Join(", ", Messaging.MessagingService.Outbox.Select(m => m.Type + " to " + m.To)));
                // A send can close the popup. Reopening it keeps later ticks acting on an open
                // popup.
                if (!popup.gameObject.activeSelf)
                    NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
            }
            else
            {
                // A friend id is mapped to its name, and the item whose name text matches is
                // toggled. An id missing from the file throws KeyNotFoundException, and no
                // matching item makes First throw. With two friends of the same name, the first
                // item is toggled.
                var toggle = SendLivesItems(popup).First(i => i.Find("m_nameText").GetComponent<Text>().text == FB.Friends[tick]).Find("m_toggle").GetComponent<Toggle>();
                toggle.isOn = !toggle.isOn;
            }
            Console.WriteLine(tick + ": " + SendLivesState(popup));
        }
        return popup;
    }

    private static IEnumerable<Transform> SendLivesItems(SendLivesPopup popup)
    {
        // Only direct children of the grid that carry a SendLivesItem count, so other children of
        // the grid are left out.
        return popup.transform.Find("m_sendLivesGrid").Cast<Transform>().Where(t => t.GetComponent<SendLivesItem>() != null);
    }

    /// <summary>The friends listed, ticked ones marked, and whether sending is on.</summary>
    public static string SendLivesState(SendLivesPopup popup)
    {
        var items = SendLivesItems(popup).Select(i => i.Find("m_nameText").GetComponent<Text>().text + (i.Find("m_toggle").GetComponent<Toggle>().isOn ? " [x]" : " [ ]")).ToList();
        var button = popup.transform.Find("m_sendLivesButton").GetComponent<Button>();
        // "none" is printed when no item is listed. "(lit)" reflects the separate enabled graphic,
        // not the button's interactable state.
        return (items.Count == 0 ? "none" : string.Join(", ", items)) + (popup.transform.Find("m_noFriendsParent").gameObject.activeSelf ? ", no friends shown" : "")
            + "; send " + (button.interactable ? "on" : "off") + (popup.transform.Find("m_sendLivesGraphic_enabled").gameObject.activeSelf ? " (lit)" : "");
    }

    public static SmurfLosePopup OpenLosePopup(int hearts, bool streakActive, int previousStreak, int currentStreak, bool minimap)
    {
        // The mini-map flag is set before the popup is built, opened or given its data.
        BaseGameInitializer.SetLevelConfiguration("isMiniMapLevel", minimap);
        var popup = Build<SmurfLosePopup>("SmurfLosePopup", NewPopupService.Instance.transform);
        // Five plain Image hearts are created, and the lose job reports each one as white or black
        // after opening.
        popup.m_heartSprites = Enumerable.Range(1, 5).Select(i => new GameObject("Heart" + i).AddComponent<Image>()).ToArray();
        // The clip's three-second length is what AudioManager uses to count the lose music as
        // playing.
        popup.m_loseMusic = new AudioClip { name = "LoseSting", length = 3f };
        popup.heartCount = hearts;
        popup.UpdateData(streakActive, previousStreak, currentStreak);
        NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
        return popup;
    }

    /// <summary>Opens the daily gift calendar with dailyGiftDay set to the value; one animator a day.</summary>
    public static DailyGiftCalendarPopup OpenDailyGift(int day, out Animator[] days)
    {
        var gift = Build<DailyGiftCalendarPopup>("DailyGiftCalendarPopup", NewPopupService.Instance.transform);
        // Seven animators named Day1 to Day7 stand for the calendar days. They go out through the
        // out parameter so the caller can read their bools.
        days = Enumerable.Range(1, 7).Select(d => new GameObject("Day" + d).AddComponent<Animator>()).ToArray();
        SetSerialized(gift, "m_giftAnimators", days);
        gift.dailyGiftDay = day;
        NewPopupService.Instance.OpenAndGoToFrontOfQueue(gift);
        return gift;
    }

    /// <summary>Opens the challenge end popup once the challenge's scores (player id to score) are on the server.</summary>
    public static ChallengeEndPopup OpenChallengeEnd(string playerId, Dictionary<string, int> scores)
    {
        // Every score row uses the key "challenge-1_" plus the player id. Each PutItemAsync is
        // awaited with Wait, so all scores are stored before the popup asks for the rank.
        ActiveChallengeData.challengeData = new ChallengeData { ID = "challenge-1" };
        var table = new CloudStore.CloudTable("SmurfsChallengeScores");
        foreach (var score in scores)
            table.PutItemAsync("challenge-1_" + score.Key, JsonSerializer.Serialize(new { challengeId = "challenge-1", playerId = score.Key, playerScore = score.Value })).Wait();
        new GameObject("Cloud").AddComponent<SmurfsDynamoDB>();
        var popup = Build<ChallengeEndPopup>("ChallengeEndPopup", NewPopupService.Instance.transform);
        bool notFound = false;
        // A missing rank sets the flag that ends the wait below early.
        popup.RankNotFoundEvent += () =>
        {
            Console.WriteLine("rank not found");
            notFound = true;
        };
        popup.InitPopup(playerId);
        NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
        // The loop waits until the loading screen hides, the rank is reported missing, or 10000
        // frames pass. The one-millisecond sleep gives replies from other threads time to arrive,
        // which makes the limit roughly ten seconds or more.
        for (int frame = 0; frame < 10000 && !notFound && popup.transform.Find("m_loadingScreen").gameObject.activeSelf; frame++)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(1);
        }
        return popup;
    }

    /// <summary>An active prefab under an inactive holder, as an asset waits outside the scene.</summary>
    private static T BuildPrefab<T>(string name) where T : Component
    {
        // Each call makes its own inactive holder. The prefab is active itself but inactive in the
        // hierarchy, so its scripts stay idle while clones placed in the scene start active.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var prefab = Build<T>(name, prefabs.transform);
        prefab.gameObject.SetActive(true);
        return prefab;
    }

    /// <summary>
    /// Set by the view model's load callback. Each action that reloads the grid clears it first,
    /// and WaitForPane polls it.
    /// </summary>
    private static bool s_paneLoaded;

    /// <summary>
    /// Opens the decorations pane on the player's data, with a tab for each location of the
    /// collection file; its pinned quests are on offer.
    /// </summary>
    public static DecorationsPaneView OpenDecorations(string collectionFile, string playerFile)
    {
        if (!File.Exists(collectionFile))
            throw new FileNotFoundException("no collection file " + collectionFile);
        LoadPlayer(playerFile);
        var collection = JsonSerializer.Deserialize<CollectionFile>(File.ReadAllText(collectionFile), new JsonSerializerOptions { IncludeFields = true });
        CollectionLocationDatabase.Instance.locations = collection.locations;
        // Pinned quests are replaced, not appended, so only the file's quests are on offer.
        PinnedQuestsManager.quests.Clear();
        PinnedQuestsManager.quests.AddRange(collection.pinnedQuests);

        var tooltips = new GameObject("ToolTips").AddComponent<ToolTipService>();
        // The tooltip objects are named so that OpenToolTip can find them later. The currency
        // tooltip gets its text id here.
        Build<ToolTipText>("DecorationTabLockedText", tooltips.transform);
        Build<ToolTipText>("NotEnoughCurrencyToolTip", tooltips.transform).toolTipText.id = "NotEnoughCurrency_Text";
        Build<QuestProgressToolTip>("QuestProgressToolTip", tooltips.transform);

        var itemPrefab = BuildPrefab<NpcItemView>("NpcItemView");
        var pane = Build<DecorationsPaneView>("DecorationsPane", null);
        // The pane's own template child is hidden, and the field is pointed at the prefab instead.
        pane.transform.Find("m_npcItemView").gameObject.SetActive(false);
        SetSerialized(pane, "m_npcItemView", itemPrefab);
        pane.transform.Find("scrollRect").gameObject.AddComponent<RectTransform>();
        SetSerialized(pane, "m_fakePinkHouseParent", pane.transform.Find("m_fakePinkHouseParent").gameObject.AddComponent<RectTransform>());
        // The tab type is a non-public nested type, so it is found by reflection and the array is
        // created with that element type, matching the field it fills.
        var tabType = typeof(DecorationsPaneView).GetNestedType("LocationDecorationUIObject", BindingFlags.NonPublic);
        var tabs = Array.CreateInstance(tabType, collection.locations.Count);
        Transform tabStrip = pane.transform.Find("m_bottomScrollRect/content");
        for (int i = 0; i < tabs.Length; i++)
        {
            // Each tab object is named by its location id, which is how DecorationTabs,
            // ClickDecorationTab and the decor job find it. With duplicate ids, the first tab
            // wins.
            var tab = new GameObject(collection.locations[i].LocationId);
            var rect = tab.AddComponent<RectTransform>();
            rect.SetParent(tabStrip, false);
            // Tab i is placed i tab widths along the strip.
            rect.localPosition = new Vector3(i * rect.sizeDelta.x, 0f, 0f);
            object ui = Activator.CreateInstance(tabType);
            SetSerialized(ui, "locationId", tab.name);
            SetSerialized(ui, "rectTransform", rect);
            SetSerialized(ui, "tabButton", tab.AddComponent<Button>());
            // The Active, Badge and Lock children back the tab's fields and are what DescribeTabs
            // reads back.
            foreach (var part in new[] { "Active", "Badge", "Lock" })
                new GameObject(part).transform.SetParent(rect, false);
            SetSerialized(ui, "activeTabObject", rect.Find("Active").gameObject);
            SetSerialized(ui, "badgeObject", rect.Find("Badge").gameObject);
            SetSerialized(ui, "badgeNumberText", rect.Find("Badge").gameObject.AddComponent<Text>());
            SetSerialized(ui, "lockAnimator", rect.Find("Lock").gameObject.AddComponent<Animator>());
            tabs.SetValue(ui, i);
        }
        SetSerialized(pane, "m_locationDecorationUIObjects", tabs);

        // The scene starts, and the pane and its detail view hide until the shop opens.
        pane.gameObject.SetActive(true);
        EngineLoop.Run(2);
        pane.gameObject.SetActive(true);
        // The flag is cleared before the view model is assigned, because the third callback sets
        // it once the grid has loaded.
        s_paneLoaded = false;
        pane.ViewModel = new DecorationsPaneViewModel(collection.decorations, () => Console.WriteLine("info"), () => s_paneLoaded = true);
        WaitForPane();
        return pane;
    }

    private static void WaitForPane()
    {
        // The wait is capped at 200 frames and returns without error if the pane never reports
        // loaded.
        for (int frame = 0; frame < 200 && !s_paneLoaded; frame++)
            EngineLoop.Step();
    }

    public static IEnumerable<Transform> DecorationTabs(DecorationsPaneView pane)
    {
        // The children are copied to a list, so the caller iterates a fixed set even while clicks
        // rebuild the pane.
        return pane.transform.Find("m_bottomScrollRect/content").Cast<Transform>().ToList();
    }

    public static string DescribeTabs(DecorationsPaneView pane)
    {
        return string.Join(", ", DecorationTabs(pane).Select(tab => tab.name
            + (tab.Find("Lock").GetComponent<Animator>().GetBool("isLocked") ? " locked" : " open")
            + (tab.Find("Active").gameObject.activeSelf ? " selected" : "")
            + (tab.Find("Badge").gameObject.activeSelf ? " badge " + tab.Find("Badge").GetComponent<Text>().text : "")));
    }

    /// <summary>The grid's items in display order.</summary>
    public static string DescribeDecorations(DecorationsPaneView pane)
    {
        // Children are taken in hierarchy order. Each one must carry an NpcItemView with a view
        // model, or the lambda throws.
        var items = pane.transform.Find("m_gridParent").Cast<Transform>().Select(t =>
        {
            Func<string, string> text = name => t.Find(name).GetComponent<Text>().text;
            var npc = t.GetComponent<NpcItemView>().ViewModel;
            return npc.NpcData.id + " \"" + text("m_nameText") + "\" " + text("m_priceText") + " stored " + text("m_quantityText")
                + (t.Find("m_lockedObject").gameObject.activeSelf ? " locked" : "") + (t.Find("m_newObject").gameObject.activeSelf ? " new" : "")
                + (npc.IsBuyable ? "" : " not for sale");
        });
        return string.Join(", ", items);
    }

    /// <summary>The texts of the tooltip when it is open.</summary>
    public static string OpenToolTip(string name)
    {
        // The tooltip is looked up as a direct child of the service by object name. A closed
        // tooltip prints as "no" plus that name.
        var tip = ToolTipService.instance.transform.Find(name);
        return tip.gameObject.activeSelf ? "tooltip \"" + string.Join(" ", tip.GetComponentsInChildren<Text>().Select(t => t.text)) + "\"" : "no " + name;
    }

    /// <summary>
    /// Walks the pane's purchase tutorial as the tutorial would: the copy of the gate laid over the
    /// real one is clicked, then the free purchase button.
    /// </summary>
    public static void RunDecorationsTutorial(DecorationsPaneView pane)
    {
        // The copy of the gate lives under m_fakePinkHouseParent. When none exists, the tutorial
        // is reported as already shown and nothing is pressed.
        var copy = pane.transform.Find("m_fakePinkHouseParent").GetComponentInChildren<NpcItemView>();
        if (copy == null)
        {
            Console.WriteLine("tutorial: already shown");
            return;
        }
        // The second tutorial step is set up only from the first step's callback. Its own callback
        // prints once the free purchase is pressed.
        pane.SetupPurchaseFTUE1(() => pane.SetupPurchaseFTUE2(() => Console.WriteLine("tutorial: free purchase pressed")));
        EngineLoop.Run(3);
        copy.transform.Find("m_button").GetComponent<Button>().onClick.Invoke();
        Transform detail = pane.transform.Find("m_decorationDetailView");
        Console.WriteLine("tutorial: " + detail.Find("m_npcName").GetComponent<Text>().text + " for " + detail.Find("m_npcPrice").GetComponent<Text>().text);
        pane.transform.Find("m_fakePurchaseButtonParent").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(2);
        Console.WriteLine("after tutorial: " + DescribeDecorations(pane) + (detail.gameObject.activeSelf ? "; detail open" : ""));
    }

    public static void ClickDecorationTab(DecorationsPaneView pane, string locationId)
    {
        // First throws when no tab has this name. A tab that is already selected returns at once,
        // because clicking it would not reload the grid and WaitForPane would wait out its cap.
        Transform tab = DecorationTabs(pane).First(t => t.name == locationId);
        if (tab.Find("Active").gameObject.activeSelf)
            return;
        // The flag is cleared before the click so the wait covers this tab's load, not an earlier
        // one.
        s_paneLoaded = false;
        tab.GetComponent<Button>().onClick.Invoke();
        WaitForPane();
    }

    /// <summary>Opens the decoration's tab and its detail view, prints what the view shows and presses buy.</summary>
    public static void BuyDecoration(DecorationsPaneView pane, string decorationId)
    {
        // The lookup is a closure so it can search the grid again after each tab switch rebuilds
        // the children.
        Func<Transform> find = () => pane.transform.Find("m_gridParent").Cast<Transform>().FirstOrDefault(t => t.GetComponent<NpcItemView>().ViewModel.NpcData.id == decorationId);
        Transform item = find();
        // TakeWhile checks item before each tab, so no tab is clicked when the item is already on
        // screen, and the search stops at the first tab that shows it. If no tab has it, item
        // stays null and the button lookup below throws.
        foreach (Transform tab in DecorationTabs(pane).TakeWhile(tab => item == null))
        {
            ClickDecorationTab(pane, tab.name);
            item = find();
        }
        item.Find("m_button").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(2);
        Transform detail = pane.transform.Find("m_decorationDetailView");
        Console.WriteLine("detail: " + (detail.gameObject.activeSelf ? detail.Find("m_npcName").GetComponent<Text>().text + " for " + detail.Find("m_npcPrice").GetComponent<Text>().text : "not opened"));
        // When the detail view did not open, there is no buy button to press and the method stops
        // after printing.
        if (!detail.gameObject.activeSelf)
            return;
        detail.Find("m_buyButton").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(2);
        Console.WriteLine("after buy: " + DescribeDecorations(pane));
        Console.WriteLine(OpenToolTip("NotEnoughCurrencyToolTip") + ", " + OpenToolTip("QuestProgressToolTip"));
    }

    private static string Stamp()
    {
        // Engine time is shown with two decimals and invariant culture. For example, 1.5 prints as
        // "1.50s ".
        return Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s ";
    }

    /// <summary>A coin HUD whose coins burst out for 0.2 s, wait 0.1 s and fly for 0.5 s, each 0.05 s
    /// after the one before; the "+N" tooltip rises and fades for 1 s.</summary>
    public static CoinFloatHud CreateCoinFloatHud()
    {
        var floater = new GameObject("CoinFloater");
        // The floater template is kept inactive so the template itself never runs its script.
        floater.SetActive(false);
        floater.AddComponent<CoinFloater>();
        var tooltip = Build<CurrencyCountTooltip>("CurrencyCountTooltip", null);
        // Both the movement and fade flags are turned on, so the "+N" tooltip rises and fades.
        SetSerialized(tooltip, "m_isMoving", true);
        SetSerialized(tooltip, "m_isFading", true);
        var hud = Build<CoinFloatHud>("CoinFloatHud", null);
        SetSerialized(hud, "m_floaterPrefab", floater);
        SetSerialized(hud, "m_currencyTooltipPrefab", tooltip.gameObject);
        // Both keys have slope 1, so the curve is the straight line value = time from 0 to 1.
        var linear = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        SetSerialized(hud, "m_xCurve", linear);
        SetSerialized(hud, "m_yCurve", linear);
        SetSerialized(hud, "m_radius", 1f);
        SetSerialized(hud, "m_burstDuration", 0.2f);
        SetSerialized(hud, "m_floatDelay", 0.1f);
        SetSerialized(hud, "m_floatDuration", 0.5f);
        SetSerialized(hud, "m_floatTimeGap", 0.05f);
        SetSerialized(hud, "m_currencyCountDisplacement", 0.5f);
        // The HUD is activated last, after every field above has been set.
        hud.gameObject.SetActive(true);
        return hud;
    }
}
