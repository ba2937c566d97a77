/*
 * Decides whether a rewarded video may be offered at a placement, plays it, and records the
 * outcome. The first Init call sets the static instance and finds the sibling AdService;
 * SetDisplayRules then supplies the limits that IsPlacementReady and IsPlacementEnabled read.
 * PlayRewardedVideo stores the placement, reward and caller callback, then requests the video. On
 * a successful load it mutes music and plays the video. OnRewardedVideoFinished updates the saved
 * counters, logs analytics and calls the caller back. Coin-collection placements use their own
 * counter and reset window; the others share a daily cap and cooldown.
 */
using System;
using System.Collections.Generic;
using QuameVio.Popups;
using QuameVio.Services;
using QuameVio.Smurfs;
using UnityEngine;

namespace Sony
{
	public class Advertising : MonoBehaviour
	{
		public const string TargetedAdsConsentPopupShownPlayerprefsKey = "TargetedAdsConsentPopupShown";
		private AdService adService;
		private Action<bool> onRewardedAdFinished;
		private AdDisplayRules adDisplayRules;
		private AdLocation currentPlacement;
		private string currentAdReward;
		/// <summary>
		/// Every static member except UseInGameBanners dereferences this without a null check, so
		/// Init must run first. The rule checks also need SetDisplayRules to have run.
		/// </summary>
		private static Advertising instance;

		private float userSavedVolume = 1f;

		private static QuameVio.Smurfs.SmurfsSaveService SaveService
		{
			get { return SmurfsSaveService.Instance; }
		}

		private static SmurfsPlayerData PlayerData
		{
			get { return SaveService.playerData; }
		}

		private enum AdEventType
		{
			REQUESTED,
			STARTED,
			SKIPPED,
			REWARDED
		};

		private void Start()
		{
			// Restores a music volume that MuteBGM stored but nothing restored yet, such as one
			// left from a session that ended during an ad.
			RestoreBGM();
		}

		public void Init()
		{
			// Later calls are ignored, so the first initialised component stays the one all static
			// calls use.
			if (instance != null)
			{
				return;
			}
			instance = this;
			this.adService = base.gameObject.GetComponent<AdService>();
			if (this.adService == null)
			{
				Debug.LogError("Null AdService.");
			}
		}

		public static void ShowGdprConsentDialog(Action onConsentPopupFailed, Action<bool> onConsentPopupCompleted)
		{
			instance.adService.ShowGdprConsentDialog(onConsentPopupFailed, onConsentPopupCompleted);
		}

		public static bool IsPlacementReady(AdLocation placement)
		{
			// Player data is not trusted for limit checks until cloud sync has succeeded.
			if (!SmurfsSaveService.cloudSyncSuccessful || SaveService == null || PlayerData == null || !instance.adService.IsInitialized)
			{
				return false;
			}
			if (!IsPlacementEnabled(placement))
			{
				return false;
			}
			if (placement == AdLocation.COLLECTIONCOINS)
			{
				if (!instance.adDisplayRules.collectionResetsAtMidnight)
				{
					// With collectionTimer = 60 and a first view at 10:00, the counter resets once
					// the check runs after 11:00.
					DateTimeOffset timeToAddTimer = PlayerData.rvLastViewTimeCollection;
					if (timeToAddTimer.AddMinutes(instance.adDisplayRules.collectionTimer) < DateTimeOffset.Now)
					{
						PlayerData.rvCollectionViews = 0;
					}
				}
				if (instance.adDisplayRules.collectionResetsAtMidnight)
				{
					DateTimeOffset lastViewTimeAtMidnight = PlayerData.rvLastViewTimeCollection;
					if (lastViewTimeAtMidnight.Date != DateTimeOffset.Now.Date)
					{
						PlayerData.rvCollectionViews = 0;
					}
				}
				// Saves before the cap check so any counter reset just made is persisted even when
				// the method returns false.
				SaveService.Save(false);
				if (PlayerData.rvCollectionViews >= instance.adDisplayRules.collectionMaxViews)
				{
					return false;
				}
			}
			else
			{
				// With minimumLevel = 5, rewarded ads stay unavailable until lastLevelCompleted
				// reaches 5.
				if (instance.adDisplayRules.minimumLevel > PlayerData.lastLevelCompleted)
				{
					return false;
				}
				DateTimeOffset lastViewTimeToday = PlayerData.rvLastViewTime;
				int viewsToday;
				// A last view on an earlier calendar day starts a fresh daily count, and the reset
				// is written to player data.
				if (lastViewTimeToday.Date == DateTimeOffset.Now.Date)
				{
					viewsToday = PlayerData.rvViewsToday;
				}
				else
				{
					viewsToday = 0;
					PlayerData.rvViewsToday = 0;
				}
				if (viewsToday >= instance.adDisplayRules.sharedViewsPerDay)
				{
					return false;
				}
				{
					DateTimeOffset lastViewTime = PlayerData.rvLastViewTime;
					DateTimeOffset sharedTimerEnd = lastViewTime.AddMinutes(instance.adDisplayRules.sharedTimer);
					// The comparison is inclusive. With sharedTimer = 30 and a last view at 14:00,
					// the placement becomes ready only after 14:30.
					if (DateTimeOffset.Now <= sharedTimerEnd)
					{
						return false;
					}
				}
			}
			return true;
		}

