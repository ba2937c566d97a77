/*
 * Tests game constants read from remote resource files, the max-level lookup by app version, local
 * heart notifications, in-app message button handling and deeplink forwarding. WriteTemp, also
 * used by the other test classes, writes JSON to a fresh temp file and returns its path. Logged
 * returns a list that fills as lines of one log type arrive, so it must be created before the code
 * under test logs. Tests that change Application.version set it back to "1.0" at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Agasper.Notification;
using QuameVio.Smurfs;
using Sony;
using SwrveUnity;
using SwrveUnity.Messaging;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    public ServiceTests()
    {
        EngineLoop.Reset();
    }

    internal static string WriteTemp(string json)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, json);
        return path;
    }

    /// <summary>
    /// Handlers added here are never removed, so each list keeps collecting for as long as the
    /// process runs.
    /// </summary>
    private static List<string> Logged(LogType type)
    {
        var lines = new List<string>();
        Debug.logMessageReceived += (text, t) => { if (t == type) lines.Add(text); };
        return lines;
    }

    // ConstantsLoaded never turns back to false, so the failed pass must come first.
    [Fact]
    public void ConstantsUpdateKeepsItsOrderAndRaisesTheEventOnlyWhenWhole()
    {
        Program.StartServices();
        var resources = SwrveComponent.Instance.SDK.ResourceManager;
        bool loadedAtEvent = false;
        int events = 0;
        GameConstants.ConstantsLoadedEvent += () => { events++; loadedAtEvent = GameConstants.ConstantsLoaded; };

        // This file lacks sections the loader needs, so ConstantsLoaded stays false and no event
        // fires. Its heart cost is still readable at once, but StoreBannerInfos stays null.
        resources.LoadFile(WriteTemp("{\"HEART_COST\": {\"HEART_COST\": 900}, \"RAD_RULES_STATES\": {\"allowOutOfHearts\": \"yes\"}, \"RAD_RULES_CONDITIONS\": {}, \"STORE_BANNERS\": {\"pack1\": \"A\"}}"));
        GameConstants.OnSwrveResourcesUpdated();
        Assert.False(GameConstants.ConstantsLoaded);
        Assert.Equal(0, events);
        Assert.Equal(900, GameConstants.GetInt(GameConstants.Keys.RefillHeartsCost));
        Assert.Null(GameConstants.StoreBannerInfos);

        // The second file completes the set, so the event fires once with ConstantsLoaded already
        // true inside the handler. The multiplier inside SCORE_CALCULATION_ATTRIBUTES (80) wins
        // over the standalone key (70).
        resources.LoadFile(WriteTemp("{\"BUBBLES_REMAINING_SCORE_MULTIPLIER\": {\"BUBBLES_REMAINING_SCORE_MULTIPLIER\": 70}, \"SCORE_CALCULATION_ATTRIBUTES\": {\"BUBBLES_REMAINING_SCORE_MULTIPLIER\": 80},"
            + " \"COINPACK1\": {\"sku\": \"coinpack9\", \"amount\": 1500}, \"MAX_LEVELS_ALLOWED_TO_PLAY\": {\"1.4.2\": \"190\"},"
            + " \"IAM_SALEBTN_TRIGGER\": {\"START_DATE\": \"soon\", \"END_DATE\": \"2027-01-01T00:00:00Z\"}}"));
        GameConstants.OnSwrveResourcesUpdated();
        Assert.Equal(1, events);
        Assert.True(loadedAtEvent);
        Assert.Equal(80, GameConstants.GetInt(GameConstants.Keys.BubblesRemainingScoreMultiplier));
        // The lowercase sku coinpack9 matches a product id ending in CoinPack9, and the lookup
        // returns its 1500 coins. The unparseable START_DATE leaves iamSaleInfo null.
        Assert.Equal(1500, GameConstants.GetCoinQuantityForIap("com.example.bubblestore.CoinPack9"));
        Assert.Null(GameConstants.iamSaleInfo);
        Application.version = "1.4.2";
        Assert.Equal(190, GameConstants.GetMaxLevel());
        Application.version = "1.0";
    }

    [Fact]
    public void MaxLevelFallsBackFromExactToMajorMinorToOneHundred()
    {
        var errors = Logged(LogType.Error);
        // 1.1.9 has no exact entry and falls back to its major.minor value, 150. DEV_BUILD gets
        // 1110. 3.2 matches nothing, so it falls back to 100 and logs an error.
        foreach (var (version, expected) in new[] { ("1.1.9", 150), ("DEV_BUILD", 1110), ("3.2", 100) })
        {
            Application.version = version;
            Assert.Equal(expected, GameConstants.GetMaxLevel());
        }
        Application.version = "1.0";
        Assert.Contains(errors, e => e.Contains("Unexpected shortVersion 3.2"));
    }

    // Init runs once per process (the instance is static); later schedules come from pausing.
    [Fact]
    public void NotificationsRemindOfHeartsOnlyWhenHeartsAreLacking()
    {
        // With 2 hearts and replenishing just started, Init schedules refill notification 100
        // about 89 to 90 minutes ahead.
        var saveService = Program.LoadPlayer(WriteTemp("{\"hearts\": 2, \"heartReplenishStartTime\": \"" + DateTimeOffset.UtcNow.ToString("o") + "\"}"));
        LocalNotification.Pending.Clear();
        new GameObject("Notifications").AddComponent<LocalNotifications>().Init();
        var refill = Assert.Single(LocalNotification.Pending, n => n.id == 100);
        Assert.InRange(refill.delay.TotalMinutes, 89, 90);

        // Once hearts are full, resuming clears the pending list, and pausing schedules 101 but no
        // longer 100.
        saveService.playerData.hearts = 5;
        EngineLoop.PauseApplication(false);
        Assert.Empty(LocalNotification.Pending);
        EngineLoop.PauseApplication(true);
        Assert.DoesNotContain(LocalNotification.Pending, n => n.id == 100);
        Assert.Contains(LocalNotification.Pending, n => n.id == 101);
    }

    [Fact]
    public void MessageButtonsReportTheStoreOpeningAndAMalformedRewardStopsThem()
    {
        var infos = Logged(LogType.Log);
        var errors = Logged(LogType.Error);
        var format = new SwrveMessageFormat();
        // Both action formats, a JSON payload and a dash-separated sku and amount, log a store
        // opening when shown.
        format.Buttons.Add(new SwrveButton { Action = "iap-{\"sku\": \"coinpack3\", \"coins\": 13000}" });
        format.Buttons.Add(new SwrveButton { Action = "iap-coinpack2-3300" });
        var listener = new SwrveMessageListener();
        listener.OnShow(format);
        Assert.Equal(2, infos.Count(l => l.Contains("store: effector=OPEN")));
        // Showing a message turns IAMBlocker on, and dismissing it returns the status to NONE.
        Assert.True(IAMBlocker.IsBlocking);
        listener.OnDismiss(format);
        Assert.Equal(IAMState.NONE, IAM.InAppMessageStatus);

        // The malformed JSON button now comes first. Its decode error is logged, and the opening
        // count stays at 2, so neither valid button logs an opening on this show.
        format.Buttons.Insert(0, new SwrveButton { Action = "iap-{\"sku\": " });
        listener.OnShow(format);
        Assert.Contains(errors, e => e.Contains("Unable to decode rewards JSON."));
        Assert.Equal(2, infos.Count(l => l.Contains("store: effector=OPEN")));
    }

    [Fact]
    public void ButtonAndPushHandTheirLinksToDeeplinks()
    {
        // Both listeners write to Deeplinks.savedDeeplink, and the push link replaces the
        // button's.
        new SwrveButtonListener().OnAction("store");
        Assert.Equal("store", Deeplinks.savedDeeplink);
        new SwrvePushNotificationListener().OnOpenedFromPushNotification(new Dictionary<string, object> { { "deeplink", "quest/2" } });
        Assert.Equal("quest/2", Deeplinks.savedDeeplink);
    }
}
