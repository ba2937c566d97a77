/*
 * Tests the decorations collection pane, the send-lives, lose, challenge-end and daily-gift
 * popups, the coin float HUD and the count-up text. Collection is a shared catalogue of three
 * locations, seven decorations and one pinned quest. OpenDecorations writes it and a player JSON
 * to temp files and opens the pane over them. Assertions read state through the Program.Describe
 * helpers, named transforms under the pane, tooltip children of ToolTipService and the saved
 * player data. Popup tests first add a NewPopupService, and the constructor resets EngineLoop
 * between tests.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CloudStore;
using Facebook.Unity;
using Messaging;
using QuameVio.Popups;
using QuameVio.Smurfs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The catalogue covers each sorting and locking case. Well is not for sale, Statue costs 0 and
    /// is only rainbow-chestable, Arch needs level 20, and the lake needs level 30. HeartGateDecor
    /// and Bench are quest objects in different locations, which the pinned-quest test relies on.
    /// </summary>
    private const string Collection = @"{
      ""locations"": [ { ""LocationId"": ""villageLocation"", ""RequiredLevelNumber"": 1 }, { ""LocationId"": ""forest"", ""RequiredLevelNumber"": 5 }, { ""LocationId"": ""lake"", ""RequiredLevelNumber"": 30 } ],
      ""decorations"": [
        { ""id"": ""HeartGateDecor"", ""nameLocalizationId"": ""Gate"", ""locationId"": ""villageLocation"", ""price"": 40, ""requiredLevelNumber"": 1, ""isPurchaseable"": true, ""isQuestObject"": true },
        { ""id"": ""Bed"", ""nameLocalizationId"": ""Bed"", ""locationId"": ""villageLocation"", ""price"": 25, ""requiredLevelNumber"": 1, ""isPurchaseable"": true },
        { ""id"": ""Arch"", ""nameLocalizationId"": ""Arch"", ""locationId"": ""villageLocation"", ""price"": 90, ""requiredLevelNumber"": 20, ""isPurchaseable"": true },
        { ""id"": ""Well"", ""nameLocalizationId"": ""Well"", ""locationId"": ""villageLocation"", ""price"": 10, ""requiredLevelNumber"": 1 },
        { ""id"": ""Statue"", ""nameLocalizationId"": ""Statue"", ""locationId"": ""villageLocation"", ""price"": 0, ""requiredLevelNumber"": 1, ""isRainbowChestable"": true },
        { ""id"": ""Bench"", ""nameLocalizationId"": ""Bench"", ""locationId"": ""forest"", ""price"": 60, ""requiredLevelNumber"": 5, ""isPurchaseable"": true, ""isQuestObject"": true },
        { ""id"": ""Boat"", ""nameLocalizationId"": ""Boat"", ""locationId"": ""lake"", ""price"": 200, ""requiredLevelNumber"": 30, ""isPurchaseable"": true } ],
      ""pinnedQuests"": [ { ""Id"": ""gateQuest"", ""LocationId"": ""villageLocation"", ""PinnedQuestAmount"": 3, ""QuestTitleLocKey"": ""Gates"" } ] }";

    public ShopTests()
    {
        EngineLoop.Reset();
    }

    private static DecorationsPaneView OpenDecorations(string player)
    {
        return Program.OpenDecorations(ServiceTests.WriteTemp(Collection), ServiceTests.WriteTemp(player));
    }

    private static string[] GridIds(DecorationsPaneView pane)
    {
        // Returns the decoration id of each grid child in child order, so assertions also check
        // sorting.
        return pane.transform.Find("m_gridParent").Cast<Transform>().Select(t => t.GetComponent<NpcItemView>().ViewModel.NpcData.id).ToArray();
    }

    /// <summary>
    /// Reports whether the named tooltip child is active; it throws if the child does not exist.
    /// </summary>
    private static bool ToolTipOpen(string name)
    {
        return QuameVio.ToolTips.ToolTipService.instance.transform.Find(name).gameObject.activeSelf;
    }

    [Fact]
    public void DecorationsListStoredThenUnlockedThenByNameAndTabsShowLocksAndNewCounts()
    {
        // This progress opens the forest (needs 5) but not the lake (needs 30). The forest badge
        // counts its one unseen decoration, Bench.
        var pane = OpenDecorations("{\"highestLevelCompletedIndex\": 9, \"smurfberryDecorationsFTUEShown\": true, \"unlockedNPCs\": [\"Well\"]}");
        Assert.Equal("villageLocation open selected, forest open badge 1, lake locked", Program.DescribeTabs(pane));
        // Well is stored although no longer sold; Arch opens at level 20; nothing else unsold shows.
        Assert.Equal(new[] { "Well", "Bed", "HeartGateDecor", "Statue", "Arch" }, GridIds(pane));
        Assert.Contains("Arch \"Arch\" 90 stored 0 locked not for sale", Program.DescribeDecorations(pane));
        Assert.Contains("Bed \"Bed\" 25 stored 0 new", Program.DescribeDecorations(pane));
        // Opening the tab shows its first new decoration and marks them all seen.
        Assert.Equal(new[] { "HeartGateDecor", "Bed", "Well", "Statue" }, SmurfsSaveService.Instance.playerData.decorationsSeenInventory);
        // Child 2 in the grid order above is HeartGateDecor, and its animator receives the Unlock
        // trigger.
        Assert.Contains("Unlock", pane.transform.Find("m_gridParent").GetChild(2).GetComponentInChildren<Animator>().triggers);

        // The selected tab is saved into player data, not only shown.
        Program.ClickDecorationTab(pane, "forest");
        Assert.Equal(new[] { "Bench" }, GridIds(pane));
        Assert.Equal("forest", SmurfsSaveService.Instance.playerData.CurrentCollectionLocationId);
        Assert.Equal("villageLocation open, forest open selected, lake locked", Program.DescribeTabs(pane));

        // The locked lake tab does not change the grid. It opens the lock tooltip with the
        // location's required level.
        Program.DecorationTabs(pane).Last().GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { "Bench" }, GridIds(pane));
        Assert.Equal("tooltip \"Beat level 30 to unlock\"", Program.OpenToolTip("DecorationTabLockedText"));
    }

    [Fact]
    public void ARefreshedPaneRunsOneHandlerPerClick()
    {
        // Raising progress to 40 and reassigning the same ViewModel makes the pane rebuild, and
        // Run(5) lets that finish.
        var pane = OpenDecorations("{\"highestLevelCompletedIndex\": 9, \"smurfberryDecorationsFTUEShown\": true}");
        SmurfsSaveService.Instance.playerData.highestLevelCompletedIndex = 40;
        pane.ViewModel = pane.ViewModel;
        EngineLoop.Run(5);

        // One click moves the selection one tab, from village to forest. Handlers left over from
        // the first build would move it further.
        pane.transform.Find("m_nextSubTabButton").GetComponent<Button>().onClick.Invoke();
        Assert.StartsWith("villageLocation open, forest open selected, lake open", Program.DescribeTabs(pane));
        // The lake, locked when the pane first opened, no longer answers with its lock tooltip.
        Program.ClickDecorationTab(pane, "lake");
        Assert.False(ToolTipOpen("DecorationTabLockedText"));
    }

    [Fact]
    public void UntilTheTutorialIsShownThePaneOpensOnTheVillageAndGivesTheGateFree()
    {
        // Until the tutorial has been shown, the saved forest location is ignored. The village
        // opens with the gate in the fake house and the scrim active.
        var pane = OpenDecorations("{\"highestLevelCompletedIndex\": 9, \"CurrentCollectionLocationId\": \"forest\", \"smurfBerryTransactions\": {\"r\": 30}}");
        Assert.StartsWith("villageLocation open selected", Program.DescribeTabs(pane));
        Assert.Equal("HeartGateDecor", pane.transform.Find("m_fakePinkHouseParent").GetComponentInChildren<NpcItemView>().ViewModel.NpcData.id);
        Assert.True(pane.transform.Find("m_ftueScrimObject").gameObject.activeSelf);

        // The tutorial gives the gate at no charge: it is stored once and the 30 berries are
        // untouched. The detail view and scrim close afterwards.
        Program.RunDecorationsTutorial(pane);
        Assert.Equal("Free", pane.transform.Find("m_decorationDetailView/m_npcPrice").GetComponent<Text>().text);
        var player = SmurfsSaveService.Instance.playerData;
        Assert.Equal(1, player.unlockedNPCs.Count(id => id == "HeartGateDecor"));
        Assert.Equal(30, player.GetSmurfBerries());
        Assert.False(pane.transform.Find("m_decorationDetailView").gameObject.activeSelf);
        Assert.False(pane.transform.Find("m_ftueScrimObject").gameObject.activeSelf);
    }

    [Fact]
    public void BuyingTakesBerriesAndStoresTheDecorationOrShowsNotEnoughCurrency()
    {
        var pane = OpenDecorations("{\"highestLevelCompletedIndex\": 9, \"smurfberryDecorationsFTUEShown\": true, \"smurfBerryTransactions\": {\"r\": 30}}");
        // The gate costs 40 against 30 berries, so only the not-enough-currency tooltip appears
        // and nothing is stored.
        Program.BuyDecoration(pane, "HeartGateDecor");
        var player = SmurfsSaveService.Instance.playerData;
        Assert.True(ToolTipOpen("NotEnoughCurrencyToolTip"));
        Assert.Equal(30, player.GetSmurfBerries());
        Assert.Equal(0, player.unlockedNPCs.Count(id => id == "HeartGateDecor"));

        // Bed costs 25: 30 - 25 = 5 berries remain, and Bed is stored once.
        Program.BuyDecoration(pane, "Bed");
        Assert.Equal(5, player.GetSmurfBerries());
        Assert.Equal(1, player.unlockedNPCs.Count(id => id == "Bed"));
        Assert.Contains("Bed \"Bed\" 25 stored 1", Program.DescribeDecorations(pane));
        // Reading playerdata.json shows the purchase was written to disk, not only held in memory.
        Assert.Contains("Bed", SmurfsSaveService.FromJson(File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerdata.json"))).unlockedNPCs);
        Assert.False(pane.transform.Find("m_decorationDetailView").gameObject.activeSelf);
    }

    [Fact]
    public void QuestDecorationCountsOnlyInThePinnedQuestsLocation()
    {
        // The pinned gateQuest belongs to villageLocation, so buying the forest's quest object
        // Bench records no progress and shows no tooltip.
        var pane = OpenDecorations("{\"highestLevelCompletedIndex\": 9, \"smurfberryDecorationsFTUEShown\": true, \"currentPinnedQuestId\": \"gateQuest\", \"smurfBerryTransactions\": {\"r\": 500}}");
        Program.BuyDecoration(pane, "Bench");
        Assert.False(ToolTipOpen("QuestProgressToolTip"));
        var player = SmurfsSaveService.Instance.playerData;
        Assert.Empty(player.currentQuestStatusList);

        Program.BuyDecoration(pane, "HeartGateDecor");
        Assert.Equal("tooltip \"Gates 1/3\"", Program.OpenToolTip("QuestProgressToolTip"));
        Assert.Equal(1, player.currentQuestStatusList.Single(s => s.id == "gateQuest").progress);
        Program.BuyDecoration(pane, "HeartGateDecor");
        Assert.Equal("tooltip \"Gates 2/3\"", Program.OpenToolTip("QuestProgressToolTip"));
        // 500 - 60 for Bench - 2 × 40 for the gates leaves 360 berries.
        Assert.Equal(500 - 60 - 80, player.GetSmurfBerries());
    }

    [Fact]
    public void SendLivesFollowsTheTicksAndGivesEachFriendOneLifeADay()
    {
        new GameObject("Popups").AddComponent<NewPopupService>();
        FB.SentRequests.Clear();
        MessagingService.Outbox.Clear();
        // Ticking fb-2 twice leaves every friend unticked, and the send button stays off.
        var popup = Program.RunSendLives(ServiceTests.WriteTemp("{\"fb-1\": \"Ann\", \"fb-2\": \"Bo\", \"fb-3\": \"Cy\"}"), new[] { "fb-2", "fb-2" });
        Assert.Equal("Ann [ ], Bo [ ], Cy [ ]; send off", Program.SendLivesState(popup));

        // all ticks everyone and fb-1 is then unticked, so the send goes to fb-2 and fb-3 as one
        // request and one outbox message each. Afterwards only fb-1 is still offered, and the
        // popup stays open with send on.
        popup = Program.RunSendLives(ServiceTests.WriteTemp("{\"fb-1\": \"Ann\", \"fb-2\": \"Bo\", \"fb-3\": \"Cy\"}"), new[] { "all", "fb-1", "send" });
        Assert.Equal(new[] { "fb-2", "fb-3" }, FB.SentRequests.Single().To);
        Assert.Equal(new[] { "fb-2", "fb-3" }, MessagingService.Outbox.Select(m => m.To));
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Ann [ ]; send on (lit)", Program.SendLivesState(popup));
    }

    [Fact]
    public void SendLivesWithoutFriendsShowsTheEmptyPanel()
    {
        new GameObject("Popups").AddComponent<NewPopupService>();
        // An empty friends file shows the empty panel, and no friend entries are listed.
        var popup = Program.RunSendLives(ServiceTests.WriteTemp("{}"), new string[0]);
        Assert.Equal("none, no friends shown; send off (lit)", Program.SendLivesState(popup));
    }

    [Fact]
    public void LosePopupPicksTheMinimapStreakOrPlainLayout()
    {
        new GameObject("Popups").AddComponent<NewPopupService>();
        new GameObject("Audio").AddComponent<AudioManager>();
        // The first argument matches the white hearts: 2 gives two white and three black, and 9
        // gives all five white. The streak animator's To value equals the fourth argument.
        var streak = Program.OpenLosePopup(2, true, 3, 4, false);
        Assert.Equal("open, texts: m_buttonText \"Replay\", shown: m_closeButtonObject, m_streakEventObject", Program.DescribePopup(streak));
        Assert.Equal(new[] { Color.white, Color.white, Color.black, Color.black, Color.black }, streak.m_heartSprites.Select(h => h.color));
        Assert.Equal(4, streak.transform.Find("m_streakAnimator").GetComponent<Animator>().GetInteger("To"));

        // A third argument of 0 shows the no-event object instead of the streak.
        var firstLoss = Program.OpenLosePopup(9, true, 0, 1, false);
        Assert.Equal("open, texts: m_buttonText \"Replay\", shown: m_closeButtonObject, m_noEventObject", Program.DescribePopup(firstLoss));
        Assert.All(firstLoss.m_heartSprites, h => Assert.Equal(Color.white, h.color));

        // With the last argument true, the button reads Back to Map and the close button is not
        // shown.
        var minimap = Program.OpenLosePopup(0, true, 3, 4, true);
        Assert.Equal("open, texts: m_buttonText \"Back to Map\", shown: m_noEventObject", Program.DescribePopup(minimap));
    }

    [Fact]
    public void ChallengeEndShowsTheRankAmongTheScoresOrReportsNone()
    {
        // A fresh random folder keeps scores from other runs out of the ranking.
        CloudTable.Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        new GameObject("Popups").AddComponent<NewPopupService>();
        // p3 (900) and p1 (500) are ahead of p2, so p2 ranks 3. p4's equal 300 does not push p2
        // down.
        var popup = Program.OpenChallengeEnd("p2", new Dictionary<string, int> { { "p1", 500 }, { "p2", 300 }, { "p3", 900 }, { "p4", 300 } });
        Assert.Equal("open, texts: m_playerRankText \"3\", shown: ", Program.DescribePopup(popup));

        // A player with no score gets no rank text, and the loading screen stays up.
        var missing = Program.OpenChallengeEnd("p9", new Dictionary<string, int>());
        Assert.Equal("open, texts: , shown: m_loadingScreen", Program.DescribePopup(missing));
    }

    [Fact]
    public void DailyGiftCalendarMarksTheDaysBeforeAndCollectsTodayAfterTheIntro()
    {
        new GameObject("Popups").AddComponent<NewPopupService>();
        // Days 1 to 3 end up collected. Only day 3, today, has IsInstant false, because it is
        // collected with animation after the intro while earlier days are set at once.
        var gift = Program.OpenDailyGift(9, out Animator[] days);
        Assert.Equal(3, gift.dailyGiftDay);
        Assert.Equal(new[] { true, true, true, false, false, false, false }, days.Select(d => d.GetBool("IsCollected")));
        Assert.Equal(new[] { true, true, false, true, true, true, true }, days.Select(d => d.GetBool("IsInstant")));
    }

    [Fact]
    public void CoinBatchReportsOnceWhenItsFirstCoinLandsAndEveryCoinFinishes()
    {
        // Invariant culture makes the group separator a comma, so 1234 shows as +1,234.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var hud = Program.CreateCoinFloatHud();
        var updates = new List<int>();
        hud.CoinFloatUpdate += updates.Add;
        var destination = new GameObject("Destination").transform;
        destination.position = new Vector3(0f, 5f, 0f);
        // The shown amount is 1234, but the update reports 900, the new total passed in. This
        // batch spawns ten floaters.
        hud.StartFloat(1234, 900, new GameObject("Source").transform, Vector3.zero, destination);
        Assert.Equal("+1,234", hud.GetComponentInChildren<CurrencyCountTooltip>().GetComponentInChildren<Text>().text);
        var floaters = hud.GetComponentsInChildren<CoinFloater>();
        Assert.Equal(10, floaters.Length);
        var landed = new List<float>();
        foreach (var floater in floaters)
            floater.DoneFloater += f => landed.Add(f.transform.position.y);

        // No update arrives by 0.7 seconds. The single 900 arrives by 0.9 seconds, when the first
        // coin has landed but not all of them.
        EngineLoop.RunFor(0.7f);
        Assert.Empty(updates);
        EngineLoop.RunFor(0.2f);
        Assert.Equal(new[] { 900 }, updates);
        Assert.InRange(landed.Count, 1, 9);
        EngineLoop.RunFor(1f);
        // Every coin lands at the destination's y of 5, and no second update follows.
        Assert.Equal(Enumerable.Repeat(5f, 10), landed);
        Assert.Equal(new[] { 900 }, updates);

        // The "+N" tooltip starts just below a source away from the origin, rising from there.
        var source = new GameObject("Source").transform;
        source.position = new Vector3(2f, 3f, 0f);
        // The tooltip starts 0.5 below a source at (2, 3). This 25-coin batch spawns three
        // floaters and later reports 925.
        hud.StartFloat(25, 925, source, Vector3.zero, destination);
        var tooltipAt = hud.GetComponentInChildren<CurrencyCountTooltip>().transform.position;
        Assert.Equal((2f, 2.5f), (tooltipAt.x, (float)System.Math.Round(tooltipAt.y, 1)));
        Assert.Equal(3, hud.GetComponentsInChildren<CoinFloater>().Length);
        EngineLoop.RunFor(2f);
        Assert.Equal(new[] { 900, 925 }, updates);
    }

    [Fact]
    public void CountUpTextTruncatesOnTheWayAndHoldsTheTarget()
    {
        var counter = new GameObject("Count");
        counter.SetActive(false);
        var text = counter.AddComponent<Text>();
        // The target is set while the object is inactive. After 0.5 seconds the shown value is a
        // truncated whole number partway to 7, and by 1.25 seconds it holds 7.
        counter.AddComponent<CountUpText>().SetTargetValue(7);
        counter.SetActive(true);
        EngineLoop.Step(0.5f);
        Assert.Equal("3", text.text);
        EngineLoop.Step(0.75f);
        Assert.Equal("7", text.text);
    }
}