		public static bool IsPlacementEnabled(AdLocation placement)
		{
			switch (placement)
			{
			case AdLocation.INGAMEBOOSTER:
				return instance.adDisplayRules.allowIngameBooster;
			case AdLocation.OUTOFHEARTS:
				return instance.adDisplayRules.allowOutOfHearts;
			case AdLocation.PRELEVELBOOSTER:
				return instance.adDisplayRules.allowPrelevelBooster;
			case AdLocation.PRERANDOMBOOSTER:
				return instance.adDisplayRules.allowPrelevelBooster;
			case AdLocation.SECONDCHANCE:
				return instance.adDisplayRules.allowSecondChance;
			case AdLocation.COLLECTIONCOINS:
				return instance.adDisplayRules.allowCollectionCoins;
			default:
				return false;
			}
		}

		public static void PlayRewardedVideo(AdLocation placement, string reward, Action<bool> onVideoFinished)
		{
			if (!instance.adService.IsInitialized)
			{
				return;
			}
			instance.currentPlacement = placement;
			instance.currentAdReward = reward;
			instance.onRewardedAdFinished = onVideoFinished;
			// The loaded callback hides the indicator again, whether the load succeeded or failed.
			NewPopupService.Instance.LoadingIndicatorVisible = true;
			Action<bool> onVideoLoaded = delegate(bool successfulLoad)
			{
				NewPopupService.Instance.LoadingIndicatorVisible = false;
				if (successfulLoad)
				{
					instance.MuteBGM();
					instance.adService.PlayVideo(placement, instance.OnRewardedVideoFinished);
					instance.LogAnalyticsEvent(AdEventType.STARTED, null, null);
					return;
				}
				SonyLog.Log(instance, "Failed to load ad. (If in Editor, this is a test)");
				// On a failed load the caller's onVideoFinished is never invoked; only the
				// no-internet event fires.
				NetworkServiceErrorHandler.CallGenericNoInternetEvent(null);
			};
			instance.LogAnalyticsEvent(AdEventType.REQUESTED, null, null);
			instance.adService.RequestVideo(placement, onVideoLoaded);
		}

		private void OnRewardedVideoFinished(bool didWatch)
		{
			// Music comes back whether the video was watched or skipped.
			instance.RestoreBGM();
			if (didWatch)
			{
				if (this.currentPlacement != AdLocation.COLLECTIONCOINS)
				{
					PlayerData.rvViewsToday++;
					PlayerData.rvLastViewTime = DateTimeOffset.Now;
				}
				else
				{
					PlayerData.rvCollectionViews++;
					// The timestamp is set only on the first view of a window. The collection
					// timer therefore counts from that view: views at 10:00 and 10:40 with a
					// 60-minute timer reset at 11:00.
					if (PlayerData.rvCollectionViews == 1)
					{
						PlayerData.rvLastViewTimeCollection = DateTimeOffset.Now;
					}
				}
				SaveService.Save(false);
				LogAnalyticsEvent(AdEventType.REWARDED, currentAdReward, null);
			}
			else
			{
				SonyLog.Log(this, "Video view was not completed. Will not reward. (If in Editor, this is a test)");
				LogAnalyticsEvent(AdEventType.SKIPPED, null, null);
			}
			// Runs for both watched and skipped videos, so callers grant or withhold the reward
			// from the flag.
			if (this.onRewardedAdFinished != null)
			{
				this.onRewardedAdFinished(didWatch);
			}
		}

		public static bool UseInGameBanners
		{
			get
			{
				return instance != null && instance.adDisplayRules.useInGameBanners;
			}
		}

		private void MuteBGM()
		{
			// Flushed to disk so the volume can still be restored by Start after a restart.
			PlayerPrefs.SetFloat("AdsSavedBgmVolume", AudioManager.instance.bgmVolume);
			PlayerPrefs.Save();
			AudioManager.instance.SetBackgroundMusicVolume(0f);
		}

		private void RestoreBGM()
		{
			if (PlayerPrefs.HasKey("AdsSavedBgmVolume"))
			{
				float savedVolume = PlayerPrefs.GetFloat("AdsSavedBgmVolume");
				AudioManager.instance.SetBackgroundMusicVolume(savedVolume);
				// Removing the key makes a second RestoreBGM without a new MuteBGM do nothing.
				PlayerPrefs.DeleteKey("AdsSavedBgmVolume");
			}
		}

		public static void SetDisplayRules(AdDisplayRules rules)
		{
			instance.adDisplayRules = rules;
		}

		private void LogAnalyticsEvent(AdEventType triggerType, string rewardType = null, string error = null)
		{
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add("adLocation", this.currentPlacement.ToString());
			eventData.Add("adEventTrigger", triggerType.ToString());
			// Reward and error fields are added only when non-empty, so events may carry just
			// location and trigger.
			if (!string.IsNullOrEmpty(rewardType))
			{
				eventData.Add("adReward", rewardType);
			}
			if (!string.IsNullOrEmpty(error))
			{
				eventData.Add("adError", error);
			}
			Analytics.Custom_Event("advertising", eventData);
		}
	}
}
