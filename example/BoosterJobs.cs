// Pre-level booster jobs: builds the level info popup, the buy and success popups and the
// tooltips as a scene would hold them (every serialized part a child named after its field), binds
// the booster helper as the game scene does and presses the buttons the user names.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.MinimapEvent;
using QuameVio.Popups;
using QuameVio.Smurfs;
using QuameVio.ToolTips;
using Smurfs.MobileLink;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    /// <summary>
    /// levelinfo drives the pre-level popup through button presses, while leaderboard and gift only
    /// build one data record each and print it.
    /// </summary>
    private static void RegisterBoosterJobs()
    {
        Add("levelinfo", "<level.json> <playerdata.json> <normal|minimap|infinity> [superfill | morebubbles | starshower | confirm | cancel | close ...]", args =>
        {
            // The layout is checked before any file is read.
            string layout = Arg(args, 2, "layout");
            if (layout != "normal" && layout != "minimap" && layout != "infinity")
                throw new ArgumentException("layout is normal, minimap or infinity");
            SmurfLevelInfoPopup popup = OpenLevelInfo(ReadJsonLevel(File.ReadAllText(Arg(args, 0, "level file"))), Arg(args, 1, "player data file"), layout);
            Console.WriteLine(DescribeLevelInfo(popup));
            // Presses run in the order given after the first three arguments, and the popup is
            // described after each one; for example "superfill confirm close" shows the buy flow
            // one step at a time.
            foreach (string press in args.Skip(3))
            {
                PressLevelInfoButton(popup, press);
                Console.WriteLine("after " + press + ":\n" + DescribeLevelInfo(popup));
            }
            // A purchase saves the player to the cloud, which answers on later frames.
            for (int frame = 0; frame < 200; frame++)
            {
                // All 200 frames always run, even when nothing was bought; the 5 ms sleeps alone
                // add up to one second.
                EngineLoop.Step();
                System.Threading.Thread.Sleep(5);
            }
        });
        Add("leaderboard", "<playerId> <facebookId> <rank> <score> <crowns>", args =>
        {
            var entry = new LeaderboardData { playerId = Arg(args, 0, "player id"), facebookId = Arg(args, 1, "facebook id") };
            entry.playerRank = ParseInt(args, 2);
            entry.playerScore = ParseInt(args, 3);
            entry.playerCrowns = ParseInt(args, 4);
            Console.WriteLine(entry);
        });
        Add("gift", "<Coins|Smurfberries|Hearts|Booster> <amount> <code> <description>", args =>
        {
            // Enum.Parse matches the gift type case-sensitively and throws on an unknown name.
            var gift = new PlayerGift { type = (PlayerGiftType)Enum.Parse(typeof(PlayerGiftType), Arg(args, 0, "gift type")), amount = ParseInt(args, 1) };
            gift.code = Arg(args, 2, "code");
            gift.description = Arg(args, 3, "description");
            Console.WriteLine(gift.type + " x" + gift.amount + " (" + gift.code + "): " + gift.description);
        });
    }

    /// <summary>
    /// An inactive object with T whose unset serialized parts (objects, components, materials)
    /// are children named after their fields, filled the same way.
    /// </summary>
    public static T Build<T>(string name, Transform parent, int depth = 3) where T : Component
    {
        // The object is deactivated before the component is added, so Unity holds back the
        // component's Awake and OnEnable until the caller activates it, after its parts are
        // filled.
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        // Passing false keeps the child's local position, rotation and scale as they are instead
        // of preserving its world placement.
        gameObject.transform.SetParent(parent, false);
        var component = gameObject.AddComponent<T>();
        FillSerialized(component, depth);
        return component;
    }

    private static void FillSerialized(Component component, int depth)
    {
        // Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly makes
        // each field appear once, at the level that declares it. For a component that does not
        // derive from MonoBehaviour, the walk ends when the base type becomes null.
        for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public or [SerializeField] fields that are still null are filled, so values
                // a component already holds are left alone.
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.GetValue(component) != null)
                    continue;
                // Materials are created at every depth, including 0.
                if (field.FieldType == typeof(Material))
                    field.SetValue(component, new Material(field.Name));
                else if (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType) && depth > 0)
                {
                    // && binds tighter than ||, so GameObject fields get a child at any depth,
                    // while component fields get one only while depth > 0.
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(component.transform, false);
                    // Transform fields receive the child's own transform, since an object cannot
                    // carry a second Transform.
                    if (field.FieldType == typeof(GameObject))
                        field.SetValue(component, child);
                    else if (field.FieldType == typeof(Transform))
                        field.SetValue(component, child.transform);
                    else
                    {
                        var part = child.AddComponent(field.FieldType);
                        field.SetValue(component, part);
                        // Each level of nesting lowers the depth: with the default 3, the root's
                        // parts are filled at 2, theirs at 1, and parts at depth 0 get only
                        // GameObject and Material fields.
                        FillSerialized(part, depth - 1);
                    }
                }
            }
    }

    /// <summary>Boosters unlock after levels 3, 5 and 8; each icon is a blank sprite named after its booster.</summary>
    public static BoosterDatabase CreateBoosterDatabase(out IconDatabase icons)
    {
        var boosters = new BoosterDatabase();
        boosters.boosters = new[] { (BoosterType.SuperFill, 3), (BoosterType.MoreBubbles, 5), (BoosterType.StarShower, 8) }
            .Select(b => new BoosterDatabase.BoosterInfo { type = b.Item1, requiredLevelToComplete = b.Item2 }).ToArray();
        icons = new IconDatabase();
        // One sprite per booster, in the same order as the booster entries.
        icons.icons = boosters.boosters.Select(b => new Sprite { name = b.type.ToString() }).ToArray();
        return boosters;
    }

    /// <summary>
    /// Opens the level info popup for the player's next level in the layout (normal, minimap or
    /// infinity), with the booster helper bound as the game scene binds it.
    /// </summary>
    public static SmurfLevelInfoPopup OpenLevelInfo(ILevelData level, string playerFile, string layout)
    {
        // The player is loaded from the file before the services start.
        SmurfsPlayerData player = LoadPlayer(playerFile).playerData;
        StartServices();
        Transform popups = NewPopupService.Instance.transform;
        BoosterDatabase boosters = CreateBoosterDatabase(out IconDatabase icons);
        // missionLevelIndexes is static, so each call adds another 9 to it.
        LevelMetaDatabase.missionLevelIndexes.Add(9);

        var tooltips = new GameObject("ToolTips").AddComponent<ToolTipService>();
        foreach (var tooltipName in new[] { "BoosterLockedToolTip", "MaxSmurfText" })
            Build<ToolTipText>(tooltipName, tooltips.transform);
        // Built under no parent, so the minimap manager is a root object.
        var minimap = Build<MinimapEventManager>("Minimap", null);
        SetSerialized(minimap, "m_events", new[] { new MinimapEventData { id = "forest", numberOfLevels = 5, eventPreLevelBlurb_id = "Minimap_Forest_Blurb", startTime = DateTimeOffset.Now } });
        // The minimap is activated only after its events are set, so its start-up sees them.
        minimap.gameObject.SetActive(true);
        Build<RewardedVideoAttachment>("RewardedVideo", null).gameObject.SetActive(true);
        Build<Popup>("CoinStorePopup", popups);
        new GameObject("Cloud").AddComponent<SmurfsDynamoDB>();

        var buy = Build<BuyBoosterPopup>("BuyBoosterPopup", popups);
        SetSerialized(buy, "m_boosterDatabase", boosters);
        SetSerialized(buy, "m_iconDatabase", icons);
        Build<PurchaseSuccessPopup>("PurchaseSuccessPopup", popups);
        // Because Build names each child after its field, the popup's parts can be reached with
        // transform.Find by field name, as in the lines that follow.
        var popup = Build<SmurfLevelInfoPopup>("LevelInfoPopup", popups);
        foreach (var hidden in new[] { "m_debugPanel", "m_azraelImage", "m_gargamelImage", "m_minimapImage", "m_rainbowChestParent" })
            popup.transform.Find(hidden).gameObject.SetActive(false);
        // One sprite is registered per collect objective under "MissionItemSprites/" plus its id;
        // a level with no objectives registers none.
        foreach (var item in FlatLevelData.GetLevelCollectObjectives(level) ?? new ItemProgress[0])
            Resources.Add("MissionItemSprites/" + item.stringId, new Sprite { name = item.stringId });
        SetSerialized(popup, "m_boosterDatabase", boosters);
        SetSerialized(popup, "m_iconDatabase", icons);
        // The booster HUD inside the popup is given the same booster database as the popup.
        SetSerialized(popup.boosters, "m_boosterDatabase", boosters);
        GameObject collectTitle = popup.transform.Find("m_smurfCollectTitleTextObject").gameObject;
        // The collect title gets a localizer whose m_text is a Text on the same object.
        SetSerialized(collectTitle.AddComponent<BaseLocalizer>(), "m_text", collectTitle.AddComponent<Text>());

        // The popup shows the level after the highest one completed: with index 4 completed,
        // levelIndex is 5.
        popup.levelIndex = player.highestLevelCompletedIndex + 1;
        // "infinity" sets only the first flag and "minimap" only the second; "normal" sets
        // neither.
        popup.UpdateLevelInfoPopupData(FlatLevelData.GetLevelCollectObjectives(level), level, player.currentStreakProgress,
            layout == "infinity", layout == "minimap", level.targetWinRate);
        var game = new GameObject("Game").AddComponent<SmurfsActualGame>();
        game.boosterHelper = new BoosterHelper();
        // The helper is bound after the popup holds its level data and before the popup is opened.
        game.boosterHelper.BindTo(popup, NewPopupService.Instance, boosters, icons);
        NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
        return popup;
    }

    /// <summary>Presses a booster button of the level info popup, or confirm, cancel or close on the popup in front.</summary>
    public static void PressLevelInfoButton(SmurfLevelInfoPopup popup, string press)
    {
        // Paths are relative to the popup service: booster buttons lie inside the level info
        // popup, confirm and cancel on the buy popup, and close on the success popup.
        string path;
        switch (press)
        {
            case "superfill": path = "LevelInfoPopup/m_boosterHud/m_superFillButton/m_button"; break;
            case "morebubbles": path = "LevelInfoPopup/m_boosterHud/m_moreBubblesButton/m_button"; break;
            case "starshower": path = "LevelInfoPopup/m_boosterHud/m_starShowerButton/m_button"; break;
            case "confirm": path = "BuyBoosterPopup/m_confirmButton"; break;
            case "cancel": path = "BuyBoosterPopup/m_cancelButton"; break;
            case "close": path = "PurchaseSuccessPopup/m_closeButton"; break;
            default: throw new ArgumentException("unknown button " + press);
        }
        // onClick.Invoke calls the listeners directly, as a click would, without checking whether
        // the button is interactable.
        NewPopupService.Instance.transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>The open popups, the texts shown, the starting boosters and the player's boosters and coins.</summary>
    public static string DescribeLevelInfo(SmurfLevelInfoPopup popup)
    {
        // Direct children of the popup service that are active themselves (activeSelf, ignoring
        // their parents) count as open.
        var open = NewPopupService.Instance.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
        // Each non-empty text is labelled by its parent's name and its own, for example
        // "m_button/Text".
        var texts = popup.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.transform.parent.name + "/" + t.name + " \"" + t.text + "\"");
        // The default GetComponentsInChildren overload skips inactive objects, so only active
        // parts whose names end in Image, Object or Parent are listed.
        var shown = popup.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("Image") || t.name.EndsWith("Object") || t.name.EndsWith("Parent")).Select(t => t.name);
        var tips = ToolTipService.instance.GetComponentsInChildren<Text>().Select(t => "\"" + t.text + "\"");
        // A null startBoosters setting prints as "none".
        var start = BaseGameInitializer.GetLevelConfiguration<System.Collections.Generic.HashSet<BoosterType>>("startBoosters", null);
        var hud = popup.boosters;
        SmurfsPlayerData player = SmurfsSaveService.Instance.playerData;
        return "  open: " + string.Join(", ", open) + "\n  texts: " + string.Join(", ", texts) + "\n  shown: " + string.Join(", ", shown) + "\n  tooltips: " + string.Join(", ", tips)
            + "\n  startBoosters: " + (start == null ? "none" : string.Join(", ", start))
            + "\n  on: superfill " + hud.superFillIsOn + ", morebubbles " + hud.moreBubblesIsOn + ", starshower " + hud.starShowerIsOn
            + "\n  inventory: " + string.Join(", ", player.boosterInventory.items.Select(i => i.Key + " " + i.Value)) + "; coins " + player.GetCoins();
    }
}
