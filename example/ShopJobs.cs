// Decoration, popup and coin-effect jobs: the engine's part builds the views' objects and steps
// frames; the game code does the rest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using QuameVio.Frameworks.Localization;
using QuameVio.Smurfs;
using QuameVio.Smurfs.Collection;
using QuameVio.ToolTips;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    private sealed class CollectionFile
    {
        public List<CollectionLocationData> locations = new List<CollectionLocationData>();
        public List<DecorationData> decorations = new List<DecorationData>();
        public List<PinnedQuestData> pinnedQuests = new List<PinnedQuestData>();
    }

    private static void RegisterShopJobs()
    {
        Add("decor", "<collection.json> <playerdata.json> [buy ITEM]", args =>
        {
            var pane = OpenDecorations(Arg(args, 0, "collection file"), Arg(args, 1, "player data file"));
            Console.WriteLine("tabs: " + DescribeTabs(pane));
            foreach (Transform tab in DecorationTabs(pane))
            {
                bool locked = tab.Find("Lock").GetComponent<Animator>().GetBool("isLocked");
                if (locked)
                    tab.GetComponent<Button>().onClick.Invoke();
                else
                    ClickDecorationTab(pane, tab.name);
                Console.WriteLine(tab.name + ": " + (locked ? "locked, " + OpenToolTip("DecorationTabLockedText") : DescribeDecorations(pane)));
            }
            if (args.Length > 2 && args[2] == "buy")
                BuyDecoration(pane, Arg(args, 3, "decoration to buy"));
            SmurfsPlayerData player = SmurfsSaveService.Instance.playerData;
            Console.WriteLine("berries " + player.GetSmurfBerries() + "; stored: " + string.Join(", ", player.decorationInventory.items.Where(i => i.Value > 0).Select(i => i.Key + " " + i.Value)));
        });
        Add("coins", "<delta> <value>", args =>
        {
            int delta = ParseInt(args, 0), value = ParseInt(args, 1);
            var hud = CreateCoinFloatHud();
            hud.CoinFloatUpdate += coins => Console.WriteLine(Stamp() + "CoinFloatUpdate " + coins);
            hud.StartFloat(delta, value, new GameObject("Source").transform, Vector3.zero, new GameObject("Destination") { transform = { position = new Vector3(0f, 5f, 0f) } }.transform);
            foreach (var tooltip in hud.GetComponentsInChildren<CurrencyCountTooltip>())
            {
                Console.WriteLine("tooltip " + tooltip.GetComponentInChildren<Text>().text);
                tooltip.DoneTooltip += t => Console.WriteLine(Stamp() + "tooltip done");
            }
            var floaters = hud.GetComponentsInChildren<CoinFloater>();
            Console.WriteLine(floaters.Length + " floaters");
            for (int i = 0; i < floaters.Length; i++)
            {
                int index = i;
                floaters[i].DoneFloater += f => Console.WriteLine(Stamp() + "floater " + index + " arrived at " + f.transform.position);
            }
            EngineLoop.RunFor(2f, 1f / 30f);

            var counter = new GameObject("CountUp");
            counter.SetActive(false);
            counter.AddComponent<Text>();
            counter.AddComponent<CountUpText>().SetTargetValue(value);
            counter.SetActive(true);
            for (int step = 0; step <= 5; step++)
            {
                Console.WriteLine(Stamp() + "count " + counter.GetComponent<Text>().text);
                EngineLoop.RunFor(0.25f, 0.25f);
            }
        });
    }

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
        PinnedQuestsManager.quests.Clear();
        PinnedQuestsManager.quests.AddRange(collection.pinnedQuests);

        var tooltips = new GameObject("ToolTips").AddComponent<ToolTipService>();
        Build<ToolTipText>("DecorationTabLockedText", tooltips.transform);
        Build<ToolTipText>("NotEnoughCurrencyToolTip", tooltips.transform).toolTipText.id = "NotEnoughCurrency_Text";
        Build<QuestProgressToolTip>("QuestProgressToolTip", tooltips.transform);

        // The item prefab waits under an inactive holder, as an asset would.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var itemPrefab = Build<NpcItemView>("NpcItemView", prefabs.transform);
        itemPrefab.gameObject.SetActive(true);
        var pane = Build<DecorationsPaneView>("DecorationsPane", null);
        pane.transform.Find("m_npcItemView").gameObject.SetActive(false);
        SetSerialized(pane, "m_npcItemView", itemPrefab);
        pane.transform.Find("scrollRect").gameObject.AddComponent<RectTransform>();
        var tabType = typeof(DecorationsPaneView).GetNestedType("LocationDecorationUIObject", BindingFlags.NonPublic);
        var tabs = Array.CreateInstance(tabType, collection.locations.Count);
        Transform tabStrip = pane.transform.Find("m_bottomScrollRect/content");
        for (int i = 0; i < tabs.Length; i++)
        {
            var tab = new GameObject(collection.locations[i].LocationId);
            var rect = tab.AddComponent<RectTransform>();
            rect.SetParent(tabStrip, false);
            rect.localPosition = new Vector3(i * rect.sizeDelta.x, 0f, 0f);
            object ui = Activator.CreateInstance(tabType);
            SetSerialized(ui, "locationId", tab.name);
            SetSerialized(ui, "rectTransform", rect);
            SetSerialized(ui, "tabButton", tab.AddComponent<Button>());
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
        s_paneLoaded = false;
        pane.ViewModel = new DecorationsPaneViewModel(collection.decorations, () => Console.WriteLine("info"), () => s_paneLoaded = true);
        WaitForPane();
        return pane;
    }

    private static void WaitForPane()
    {
        for (int frame = 0; frame < 200 && !s_paneLoaded; frame++)
            EngineLoop.Step();
    }

    public static IEnumerable<Transform> DecorationTabs(DecorationsPaneView pane)
    {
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
        var tip = ToolTipService.instance.transform.Find(name);
        return tip.gameObject.activeSelf ? "tooltip \"" + string.Join(" ", tip.GetComponentsInChildren<Text>().Select(t => t.text)) + "\"" : "no " + name;
    }

    public static void ClickDecorationTab(DecorationsPaneView pane, string locationId)
    {
        Transform tab = DecorationTabs(pane).First(t => t.name == locationId);
        if (tab.Find("Active").gameObject.activeSelf)
            return;
        s_paneLoaded = false;
        tab.GetComponent<Button>().onClick.Invoke();
        WaitForPane();
    }

    /// <summary>Opens the decoration's tab and its detail view, prints what the view shows and presses buy.</summary>
    public static void BuyDecoration(DecorationsPaneView pane, string decorationId)
    {
        ClickDecorationTab(pane, DecorationTabs(pane).First(tab =>
        {
            ClickDecorationTab(pane, tab.name);
            return pane.transform.Find("m_gridParent").Cast<Transform>().Any(t => t.GetComponent<NpcItemView>().ViewModel.NpcData.id == decorationId);
        }).name);
        var item = pane.transform.Find("m_gridParent").Cast<Transform>().First(t => t.GetComponent<NpcItemView>().ViewModel.NpcData.id == decorationId);
        item.Find("m_button").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(2);
        Transform detail = pane.transform.Find("m_decorationDetailView");
        Console.WriteLine("detail: " + (detail.gameObject.activeSelf ? detail.Find("m_npcName").GetComponent<Text>().text + " for " + detail.Find("m_npcPrice").GetComponent<Text>().text : "not opened"));
        if (!detail.gameObject.activeSelf)
            return;
        detail.Find("m_buyButton").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(2);
        Console.WriteLine("after buy: " + DescribeDecorations(pane));
        Console.WriteLine(OpenToolTip("NotEnoughCurrencyToolTip") + ", " + OpenToolTip("QuestProgressToolTip"));
    }

    private static string Stamp()
    {
        return Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s ";
    }

    /// <summary>A coin HUD whose coins burst out for 0.2 s, wait 0.1 s and fly for 0.5 s, each 0.05 s
    /// after the one before; the "+N" tooltip rises and fades for 1 s.</summary>
    public static CoinFloatHud CreateCoinFloatHud()
    {
        var floater = new GameObject("CoinFloater");
        floater.SetActive(false);
        floater.AddComponent<CoinFloater>();
        var tooltip = Build<CurrencyCountTooltip>("CurrencyCountTooltip", null);
        SetSerialized(tooltip, "m_isMoving", true);
        SetSerialized(tooltip, "m_isFading", true);
        var hud = Build<CoinFloatHud>("CoinFloatHud", null);
        SetSerialized(hud, "m_floaterPrefab", floater);
        SetSerialized(hud, "m_currencyTooltipPrefab", tooltip.gameObject);
        var linear = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        SetSerialized(hud, "m_xCurve", linear);
        SetSerialized(hud, "m_yCurve", linear);
        SetSerialized(hud, "m_radius", 1f);
        SetSerialized(hud, "m_burstDuration", 0.2f);
        SetSerialized(hud, "m_floatDelay", 0.1f);
        SetSerialized(hud, "m_floatDuration", 0.5f);
        SetSerialized(hud, "m_floatTimeGap", 0.05f);
        SetSerialized(hud, "m_currencyCountDisplacement", 0.5f);
        hud.gameObject.SetActive(true);
        return hud;
    }
}
