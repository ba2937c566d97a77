/*
 * These tests drive the level info popup through button presses: toggling owned boosters, buying
 * missing ones with coins, choosing headers for each layout, and locking booster buttons. Each
 * test opens the popup from a fixed level and a player written to a temp file. Results are read
 * from the level's "startBoosters" configuration, the player save, and which popups under the
 * popup service are active. The constructor gives every test a fresh temp folder as the cloud
 * store, so players saved by one test are not seen by another.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CloudStore;
using QuameVio.BubbleShooter;
using QuameVio.Popups;
using QuameVio.Smurfs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoosterTests
{
    /// <summary>
    /// A minimal level in PopBubbles mode. One test swaps the mode text to BossOnly.
    /// </summary>
    private const string Level = "{\"GameMode\": \"PopBubbles\", \"targetWinRate\": 40, \"SmurfsData\": {\"SuperType\": \"North\", \"SuperColor\": \"red\", \"Location\": \"Forest\"}, \"bubbles\": []}";

    public BoosterTests()
    {
        EngineLoop.Reset();
        CloudTable.Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    /// <summary>
    /// The player JSON goes to a temp file. The layout picks the popup variant: normal, infinity or
    /// minimap.
    /// </summary>
    private static SmurfLevelInfoPopup Open(string player, string layout = "normal")
    {
        return Program.OpenLevelInfo(Program.ReadJsonLevel(Level), ServiceTests.WriteTemp(player), layout);
    }

    /// <summary>
    /// Reads the boosters chosen to start the level. The null default is what the assertions see
    /// when none is configured.
    /// </summary>
    private static HashSet<BoosterType> StartBoosters()
    {
        return BaseGameInitializer.GetLevelConfiguration<HashSet<BoosterType>>("startBoosters", null);
    }

    /// <summary>
    /// Transform.Find returns null when no child has that name, so this throws unless the popup
    /// exists under the service.
    /// </summary>
    private static bool IsOpen(string popup)
    {
        return NewPopupService.Instance.transform.Find(popup).gameObject.activeSelf;
    }

    [Fact]
    public void OwnedBoosterTogglesAndAMissingOneIsBoughtWithCoinsThenSwitchedOn()
    {
        // The player has 1000 coins and owns one SuperFill but no StarShower.
        var popup = Open("{\"playerId\": \"p3\", \"highestLevelCompletedIndex\": 9, \"coinTransactions\": {\"NewGame\": 1000}, \"boosterInventory\": {\"items\": {\"SuperFill\": 1}}}");
        Program.PressLevelInfoButton(popup, "superfill");
        Assert.Equal(new[] { BoosterType.SuperFill }, StartBoosters());
        Program.PressLevelInfoButton(popup, "superfill");
        Assert.Empty(StartBoosters());

        // StarShower is not owned, so pressing it opens the buy popup instead of toggling.
        Program.PressLevelInfoButton(popup, "starshower");
        Assert.True(IsOpen("BuyBoosterPopup"));
        Program.PressLevelInfoButton(popup, "confirm");
        var player = SmurfsSaveService.Instance.playerData;
        // The purchase costs 299 coins, so 1000 - 299 leaves 701.
        Assert.Equal(1000 - 299, player.GetCoins());
        Assert.Equal(1, player.boosterInventory.GetQuantity(BoosterType.StarShower));
        Assert.Equal(new[] { BoosterType.StarShower }, StartBoosters());
        Assert.True(popup.boosters.starShowerIsOn);
        LoadPlayerYieldable cloudCopy = null;
        // The cloud save completes separately from the purchase, so the load is retried, up to 100
        // times, until it succeeds.
        for (int tries = 0; tries < 100 && cloudCopy?.isSuccessful != true; tries++)
        {
            cloudCopy = new LoadPlayerYieldable(SmurfsDynamoDB.Instance, "p3", false);
            Program.WaitFor(cloudCopy);
        }
        Assert.Equal(1000 - 299, cloudCopy.playerData.GetCoins());
        Assert.False(IsOpen("BuyBoosterPopup"));
        Assert.True(IsOpen("PurchaseSuccessPopup"));
        Program.PressLevelInfoButton(popup, "close");
        Assert.False(IsOpen("PurchaseSuccessPopup"));
        Assert.True(popup.boosters.starShowerIsOn);

        // Bound again for another level, the HUD shows no booster on, as none starts.
        new BoosterHelper().BindTo(popup, NewPopupService.Instance, Program.CreateBoosterDatabase(out IconDatabase icons), icons);
        Assert.Empty(StartBoosters());
        Assert.False(popup.boosters.starShowerIsOn);
    }

    [Fact]
    public void TooFewCoinsSendsThePlayerToTheCoinStoreAndBuysNothing()
    {
        // 298 coins is one short of the 299 price. The coin store opens over the still-open buy
        // popup, and no coins or boosters change.
        var popup = Open("{\"highestLevelCompletedIndex\": 9, \"coinTransactions\": {\"NewGame\": 298}}");
        Program.PressLevelInfoButton(popup, "starshower");
        Program.PressLevelInfoButton(popup, "confirm");
        Assert.True(IsOpen("CoinStorePopup"));
        Assert.True(IsOpen("BuyBoosterPopup"));
        Assert.Equal(298, SmurfsSaveService.Instance.playerData.GetCoins());
        Assert.Empty(StartBoosters());

        // Cancel closes the buy popup in a scene without the rewarded video offer too.
        Object.Destroy(Object.FindObjectOfType<RewardedVideoAttachment>().gameObject);
        Program.PressLevelInfoButton(popup, "cancel");
        Assert.False(IsOpen("BuyBoosterPopup"));
    }

    [Fact]
    public void LayoutsChooseTheirHeaders()
    {
        // Both helpers find a child by name, so a missing part throws rather than reading as
        // hidden.
        string Header(SmurfLevelInfoPopup popup) => popup.transform.Find("m_levelHeaderText").GetComponent<Text>().text;
        bool Shown(SmurfLevelInfoPopup popup, string part) => popup.transform.Find(part).gameObject.activeSelf;
        // With highestLevelCompletedIndex 3, the header shows "Level 5".
        var normal = Open("{\"highestLevelCompletedIndex\": 3}");
        Assert.Equal("Level 5", Header(normal));
        Assert.False(Shown(normal, "m_rainbowChestParent"));
        // A BossOnly level shows the chest and the Gargamel image, but not the Azrael image.
        var mission = Program.OpenLevelInfo(Program.ReadJsonLevel(Level.Replace("PopBubbles", "BossOnly")), ServiceTests.WriteTemp("{\"highestLevelCompletedIndex\": 8}"), "normal");
        Assert.True(Shown(mission, "m_rainbowChestParent") && Shown(mission, "m_gargamelImage"));
        Assert.False(Shown(mission, "m_azraelImage"));
        Assert.Equal("Hefty's Challenge", Header(Open("{}", "infinity")));
        // With minimap event progress at 4, the header reads "1 level left" and the first mission
        // is hidden.
        var minimap = Open("{\"activeMinimapEventId\": \"forest\", \"activeMinimapEventProgress\": 4}", "minimap");
        Assert.Equal("1 level left", Header(minimap));
        Assert.False(Shown(minimap, "m_mission1Object"));
    }

    [Fact]
    public void BoosterButtonLocksShowsCountsAndKeepsAnEnforcedHighlight()
    {
        // With highestLevelCompletedIndex 3, SuperFill is unlocked and MoreBubbles is locked. The
        // player owns two MoreBubbles.
        var popup = Open("{\"highestLevelCompletedIndex\": 3, \"boosterInventory\": {\"items\": {\"MoreBubbles\": 2}}}");
        var superFill = popup.transform.Find("m_boosterHud/m_superFillButton").GetComponent<BoosterButton>();
        var moreBubbles = popup.transform.Find("m_boosterHud/m_moreBubblesButton").GetComponent<BoosterButton>();
        int clicks = 0;
        moreBubbles.Clicked += () => clicks++;
        superFill.Clicked += () => clicks++;

        Assert.False(superFill.isLocked);
        Assert.True(moreBubbles.isLocked);
        // A locked button raises no click and shows its unlock tooltip instead.
        Program.PressLevelInfoButton(popup, "morebubbles");
        Assert.Equal(0, clicks);
        Assert.Equal("Beat level 5 to unlock", QuameVio.ToolTips.ToolTipService.instance.GetComponentsInChildren<Text>().Single().text);

        // SuperFill has none owned, so its plus is shown. Unlocked MoreBubbles shows its count of
        // 2 and no plus.
        Assert.True(superFill.transform.Find("m_buyMorePlus").gameObject.activeSelf);
        moreBubbles.isLocked = false;
        Assert.Equal("2", moreBubbles.transform.Find("m_quantityText").GetComponent<Text>().text);
        Assert.False(moreBubbles.transform.Find("m_buyMorePlus").gameObject.activeSelf);

        // EnforceActive keeps the highlight: later presses leave the booster active and raise no
        // click.
        superFill.isBoosterActive = true;
        superFill.EnforceActive();
        superFill.isBoosterActive = false;
        Program.PressLevelInfoButton(popup, "superfill");
        Assert.True(superFill.isBoosterActive);
        Assert.Equal(0, clicks);
        // The BOOST lock blocks the press. It is cleared right away because the locked set is
        // static and would carry into later tests.
        InputLocker.locked.Add(InputLocker.Inputs.BOOST);
        Program.PressLevelInfoButton(popup, "morebubbles");
        InputLocker.locked.Clear();
        Assert.Equal(0, clicks);
    }

    [Fact]
    public void LeaderboardDumpRunsItsFieldsTogether()
    {
        var entry = new LeaderboardData { playerId = "p1", facebookId = "f1", playerRank = 3, playerScore = 900, playerCrowns = 2 };
        // ToString joins each name:value pair with no separator between pairs.
        Assert.Equal("playerId:p1facebookId:f1playerRank:3playerScore:900playerCrowns:2", entry.ToString());
    }
}
