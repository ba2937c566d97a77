using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Agasper.Notification;
using Sony;
using QuameVio.ExampleProject;
using QuameVio.Smurfs;
using UnityEngine;
using Localization = QuameVio.Frameworks.Localization.Localization;

public class LocalNotifications : MonoBehaviour {
	
	private static LocalNotifications instance;

    #region [important flags]
    bool hasSetNotifs = false;

    [SerializeField]
    bool devMode = false;

    bool isInEditor = false;

    #endregion

    #region [data handler]
    private SmurfsPlayerData playerData;
	#endregion
	
	#region [general monobehavior methods]
    // Use this for initialization
    void Awake()
    {
        #if UNITY_EDITOR
        devMode = true;
        isInEditor = true;
        #endif
        
        devMode = false;
    }

    public void Init()
    {
        if (instance != null)
        {
            return;
        }

        instance = this;

        ScheduleAllNotifications();
    }

    public void OnAction(string localNotifId)
    {
        if (string.IsNullOrEmpty(localNotifId) || !localNotifId.Contains("_"))
        {
            return;
        }

        string[] notifIdPair = localNotifId.Split("_".ToCharArray());

        LogNotificationEvent(notifIdPair[0], "LAUNCHED", notifIdPair[1]);
    }
    #endregion

    #region [local notification handling]
    enum Ids
    {
        HeartRefill = 100,
        Retention4hr = 101,
        PapaHalfway = 102,
        PapaAlmost = 103,
        PapaImminent = 104,
        HeftyEnding = 111,
        SmurfBerryCollect = 112
    }
    
    void ScheduleNotification(TimeSpan delay, Ids notificationId, string message, string title = null, string testingCohort = "")
    {
        try
        {
            DateTime notificationTimeUTC = DateTime.UtcNow + delay;

            if (title == null)
            {
                title = Localization.GetText("Smurfs");
            }

            if (message.Contains("NO_KEY"))
            {
                SonyLog.Error(this, "Aborting new notification since message could not be properly localized. Type: " +
                                 notificationId.ToString());
                return;
            }

            if (!isInEditor)
            {
                LocalNotification.Action action = null;
                SonyLog.Log(this, "Cancelling scheduled notification of type: " + notificationId.ToString());
                LocalNotification.CancelNotification((int) notificationId);
                LocalNotification.SendNotification((int) notificationId, notificationTimeUTC - DateTime.UtcNow, title, message,
                    new Color32(0xff, 0xff, 0xff, 255), true, false, true, string.Empty, null, "default", action);
            }
        }
        catch (ArgumentException ae)
        {
            LogIt.Error(this, "ScheduleNotification exception :" + ae.ToString());
        }

    }

    string GetNotePrefsKey(string noteBody)
    {
        int prefixLength = noteBody.Length >= 10 ? 10 : noteBody.Length;
        string result = "notif_" + noteBody.Substring(0, prefixLength);
        return result;
    }

    string GetNoteAbCohortPrefsKey(string noteBody)
    {
        int prefixLength = noteBody.Length >= 10 ? 10 : noteBody.Length;
        string result = "notif_" + noteBody.Substring(0, prefixLength) + "_abCohort";
        return result;
    }

    void LogNotificationEvent(string noteType, string noteEffector, string testingCohort = "")
    {
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload.Add("notificationType", noteType);
        payload.Add("notificationEffector", noteEffector);
        payload.Add("testingCohort", testingCohort);

        Analytics.Custom_Event("localNotification", payload);
    }

    #endregion

    #region app monitors
    void OnApplicationQuit()
    {
        ScheduleAllNotifications();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused == true)
        {
            ScheduleAllNotifications();
        }
        else
        {
            CancelAllNotifications();
        }
    }
    #endregion

    #region notification scheduling
    void CancelAllNotifications()
    {
        foreach (Ids notificationId in Enum.GetValues(typeof(Ids)))
        {
            LocalNotification.CancelNotification((int)notificationId);
        }

        LocalNotification.ClearNotifications();

        hasSetNotifs = false;
    }

    void ScheduleAllNotifications()
    {
        if (hasSetNotifs)
        {
            return;
        }

        var saveService = SmurfsSaveService.Instance;
        playerData = saveService != null ? saveService.playerData : null;

        if (playerData == null)
        {
            return;
        }

        SetFirstInstallPush();
        SetHeartsRefilledTimer();
        SetPapaQuestNotifications();
        SetHeftysChallengeEnding();
        SetSmurfBerryCollectionNotice();

        hasSetNotifs = true;
    }

    void SetFirstInstallPush()
    {
        #region [CRM Rule]
        if (!GameConstants.NotificationRules.allow4hrRetention)
        {
            return;
        }
        #endregion

        DateTime pushTime;

        if (PlayerPrefs.HasKey("4hrPushTime"))
        {
            DateTime.TryParse(PlayerPrefs.GetString("4hrPushTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out pushTime);

            if (DateTime.UtcNow > pushTime)
            {
                return;
            }
        }

        pushTime = DateTime.UtcNow.AddHours(4);

        TimeSpan delay = pushTime - DateTime.UtcNow;
        string message = Localization.GetText("LPUSH_NewPlayer4hr");

        ScheduleNotification(delay, Ids.Retention4hr, message);

        PlayerPrefs.SetString("4hrPushTime", pushTime.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    void SetHeartsRefilledTimer()
    {
        int maxHearts = GameConstants.GetInt("HEART_LIMIT");

        #region [CRM Rule]
        if (!GameConstants.NotificationRules.allowHeartsRefilled)
        {
            return;
        }
        #endregion

        // Only schedule notification if player active-hearts are lacking
        if (playerData.extraHearts > 0 || playerData.hearts == maxHearts)
        {
            SonyLog.Log(this, "Not scheduling hearts refill timer. User hearts meet or exceed max hearts.");
            return;
        }

        HeartService heartsLogic = FindObjectOfType<HeartService>();

        if (heartsLogic != null && heartsLogic.isUnlimitedHeartsActive)
        {
            SonyLog.Log(this, "Not scheduling hearts refill timer. Unlimited hearts event or booster active.");
            return;
        }

        DateTimeOffset replenishStart = playerData.heartReplenishStartTime;
        int numHeartsToTimerCap = maxHearts - playerData.hearts;
        DateTimeOffset triggerMoment = replenishStart.AddMinutes(GameConstants.GetInt("HEART_REGEN_TIME") * numHeartsToTimerCap);

        TimeSpan delay = triggerMoment - DateTime.UtcNow;

        string message = Localization.GetText("LPUSH_HeartsFilled");

        ScheduleNotification(delay, Ids.HeartRefill, message);
    }

    void SetPapaQuestNotifications()
    {
    }

    void SetHeftysChallengeEnding()
    {
        if (!ChallengeManager.challengeIsInProgress || ActiveChallengeData.timeRemaining == null)
        {
            SonyLog.Log(this, "Not scheduling hefty challenge notifications. Challenge inactive.");
            return;
        }

        DateTime triggerMoment = DateTime.UtcNow + (TimeSpan) ActiveChallengeData.timeRemaining;
        DateTime endOfChallenge = triggerMoment - new TimeSpan(2, 0, 0);

        if (endOfChallenge > DateTime.UtcNow)
        {
            TimeSpan delay = endOfChallenge - DateTime.UtcNow;
            string message = Localization.GetText("LPUSH_HeftyAlmostComplete");
            ScheduleNotification(delay, Ids.HeftyEnding, message);
        }
        else
        {
            SonyLog.Log(this, "Not scheduling hefty challenge ending notification. Trigger time already past.");
        }
    }

    void SetSmurfBerryCollectionNotice()
    {
        DateTimeOffset triggerMoment = playerData.smurfBerriesLastCollectedTime.AddMinutes(GameConstants.GetInt("SMURFBERRIES_REFRESH_DURATION_IN_MINUTES"));

        if (triggerMoment > DateTimeOffset.Now)
        {
            TimeSpan delay = triggerMoment - DateTime.UtcNow;
            string message = Localization.GetText("LPUSH_SmurfBerryCollect");
            ScheduleNotification(delay, Ids.SmurfBerryCollect, message);
        }
        else
        {
            SonyLog.Log(this, "Not scheduling Smurfberry Collection notification. Smurfberry not yet collected.");
        }
    }
    #endregion
}
