/*
 * Keeps the game's tunable numbers, group labels and store pack contents in static tables that
 * start from built-in defaults and are overwritten when OnSwrveResourcesUpdated reads the Swrve
 * resource manager. The getters only read these tables, and they log when called before
 * ConstantsLoaded is true or with an unknown key. The update runs in a fixed order: same-named
 * resources replace dictionary entries, then coin packs, version level caps, ad rules,
 * notification rules, store banners, sale dates and score attributes are applied. Last,
 * ConstantsLoaded is set and ConstantsLoadedEvent fires. GetMaxLevel and the two IAP lookups
 * derive their answers from the version table and CoinpackInfos.
 */
using System;
using System.Collections.Generic;
using SwrveUnity;
using SwrveUnity.ResourceManager;
using UnityEngine;
using Sony;

/// <summary>
/// All tables and lookups are static, so every caller shares one copy of the settings; the
/// component itself only supplies the logging context stored by Init.
/// </summary>
public class GameConstants : MonoBehaviour
{
    /// <summary>
    /// Stays null until Init runs, so anything logged before that carries no context object.
    /// </summary>
    private static GameConstants instance; //This is to make a static instance to be used to log stuff. It will be set to the instance of whatever object this script is on

    /// <summary>
    /// Raised at the end of an update pass that finished without an exception, after
    /// ConstantsLoaded is already true; it fires again on each later successful update and not at
    /// all if the pass throws.
    /// </summary>
    public static event Action ConstantsLoadedEvent;
    /// <summary>
    /// Turns true only when a whole update pass has finished without an exception, and nothing here
    /// resets it; before then the getters still return the defaults but log a warning or error.
    /// </summary>
    public static bool ConstantsLoaded { get; private set; }

    // For Notifier class:
    public static NotificationRules NotificationRules = new NotificationRules();

    // For On Screen Notification Packages:
    public static IamSaleInfo iamSaleInfo;

    /// <summary>
    /// Each constant is the dictionary key and, for the name-matching update loops, also the Swrve
    /// resource name and attribute name.
    /// </summary>
    public static class Keys
    {
        public const string NewUserCoins = "NEW_USER_COINS";
        public const string HeartRegenTime = "HEART_REGEN_TIME";
        public const string MaxHeartLimit = "HEART_LIMIT";
        public const string RefillHeartsCost = "HEART_COST";
        /// <summary>
        /// The six coin pack quantity keys have no entry in ints, so GetInt on them logs an error
        /// and returns 0; pack coin amounts are held in CoinpackInfos instead.
        /// </summary>
        public const string CoinPackOneQuantity = "COINPACK1_AMOUNT";
        public const string CoinPackTwoQuantity = "COINPACK2_AMOUNT";
        public const string CoinPackThreeQuantity = "COINPACK3_AMOUNT";
        public const string CoinPackFourQuantity = "COINPACK4_AMOUNT";
        public const string CoinPackFiveQuantity = "COINPACK5_AMOUNT";
        public const string CoinPackSixQuantity = "COINPACK6_AMOUNT";
        public const string AimlineBoosterPrice = "BOOSTERPRICE_AIMLINE";
        public const string MoreBubblesBoosterPrice = "BOOSTERPRICE_MOREBUBBLES";
        public const string QueueExtendBoosterPrice = "BOOSTERPRICE_QUEUEEXTEND";
        public const string RainbowBubbleBoosterPrice = "BOOSTERPRICE_RAINBOWBUBBLE";
        public const string HorizontalZapBoosterPrice = "BOOSTERPRICE_HORIZONTALZAP";
        public const string VerticalZapBoosterPrice = "BOOSTERPRICE_VERTICALZAP";
        public const string ColorClearBoosterPrice = "BOOSTERPRICE_COLORCLEAR";
        public const string SuperFillBoosterPrice = "BOOSTERPRICE_SUPERFILL";
        public const string SuperFillInLevelBoosterPrice = "BOOSTERPRICE_SUPERFILLINLEVEL";
        public const string StarShowerBoosterPrice = "BOOSTERPRICE_STARSHOWER";
        public const string LowCoinThreshold = "LOW_COIN_THRESHOLD";
        public const string SecondChanceCost = "SECOND_CHANCE_COST";
        public const string SecondChanceBubblesGiven = "SECOND_CHANCE_BUBBLES_GIVEN";
        public const string SecondChanceIncrement = "SECOND_CHANCE_INCREMENT";
        public const string NotificationCoinsReadyCohort = "NOTIFICATION_COINSREADY_COHORT";
        public const string CoinStoreLayoutCohort = "COINSTORE_LAYOUT_COHORT";
        public const string LevelDataGroup = "LEVEL_DATA_GROUP";
        public const string NpcItemPriceGroup = "NPCITEM_PRICE_GROUP";
        /// <summary>
        /// Has no default in any of the three tables, so reading it through the getters always
        /// counts as a miss.
        /// </summary>
        public const string CurrentEndlessLevel = "CURRENT_ENDLESS_LEVEL";
        public const string MaxLevelsAllowedToPlay = "MAX_LEVELS_ALLOWED_TO_PLAY"; //For pre-seasonal release
        public const string UseZendeskInsteadOfEmail = "USE_ZENDESK_CLIENT";
        public const string StorePricesAscending = "STORE_PRICES_ASCENDING";
        public const string FacebookConnectReward = "FACEBOOK_CONNECT_REWARD2";
        /// <summary>
        /// Names the resource that OnSwrveResourcesUpdated reads directly to build iamSaleInfo; it
        /// is not a dictionary entry.
        /// </summary>
        public const string IamSaleBtnTrigger = "IAM_SALEBTN_TRIGGER";
        public const string SeasonalDataGroup = "SEASONAL_DATA_GROUP";
        public const string FtueDataGroup = "FTUE_DATA_GROUP";
        public const string AimLineGroup = "AIMLINE_GROUP";
        public const string LevelStructureGroup = "LEVEL_STRUCTURE_GROUP";
        public const string FbLoginNativeOverride = "FB_NATIVE_LOGIN_OVERRIDE";        
        public const string SmurfetteLevel0Group = "SMURFETTE_LEVEL_0_GROUP";        
        public const string FbConnectOnLevelConditionLoad = "FBCONNECT_LEVEL_CONDITION_LOAD";        
        public const string MinimapEventGroup = "MINIMAP_EVENT_GROUP";
        public const string MinimapEventIsRogueLikeGroup = "MINIMAP_EVENT_ISROGUELIKE_GROUP";
        public const string UnlimitedHeartsEventGroup = "UNLIMITED_HEARTS_EVENT_GROUP";
        public const string StreakEventsGroup = "STREAK_EVENTS_GROUP";
        public const string PinnedQuestGroup = "PINNED_QUEST_GROUP";
        public const string IAPBundleDataGroup = "IAP_BUNDLE_DATA_GROUP";
        public const string CollectionAdCoinsMinAmt = "COLLECTION_AD_COINS_MIN_AMOUNT";
        public const string CollectionAdCoinsMaxAmt = "COLLECTION_AD_COINS_MAX_AMOUNT";
        public const string PapasQuestIsOn = "PAPAS_QUEST_IS_ON";
        public const string PapasQuestRequiredLevel = "PAPAS_QUEST_REQUIRED_LEVEL";
        public const string PapasQuestSheetGroup = "PAPAS_QUEST_SHEET_GROUP";
        public const string PapasQuestCooldown = "PAPAS_QUEST_COOLDOWN";
        /// <summary>
        /// Its default in strings is one comma-separated list of 20 difficulty words, and GetString
        /// hands it back unsplit.
        /// </summary>
        public const string PapasQuestDifficultyCadence = "PAPAS_QUEST_DIFFICULTY_CADENCE";
        public const string MissionRewardSmurfsFirst = "MISSION_REWARD_SMURFS_FIRST";
        public const string MissionShowSmurfInBubbles = "MISSION_SHOW_SMURFS_IN_BUBBLES";
        public const string LevelEndAction = "LEVEL_END_ACTION";
        /// <summary>
        /// All twenty cohorts default to CONTROL in strings, and each can be replaced on its own by
        /// a same-named resource.
        /// </summary>
        public const string ABCohort1 = "AB_COHORT_1";
        public const string ABCohort2 = "AB_COHORT_2";
        public const string ABCohort3 = "AB_COHORT_3";
        public const string ABCohort4 = "AB_COHORT_4";
        public const string ABCohort5 = "AB_COHORT_5";
        public const string ABCohort6 = "AB_COHORT_6";
        public const string ABCohort7 = "AB_COHORT_7";
        public const string ABCohort8 = "AB_COHORT_8";
        public const string ABCohort9 = "AB_COHORT_9";
        public const string ABCohort10 = "AB_COHORT_10";
        public const string ABCohort11 = "AB_COHORT_11";
        public const string ABCohort12 = "AB_COHORT_12";
        public const string ABCohort13 = "AB_COHORT_13";
        public const string ABCohort14 = "AB_COHORT_14";
        public const string ABCohort15 = "AB_COHORT_15";
        public const string ABCohort16 = "AB_COHORT_16";
        public const string ABCohort17 = "AB_COHORT_17";
        public const string ABCohort18 = "AB_COHORT_18";
        public const string ABCohort19 = "AB_COHORT_19";
        public const string ABCohort20 = "AB_COHORT_20";
        public const string IapVerificationEnabled = "IAP_VERIFICATION_ENABLED";
		/// <summary>
		/// The four tiered costs default to 1000, 1500, 2000 and 2500, a 500 step equal to the
		/// default SECOND_CHANCE_INCREMENT.
		/// </summary>
		public const string SecondChanceCost1 = "SECOND_CHANCE_COST_1";
		public const string SecondChanceCost2 = "SECOND_CHANCE_COST_2";
		public const string SecondChanceCost3 = "SECOND_CHANCE_COST_3";
		public const string SecondChanceCost4 = "SECOND_CHANCE_COST_4";
        public const string DecorationPriceScalePercentage1 = "DECORATION_PRICE_SCALE_PERCENTAGE_1";
        public const string DecorationPriceScalePercentage2 = "DECORATION_PRICE_SCALE_PERCENTAGE_2";
        public const string DecorationPriceScalePercentage3 = "DECORATION_PRICE_SCALE_PERCENTAGE_3";
        public const string LocationSaleIamHourLength = "LOCATION_SALE_TIME";
        public const string PreLevelRewardedAdToggle = "PRELEVEL_REWARDED_AD_TOGGLE";
        public const string TimeoutPurchaseValidation = "IAP_TIMEOUT_OKAY";
        public const string SmurfBerriesRefreshDurationInMinutes = "SMURFBERRIES_REFRESH_DURATION_IN_MINUTES";
        public const string SmurfBerriesMinRewardAmount = "SMURFBERRIES_MIN_REWARD_AMOUNT";
        public const string SmurfBerriesMaxRewardAmount = "SMURFBERRIES_MAX_REWARD_AMOUNT";
        public const string NewUserBerries = "NEW_USER_BERRIES";
        public const string Difficulty0SmurfberryBonus = "DIFFICULTY_0_SMURFBERRY_BONUS";
        public const string Difficulty1SmurfberryBonus = "DIFFICULTY_1_SMURFBERRY_BONUS";
        public const string Difficulty2SmurfberryBonus = "DIFFICULTY_2_SMURFBERRY_BONUS";
        /// <summary>
        /// These three are the only keys stored in floats (defaults 1.0, 1.5 and 2.0), so they must
        /// be read with GetFloat or TryGetFloat; GetInt on them logs an error and returns 0.
        /// </summary>
        public const string Difficulty0ScoreMultiplier = "DIFFICULTY_0_SCORE_MULTIPLIER";
        public const string Difficulty1ScoreMultiplier = "DIFFICULTY_1_SCORE_MULTIPLIER";
        public const string Difficulty2ScoreMultiplier = "DIFFICULTY_2_SCORE_MULTIPLIER";
        public const string BubbleBonusSmurfberryMultiplier = "BUBBLE_BONUS_SMURFBERRY_MULTIPLIER";
        /// <summary>
        /// Besides the name loop, these three are also written from the
        /// SCORE_CALCULATION_ATTRIBUTES resource at the end of the update, which overrides any
        /// value a same-named resource set earlier.
        /// </summary>
        public const string BubblesRemovedScoreMultiplier = "BUBBLES_REMOVED_SCORE_MULTIPLIER";
        public const string ItemRescueScoreMultiplier = "ITEM_RESCUE_SCORE_MULTIPLIER";
        public const string BubblesRemainingScoreMultiplier = "BUBBLES_REMAINING_SCORE_MULTIPLIER";
    }

    /// <summary>
    /// Built-in integer defaults, used until a remote update replaces them. The update only
    /// overwrites keys already listed here and never adds new ones, so a new tunable needs a
    /// default entry here before it can be set remotely. For example, HEART_COST reads 1100 until a
    /// HEART_COST resource arrives.
    /// </summary>
    private static Dictionary<string, int> ints = new Dictionary<string, int>
    {
        {"NEW_USER_COINS", 3000},
        {"HEART_REGEN_TIME", 30},
        {"HEART_LIMIT", 5},
        {"HEART_COST", 1100},
        {"BOOSTERPRICE_AIMLINE", 700},
        {"BOOSTERPRICE_MOREBUBBLES", 499},
        {"BOOSTERPRICE_QUEUEEXTEND", 350},
        {"BOOSTERPRICE_RAINBOWBUBBLE", 599},
        {"BOOSTERPRICE_HORIZONTALZAP", 1499},
        {"BOOSTERPRICE_VERTICALZAP", 999},
        {"BOOSTERPRICE_SUPERFILL", 399},
        {"BOOSTERPRICE_SUPERFILLINLEVEL", 799},
        {"BOOSTERPRICE_STARSHOWER", 299},
        {"BOOSTERPRICE_COLORCLEAR", 1999},
        {"LOW_COIN_THRESHOLD", 50},
        {"SECOND_CHANCE_COST", 1000},
        {"SECOND_CHANCE_BUBBLES_GIVEN", 5},
        {"SECOND_CHANCE_INCREMENT", 500},
        {"MAX_LEVELS_ALLOWED_TO_PLAY", 100},
        {"USE_ZENDESK_CLIENT", 1},
        {"STORE_PRICES_ASCENDING",0},
        {"FACEBOOK_CONNECT_REWARD2", 0},
        {"FB_NATIVE_LOGIN_OVERRIDE", 0},
        {"FBCONNECT_LEVEL_CONDITION_LOAD", 0},
        {"IAP_TIMEOUT_OKAY", 0},        
        {"IAP_VERIFICATION_ENABLED", 1},
        {"SECOND_CHANCE_COST_1", 1000},
        {"SECOND_CHANCE_COST_2", 1500},
        {"SECOND_CHANCE_COST_3", 2000},
        {"SECOND_CHANCE_COST_4", 2500},
        {"DECORATION_PRICE_SCALE_PERCENTAGE_1", 100},
        {"DECORATION_PRICE_SCALE_PERCENTAGE_2", 100},
        {"DECORATION_PRICE_SCALE_PERCENTAGE_3", 100},
        {"LOCATION_SALE_TIME", 0},
        {"COLLECTION_AD_COINS_MIN_AMOUNT", 0},
        {"COLLECTION_AD_COINS_MAX_AMOUNT", 0},
        {"PRELEVEL_REWARDED_AD_TOGGLE", 0},
        {"PAPAS_QUEST_IS_ON", 1},
        {"PAPAS_QUEST_REQUIRED_LEVEL", 23},
        {"PAPAS_QUEST_COOLDOWN", 8},
        {"MISSION_REWARD_SMURFS_FIRST", 0},
        {"MISSION_SHOW_SMURFS_IN_BUBBLES", 0},
        {"SMURFBERRIES_REFRESH_DURATION_IN_MINUTES", 720},
        {"SMURFBERRIES_MIN_REWARD_AMOUNT", 50},
        {"SMURFBERRIES_MAX_REWARD_AMOUNT", 100},
        {"NEW_USER_BERRIES", 1000},
        {"DIFFICULTY_0_SMURFBERRY_BONUS", 10},
        {"DIFFICULTY_1_SMURFBERRY_BONUS", 30},
        {"DIFFICULTY_2_SMURFBERRY_BONUS", 60 },
        {"BUBBLE_BONUS_SMURFBERRY_MULTIPLIER", 5 },
        {"BUBBLES_REMOVED_SCORE_MULTIPLIER", 3 },
        {"ITEM_RESCUE_SCORE_MULTIPLIER", 40 },
        {"BUBBLES_REMAINING_SCORE_MULTIPLIER", 65 },
    };

    /// <summary>
    /// String defaults, mostly group labels set to CONTROL. As with ints, only keys listed here can
    /// ever be replaced by the update, and GetString returns "-" for any key not found.
    /// </summary>
    private static Dictionary<string, string> strings = new Dictionary<string, string>
    {
        {"LEVEL_DATA_GROUP", "CONTROL"},
        {"SEASONAL_DATA_GROUP", "CONTROL"},
        {"NOTIFICATION_COINSREADY_COHORT", "A"},
        {"COINSTORE_LAYOUT_COHORT", "CONTROL"},
        {"AIMLINE_GROUP", "CONTROL"},
        {"LEVEL_STRUCTURE_GROUP", "CONTROL"},        
        {"FTUE_DATA_GROUP", "CONTROL"},        
        {"SMURFETTE_LEVEL_0_GROUP", "CONTROL"},        
        {"MINIMAP_EVENT_GROUP", "CONTROL"},
		{"MINIMAP_EVENT_ISROGUELIKE_GROUP", "CONTROL"},
		{"UNLIMITED_HEARTS_EVENT_GROUP", "CONTROL"},
		{"NPCITEM_PRICE_GROUP", "CONTROL"},
		{"STREAK_EVENTS_GROUP", "CONTROL"},
        {"IAP_BUNDLE_DATA_GROUP", "CONTROL"},
        {"PINNED_QUEST_GROUP", "CONTROL"},
        {"LEVEL_END_ACTION", "CONTROL"},
        {"PAPAS_QUEST_SHEET_GROUP", "CONTROL"},
        {"PAPAS_QUEST_DIFFICULTY_CADENCE", "easy, easy, easy, easy, medium, medium, hard, easy, medium, medium, hard, hard, hard, hard, easy, medium, hard, easy, medium, hard"},
        {"AB_COHORT_1", "CONTROL"},
        {"AB_COHORT_2", "CONTROL"},
        {"AB_COHORT_3", "CONTROL"},
        {"AB_COHORT_4", "CONTROL"},
        {"AB_COHORT_5", "CONTROL"},
        {"AB_COHORT_6", "CONTROL"},
        {"AB_COHORT_7", "CONTROL"},
        {"AB_COHORT_8", "CONTROL"},
        {"AB_COHORT_9", "CONTROL"},
        {"AB_COHORT_10", "CONTROL"},
        {"AB_COHORT_11", "CONTROL"},
        {"AB_COHORT_12", "CONTROL"},
        {"AB_COHORT_13", "CONTROL"},
        {"AB_COHORT_14", "CONTROL"},
        {"AB_COHORT_15", "CONTROL"},
        {"AB_COHORT_16", "CONTROL"},
        {"AB_COHORT_17", "CONTROL"},
        {"AB_COHORT_18", "CONTROL"},
        {"AB_COHORT_19", "CONTROL"},
        {"AB_COHORT_20", "CONTROL"},
	};

    /// <summary>
    /// Float defaults. Unlike ints and strings, this table is public, so outside code can read or
    /// write it directly without going through the getters' loaded checks.
    /// </summary>
    public static Dictionary<string, float> floats = new Dictionary<string, float>
    {
        {"DIFFICULTY_0_SCORE_MULTIPLIER", 1.0f},
        {"DIFFICULTY_1_SCORE_MULTIPLIER", 1.5f},
        {"DIFFICULTY_2_SCORE_MULTIPLIER", 2.0f}
    };

    /// <summary>
    /// Store packs are looked up by sku suffix in GetCoinQuantityForIap and GetInfoForIap, and the
    /// first matching entry wins. The update rewrites only the first six entries, with COINPACK1 to
    /// COINPACK6 mapping to indices 0 to 5, so the starter, whale and location packs are never
    /// touched by it.
    /// </summary>
    public static IapResource[] CoinpackInfos = new IapResource[]
    {
        new IapResource("coinpack1", 1000, "NONE", 0),
        new IapResource("coinpack2", 3300, "NONE", 0),
        new IapResource("coinpack3", 13000, "NONE", 0),
        new IapResource("coinpack4", 26500, "NONE", 0),
        new IapResource("coinpack5", 68000, "NONE", 0),
        new IapResource("coinpack6", 145000, "NONE", 0),
        new IapResource("starterpack", 2000, "NONE", 0),
        new IapResource("whalepack1", 11550, "NONE", 0),
        new IapResource("whalepack2", 6600, "NONE", 0),
        new IapResource("locationpack1", 13000, "NONE", 0),
        new IapResource("locationpack2", 26500, "NONE", 0),
        new IapResource("locationpack3", 42000, "NONE", 0),
    };

    // Store banner images
    public static string[] StoreBannerInfos;

    /// <summary>
    /// Only the first call stores its object; calls from later objects leave instance unchanged.
    /// </summary>
    public void Init()
    {
        if(instance == null) instance = this; // For logging purposes

    }

    /// <summary>
    /// Tries to get the string value of the specified key (if missing then false is returned) of any remote values pushed by Swrve
    /// </summary>
    public static bool TryGetString(string key, out string value)
    {
        // value is cleared first because an out parameter must be assigned on every path; a null
        // or empty key returns false without logging.
        value = null;
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }

        // A missing key returns false silently, unlike GetString, which logs and returns "-". A
        // hit before ConstantsLoaded still returns the default but logs an error on every such
        // call.
        if (strings.TryGetValue(key, out value))
        {
            if (!ConstantsLoaded)
            {
                SonyLog.Error(instance, "TryGetString(" + key + ", out string) is running before ConstantsLoaded");
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the int value of the specified key (if missing then 0 is returned) of any remote values pushed by Swrve
    /// </summary>
    public static int GetInt(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            SonyLog.Error(instance, "GetInt got a null or empty key");
            return 0;
        }

        int value = 0;
        // The not-loaded warning is logged once per run through reportedGetIntConstantsNotLoaded,
        // a flag shared with GetFloat, so whichever of the two warns first silences the other.
        if (!ConstantsLoaded && !reportedGetIntConstantsNotLoaded)
        {
            LogIt.Warn(instance, "GetInt is running before ConstantsLoaded");
            reportedGetIntConstantsNotLoaded = true;
        }
        // A missing key returns 0, which callers cannot tell apart from a stored 0; TryGetInt
        // reports the miss separately.
        if (ints.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            SonyLog.Error(instance, "GetInt cannot find key " + key);
            return 0;
        }
    }

    /// <summary>
    /// Gets the int value of the specified key (if missing then 0 is returned) of any remote values pushed by Swrve
    /// </summary>
    public static bool TryGetInt(string key, out int i)
    {
        // Unlike GetInt, this logs the not-loaded error on every early call, and a miss returns
        // false with i left at 0.
        i = 0;
        if (string.IsNullOrEmpty(key))
        {
            SonyLog.Error(instance, "TryGetInt got a null or empty key");
            return false;
        }

        if (!ConstantsLoaded)
        {
            SonyLog.Error(instance, "TryGetInt is running before ConstantsLoaded");
        }

        if (ints.TryGetValue(key, out i))
        {
            return true;
        }
        else
        {
            SonyLog.Error(instance, "TryGetInt cannot find key " + key);
            return false;
        }
    }

    public static string GetString (string key)
    {
        // A null or empty key returns null while an unknown key returns "-", so callers can see
        // two different fallbacks.
        if(string.IsNullOrEmpty(key))
        {
            SonyLog.Error(instance, "GetString got a null or empty key");
            return null;
        }

        string value = null;
        // Logs on every call before ConstantsLoaded, including the calls OnSwrveResourcesUpdated
        // makes while refreshing strings during the first update.
        if (!ConstantsLoaded)
        {
            SonyLog.Error(instance, "GetString is running before ConstantsLoaded");
        }

        if(strings.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            SonyLog.Error(instance, "GetString cannot find key " + key);
            return "-";
        }
    }

    public static float GetFloat (string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            SonyLog.Error(instance, "GetFloat got a null or empty key");
            return 0f;
        }

        float value = 0f;
        // Shares the once-only flag with GetInt, so if GetInt has already warned, an early
        // GetFloat logs nothing.
        if(!ConstantsLoaded && !reportedGetIntConstantsNotLoaded)
        {
            LogIt.Warn(instance, "GetFloat is running before ConstantsLoaded");
            reportedGetIntConstantsNotLoaded = true;
        }

        // Unless outside code has written to the public table, only the three difficulty score
        // multipliers are present, and any other key logs and returns 0f.
        if(floats.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            SonyLog.Error(instance, "GetFloat cannot find key " + key);
            return 0f;
        }
    }

    public static bool TryGetFloat(string key, out float i)
    {
        // Mirrors TryGetInt: i starts at 0f, every early call logs an error, and a miss returns
        // false.
        i = 0f;
        if (string.IsNullOrEmpty(key))
        {
            SonyLog.Error(instance, "TryGetFloat got a null or empty key");
            return false;
        }
        if (!ConstantsLoaded)
        {
            SonyLog.Error(instance, "TryGetFloat is running before ConstantsLoaded");
        }
        if (floats.TryGetValue(key, out i))
        {
            return true;
        }
        else
        {
            SonyLog.Error(instance, "TryGetFloat cannot find key " + key);
            return false;
        }
    }

    /// <summary>
    /// Set by the first early GetInt or GetFloat call and never cleared, so those two getters give
    /// at most one not-loaded warning per run.
    /// </summary>
    static bool reportedGetIntConstantsNotLoaded = false;

    /// <summary>
    /// Gets the MAX_LEVELS_ALLOWED_TO_PLAY from the Swrve Package on the Swrve site.
    /// </summary>
    public static int GetMaxLevel()
    {
        // Finds the cap in three steps: the exact version string, then its major.minor form, then
        // a fixed 100. For example, version "1.1.3" has no exact entry, shortens to "1.1" and
        // returns 150; "DEV_BUILD" becomes "0.0" and returns 1110 unless a remote update changed
        // that entry.
        int maxLevel = 0;
        string shortVersion = "0.0";
        string version = VersionScript.GetVersion();

		if (string.IsNullOrEmpty(version)) {
			SonyLog.Error (instance, "Received null or empty versionString");
			shortVersion = "0.0";
		} else if (version == "DEV_BUILD" || version == "DEV BUILD") {
			shortVersion = "0.0";
		} else {
			// System.Version needs two to four numeric parts, so a one-part or non-numeric string
			// throws here and falls back to "0.0"; for "2.5.1", Major and Minor give "2.5".
			try {
				System.Version theVersion = new System.Version (version);
				shortVersion = theVersion.Major + "." + theVersion.Minor;
			} catch (Exception e) {
				SonyLog.Error (instance, "Got " + e + ": " + e.Message);
				shortVersion = "0.0";
			}
		}

        if (string.IsNullOrEmpty(shortVersion))
        {
            shortVersion = "0.0";
        }

		// The exact version is tried first, so a remote attribute keyed by a full version can
		// override the major.minor entry for that one build.
		if (!string.IsNullOrEmpty (version) && VersionedMaxLevelNumber.TryGetValue (version, out maxLevel)) {
			return maxLevel;
		} else if (VersionedMaxLevelNumber.TryGetValue (shortVersion, out maxLevel)) {
			return maxLevel;
		} else {
			// A miss on a 0.x or 1.x version falls to 100 quietly; any other prefix also returns
			// 100 but logs first, so "2.0" gives 100 along with an error.
			if (!shortVersion.StartsWith ("0.") && !shortVersion.StartsWith ("1."))
            {
				SonyLog.Error(instance, "Unexpected shortVersion " + shortVersion);
			}
			return 100;
		}
    }

    /// <summary>
    /// Starts with three major.minor entries; LoadMaxLevels can overwrite these or add any other
    /// key, including full version strings, from the remote resource.
    /// </summary>
    static Dictionary<string, int> VersionedMaxLevelNumber = new Dictionary<string, int>
    {
        { "0.0", 1110 },
        { "1.0", 120 },
        { "1.1", 150 },
    };

    public static void OnSwrveResourcesUpdated ()
    {
        // Every step runs inside one try. An exception anywhere, for example a missing SDK
        // instance or a Convert call on a malformed value, stops all remaining steps and keeps the
        // changes already made. It also leaves ConstantsLoaded false, with no event raised.
        try
        {
            // rsmg comes from SwrveComponent.Instance, so this must run after the Swrve SDK is set
            // up; otherwise the catch below logs and nothing is changed.
            SwrveResourceManager rsmg = SwrveComponent.Instance.SDK.ResourceManager;

            // str collects one local-versus-remote line per matched key and is logged once, after
            // the three dictionary passes.
            string str = "Swrve updated GameConstants with remote values...\n";
            int totalCount = 0;

            // Update all ints and floats with remote versions
            // If resource name found in swrve matches a key in the ints or floats dictionaries, 
            // resource attribute key name and value are applied as key:value pair to correct dictionary.

            // Update ints
            List<string> keys = new List<string>(ints.Keys);
            // The keys were copied into a list first, so the loop can assign into ints while
            // walking a separate collection rather than the dictionary it changes. Each match
            // reads an attribute named like the resource itself, with the current value as
            // fallback: a HEART_LIMIT resource whose HEART_LIMIT attribute is 6 turns the default
            // 5 into 6.
            foreach (var key in keys)
            {
                if (rsmg.UserResources.ContainsKey(key))
                {
                    var currentValue = GetInt(key);
                    var newValue = rsmg.GetResourceAttribute<int>(key, key, currentValue);
                    str += "\n> " + key + "\n      Local: " + ints[key] + "  |  Remote: " + newValue;
                    ints[key] = newValue;
                    totalCount++;
                }
            }
            
            // IMPORTANT: Update strings
            List<string> skeys = new List<string>(strings.Keys);
            // Same pattern for strings; a matched remote label replaces the local one verbatim,
            // with no check against known group names.
            foreach (var skey in skeys)
            {
                if (rsmg.UserResources.ContainsKey(skey))
                {
                    var currentValue = GetString(skey);
                    var newValue = rsmg.GetResourceAttribute<string>(skey, skey, currentValue);
                    str += "\n> " + skey + "\n      Local: " + strings[skey] + "  |  Remote: " + newValue;
                    strings[skey] = newValue.ToString();
                    totalCount++;
                }
            }

            // Update floats
            List<string> fkeys = new List<string>(floats.Keys);
            // Same pattern for floats, using the current float as the fallback.
            foreach (var fkey in fkeys)
            {
                if (rsmg.UserResources.ContainsKey(fkey))
                {
                    var currentValue = GetFloat(fkey);
                    var newValue = rsmg.GetResourceAttribute<float>(fkey, fkey, currentValue);
                    str += "\n> " + fkey + "\n      Local: " + floats[fkey] + "  |  Remote: " + newValue;
                    floats[fkey] = newValue;
                    totalCount++;
                }
            }

            str += "\n\nTotal basic GameConstants updated: " + totalCount;

            
            SonyLog.Log(instance, str);

            // Custom updates
			for (int i = 0; i < 6; i++)
            {
				// packNumber is one-based for resource names while i indexes the array, so COINPACK3
				// writes CoinpackInfos[2]. The fallbacks passed for each attribute are fixed
				// literals (sku coinpack1, 1000 coins, NONE, 0), not the entry's current values.
				int packNumber = i + 1;
				if (rsmg.UserResources.ContainsKey ("COINPACK" + packNumber)) {
					CoinpackInfos [i].skuSuffix =  rsmg.GetResourceAttribute<string> ("COINPACK" + packNumber, "sku", "coinpack1").ToString();
                    CoinpackInfos[i].coinAmount = rsmg.GetResourceAttribute<int>("COINPACK" + packNumber, "amount", 1000);
                    CoinpackInfos[i].saleBanner = rsmg.GetResourceAttribute<string>("COINPACK" + packNumber, "saleBanner", "NONE");
                    CoinpackInfos[i].discount = rsmg.GetResourceAttribute<int>("COINPACK" + packNumber, "discount", 0);
				}
			}

			// Fills VersionedMaxLevelNumber from the remote version table. The assignment after it
			// runs unconditionally, writing the USE_ANDROID attribute over what the int name loop
			// stored for that key, which it keeps when the attribute is missing.
			LoadMaxLevels (rsmg);
            // Update Zendesk setting
            ints["USE_ZENDESK_CLIENT"] = rsmg.GetResourceAttribute<int>("USE_ZENDESK_CLIENT", "USE_ANDROID", GetInt("USE_ZENDESK_CLIENT"));

            // Ad rules are rebuilt only when both resources exist; otherwise Advertising keeps its
            // previous rules. Convert.ToBoolean accepts only true or false, in any letter case, so
            // any other text throws FormatException and ends the update pass through the catch.
            if (rsmg.UserResources.ContainsKey("RAD_RULES_STATES") && rsmg.UserResources.ContainsKey("RAD_RULES_CONDITIONS"))
            {
                AdDisplayRules r = new AdDisplayRules();
                r.allowIngameBooster = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("RAD_RULES_STATES", "allowIngameBooster", "false"));
                r.allowOutOfHearts = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("RAD_RULES_STATES", "allowOutOfHearts", "false"));
                r.allowPrelevelBooster = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("RAD_RULES_STATES", "allowPrelevelBooster", "false"));
                r.allowSecondChance = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("RAD_RULES_STATES", "allowSecondChance", "false"));
                r.allowCollectionCoins = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("RAD_RULES_STATES", "allowCollectionCoins", "false"));
                r.useInGameBanners = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("RAD_RULES_STATES", "useInGameBanners", "false"));

                // The general conditions come from the first of RAD_RULES_CONDITIONS,
                // RAD_RULES_CONDITIONS_2, _3 and _4 whose resourceInUse attribute is the integer
                // 1; the loop bound of 5 yields exactly those four names.
                string resourceInUse = string.Empty;
                for (int i = 1; i < 5; i++)
                {
                    var resourceName = "RAD_RULES_CONDITIONS";
                    if (i != 1)
                    {
                        resourceName += "_" + i;
                    }

                    if (rsmg.GetResourceAttribute<int>(resourceName, "resourceInUse", 0) == 1)
                    {
                        resourceInUse = resourceName;
                        break;
                    }
                }

                if (resourceInUse != string.Empty)
                {
                    // These attributes are read as strings and converted with Convert.ToInt32, so
                    // text that is not a number throws; the fallbacks give minimumLevel 10 and the
                    // other three 0.
                    r.minHrsSinceInstallToView = Convert.ToInt32(rsmg.GetResourceAttribute<string>(resourceInUse, "minHrsSinceInstallToView", "0"));
                    r.sharedViewsPerDay = Convert.ToInt32(rsmg.GetResourceAttribute<string>(resourceInUse, "sharedMaxViewsPerDay", "0"));
                    r.sharedTimer = Convert.ToInt32(rsmg.GetResourceAttribute<string>(resourceInUse, "sharedTimer", "0"));
                    r.minimumLevel = Convert.ToInt32(rsmg.GetResourceAttribute<string>(resourceInUse, "minimumLevel", "10"));
                }
                else
                {
                    // When no conditions resource is flagged, these four fields of r are simply
                    // not set here.
                    SonyLog.Error(instance, "No general rewarded ad rules resource in use!");
                }
                
                // resourceInUse is cleared so the collection search cannot reuse the general
                // result. Only RAD_RULES_COLLECTION and RAD_RULES_COLLECTION_2 are tried, and here
                // the flag must be the exact lowercase string "true", not the integer 1 used
                // above.
                resourceInUse = string.Empty;
                for (int i = 1; i < 3; i++)
                {
                    var resourceName = "RAD_RULES_COLLECTION";
                    if (i != 1)
                    {
                        resourceName += "_" + i;
                    }

                    if (rsmg.GetResourceAttribute<string>(resourceName, "resourceInUse", "false") == "true")
                    {
                        resourceInUse = resourceName;
                        break;
                    }
                }

                if (resourceInUse != string.Empty)
                {
                    // The fallbacks are a cadence of 60 and 0 max views; resetAtMidnight goes
                    // through Convert.ToBoolean, with the same true-or-false rule as above.
                    r.collectionTimer = rsmg.GetResourceAttribute<int>(resourceInUse, "cadence", 60);
                    r.collectionMaxViews = rsmg.GetResourceAttribute<int>(resourceInUse, "maxViews", 0);
                    r.collectionResetsAtMidnight = Convert.ToBoolean(rsmg.GetResourceAttribute<string>(resourceInUse, "resetAtMidnight", "false"));
                }
                else
                {
                    SonyLog.Error(instance, "No collection ad rules resource in use!");
                }

                // r is handed over whole, even when one or both rule searches found no resource in
                // use.
                Advertising.SetDisplayRules(r);
            }

            // Notifier configuration
            if (rsmg.UserResources.ContainsKey("NOTIFICATION_RULES"))
            {
                // A new object replaces the static reference, so code still holding the earlier
                // NotificationRules keeps the old settings. Every flag falls back to "true", so an
                // attribute left out of the resource allows that notification.
                NotificationRules = new NotificationRules();
                NotificationRules.allow4hrRetention = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allow4hrRetention", "true"));
                NotificationRules.allowHeartsRefilled = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowHeartsRefilled", "true"));
                NotificationRules.allowCoinsReady = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowCoinsReady", "true"));
                NotificationRules.allowCoinBagReady = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowCoinBagReady", "true"));
                NotificationRules.allowPassedFriend = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowPassedFriend", "true"));
                NotificationRules.allowSendHearts = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowSendHearts", "true"));
                NotificationRules.allowHeartsRequested = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowHeartsRequested", "true"));
                NotificationRules.allowUnlockedSmurf = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowUnlockedSmurf", "true"));
                NotificationRules.allowLteStarted = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowLteStarted", "true"));
                NotificationRules.allowNewFriendPlaying = Convert.ToBoolean(rsmg.GetResourceAttribute<string>("NOTIFICATION_RULES", "allowNewFriendPlaying", "true"));
            }

			// On Screen Messaging Configurations
            // Store Banner Images
            // Dev should check Swrve Valid Value Types for expected string values

            if (rsmg.UserResources.ContainsKey("STORE_BANNERS"))
            {
                // Exactly six banner names, pack1 to pack6, each falling back to NONE.
                // StoreBannerInfos stays null until a STORE_BANNERS resource arrives and keeps its
                // last array when a later update lacks one.
                string[] newBanners = new string[]
                {
                    rsmg.GetResourceAttribute<string>("STORE_BANNERS", "pack1", "NONE").ToString(),
                    rsmg.GetResourceAttribute<string>("STORE_BANNERS", "pack2", "NONE").ToString(),
                    rsmg.GetResourceAttribute<string>("STORE_BANNERS", "pack3", "NONE").ToString(),
                    rsmg.GetResourceAttribute<string>("STORE_BANNERS", "pack4", "NONE").ToString(),
                    rsmg.GetResourceAttribute<string>("STORE_BANNERS", "pack5", "NONE").ToString(),
                    rsmg.GetResourceAttribute<string>("STORE_BANNERS", "pack6", "NONE").ToString()
                };

                StoreBannerInfos = newBanners;
            }

            // In-Store IAM Message Logic Rule
            if (rsmg.UserResources.ContainsKey("IAM_SALEBTN_TRIGGER"))
            {
                // iamSaleInfo is replaced on each update that has this resource and left as it was
                // otherwise. pst and pet are out variables, so a failed TryParse leaves them at
                // DateTimeOffset.MinValue, which is what the check below tests.
                iamSaleInfo = new IamSaleInfo();

                iamSaleInfo.maxPurchases = rsmg.GetResourceAttribute<int>("IAM_SALEBTN_TRIGGER", "PURCHASE_LIMIT", 0);
                DateTimeOffset pst;
                if (DateTimeOffset.TryParse(rsmg.GetResourceAttribute<string>("IAM_SALEBTN_TRIGGER", "START_DATE", string.Empty), out pst))
                {
                    // ToOffset keeps the same instant and only changes the offset to minus eight
                    // hours: 12:00 at offset zero becomes 04:00 at offset minus eight. Comparisons
                    // with other times are unaffected, but the date and hour fields shift.
                    pst = pst.ToOffset(new TimeSpan(-8, 0, 0));

                    iamSaleInfo.startDate = pst;
                }

                // There should always be an End Date
                DateTimeOffset pet;
                if (DateTimeOffset.TryParse(rsmg.GetResourceAttribute<string>("IAM_SALEBTN_TRIGGER", "END_DATE", string.Empty), out pet))
                {
                    pet = pet.ToOffset(new TimeSpan(-8, 0, 0));

                    iamSaleInfo.endDate = pet;
                }

                // Cancel If either failed to parse.
                if (pst == DateTimeOffset.MinValue || pet == DateTimeOffset.MinValue)
                {
                    // Both dates are required, so an empty or malformed START_DATE or END_DATE
                    // discards the whole sale info and callers see null rather than a half-filled
                    // object.
                    iamSaleInfo = null;

                    SonyLog.Error(instance, "Failure to parse IAM Sale dates.");
                }
            }

            // Apply Score Constants
            SetIntValuesFromResourceGroup(rsmg, "SCORE_CALCULATION_ATTRIBUTES", new string[] {
                Keys.BubblesRemovedScoreMultiplier,
                Keys.ItemRescueScoreMultiplier,
                Keys.BubblesRemainingScoreMultiplier,
            });

            // Set before the event is raised so handlers can use the getters without not-loaded
            // logs; an exception thrown by a handler lands in the catch below and skips the
            // analytics call.
            ConstantsLoaded = true;
            if (ConstantsLoadedEvent != null)
            {
                ConstantsLoadedEvent();
            }
            Analytics.ABTest_Event();
        }
        catch (Exception e)
        {
            SonyLog.Error(instance, "OnSwrveResourcesUpdated received " + e + ": " + e.Message);
        }
    }

    /// <summary>
    /// Writes only keys already present in ints that also appear as attributes of the named
    /// resource, and nothing changes if the resource is absent. For example, a
    /// SCORE_CALCULATION_ATTRIBUTES attribute ITEM_RESCUE_SCORE_MULTIPLIER of 50 replaces the
    /// default 40.
    /// </summary>
    private static void SetIntValuesFromResourceGroup(SwrveResourceManager resourceManager, string resourceGroupName, string[] keys)
    {
        SwrveUnity.ResourceManager.SwrveResource resource = resourceManager.GetResource(resourceGroupName);
        if (resource != null)
        {
            foreach (string key in keys)
            {
                if (ints.ContainsKey(key) && resource.Attributes.ContainsKey(key))
                {
                    ints[key] = resource.GetAttribute<int>(key, 0);
                }
            }
        }
    }

    /// <summary>
    /// Same filter for strings, using "-" as the fallback, the same value GetString returns for a
    /// missing key.
    /// </summary>
    private static void SetStringValuesFromResourceGroup(SwrveResourceManager resourceManager, string resourceGroupName, string[] keys)
    {
        SwrveUnity.ResourceManager.SwrveResource resource = resourceManager.GetResource(resourceGroupName);
        if (resource != null)
        {
            foreach (string key in keys)
            {
                if (strings.ContainsKey(key) && resource.Attributes.ContainsKey(key))
                {
                    strings[key] = resource.GetAttribute<string>(key, "-");
                }
            }
        }
    }

    /// <summary>
    /// Same filter for floats: only keys already in floats that the resource also carries are
    /// changed.
    /// </summary>
    private static void SetFloatValuesFromResourceGroup(SwrveResourceManager resourceManager, string resourceGroupName, string[] keys)
    {
        SwrveUnity.ResourceManager.SwrveResource resource = resourceManager.GetResource(resourceGroupName);
        if (resource != null)
        {
            foreach (string key in keys)
            {
                if (floats.ContainsKey(key) && resource.Attributes.ContainsKey(key))
                {
                    floats[key] = resource.GetAttribute<int>(key, 0);
                }
            }
        }
    }

    private static void LoadMaxLevels(SwrveUnity.ResourceManager.SwrveResourceManager resourceManager)
    {
        // A null manager, or a resource that is missing or has no attributes, leaves the version
        // table unchanged.
        if (resourceManager == null)
        {
            SonyLog.Error(instance, "Null resourceManager");
            return;
        }
        if (resourceManager.UserResources.ContainsKey(Keys.MaxLevelsAllowedToPlay))
        {
            SwrveUnity.ResourceManager.SwrveResource swrveResource = resourceManager.GetResource(Keys.MaxLevelsAllowedToPlay);
            if (swrveResource == null || swrveResource.Attributes == null)
            {
                SonyLog.Error(instance, "Missing max levels resource.");
                return;
            }
            // Each attribute is one version-to-cap pair, whose name becomes the key and whose
            // value must parse as an integer. An entry "1.2" = "180" makes GetMaxLevel return 180
            // for any 1.2.x build without its own exact entry. Empty or non-numeric values are
            // skipped without logging.
            foreach (KeyValuePair<string, string> pair in swrveResource.Attributes)
            {
                if (string.IsNullOrEmpty(pair.Value))
                {
                    continue;
                }
                int result;
                if (!int.TryParse(pair.Value, out result))
                {
                    continue;
                }
                VersionedMaxLevelNumber[pair.Key] = result;
            }
        }
    }

    public static int GetCoinQuantityForIap(string productId)
    {
        // Still answers before ConstantsLoaded, from the built-in pack table, after logging the
        // error.
        if(!ConstantsLoaded)
        {
            SonyLog.Error(instance, "GetCoinQuantityForIap is running before ConstantsLoaded.");
        }
        if(string.IsNullOrEmpty(productId))
        {
            SonyLog.Error(instance, "Received null or empty productId");
            return 0;
        }

        string shortenedProductId = productId;

        // The prefix check is case-sensitive. When the prefix is found, the id is lowercased and
        // every occurrence of the prefix removed, so the prefix followed by CoinPack3 becomes
        // coinpack3 and returns 13000 by default. An id without the prefix is logged and then
        // compared unchanged, case included.
        if(!productId.Contains("com.example.bubblestore."))
        {
            SonyLog.Error(instance, "Unable to recognize productId " + productId);
        }
        else
        {
            //Strip productId down to match CoinpackInfos.skuSuffix
            shortenedProductId = productId.ToLower().Replace("com.example.bubblestore.", string.Empty);
        }

        // The first entry with an equal suffix wins, so if an update gives two packs the same sku,
        // the later one can no longer be reached by this lookup.
        for (int i = 0; i < CoinpackInfos.Length; i++)
        {
            if (shortenedProductId == CoinpackInfos[i].skuSuffix)
            {
                return CoinpackInfos[i].coinAmount;
            }
        }

        // On a miss, the error lists every known suffix, writing "null" for an entry whose suffix
        // is null, and the method then returns 0.
        var productIds = string.Empty;
        for (int i = 0; i < CoinpackInfos.Length; i++)
        {
            var skuSuffix = CoinpackInfos[i].skuSuffix != null ? CoinpackInfos[i].skuSuffix : "null";
            productIds += skuSuffix;

            if (i < CoinpackInfos.Length - 1)
            {
                productIds += ", ";
            }
        }
        SonyLog.Error(instance, "Unable to find coin amount for " + shortenedProductId + ". Known: " + productIds);
        return 0;
    }

	/// <summary>
	/// Same lookup as GetCoinQuantityForIap but returns the matching table entry itself. Because
	/// IapResource can be null it is a reference type, so the caller gets the shared object and any
	/// change to it alters CoinpackInfos. disableConstantsLoadedError only silences the early-call
	/// log.
	/// </summary>
	public static IapResource GetInfoForIap(string productId, bool disableConstantsLoadedError = false)
	{
		// Any exception is logged and ends in the same null result as an empty or unknown id.
		try {
			if (!ConstantsLoaded && !disableConstantsLoadedError) {
				SonyLog.Error (instance, "GetCoinQuantityForIap is running before ConstantsLoaded.");
			}
			if (string.IsNullOrEmpty (productId)) {
				SonyLog.Error (instance, "Received null or empty productId");
				return null;
			}

			string shortenedProductId = productId;

			if (!productId.Contains ("com.example.bubblestore.")) {
				SonyLog.Error (instance, "Unable to recognize productId " + productId);
			} else {
				//Strip productId down to match CoinpackInfos.skuSuffix
				shortenedProductId = productId.ToLower ().Replace ("com.example.bubblestore.", string.Empty);
			}

			for (int i = 0; i < CoinpackInfos.Length; i++) {
				if (shortenedProductId == CoinpackInfos [i].skuSuffix) {
					return CoinpackInfos [i];
				}
			}

			var productIds = string.Empty;
			for (int i = 0; i < CoinpackInfos.Length; i++) {
                var skuSuffix = CoinpackInfos[i].skuSuffix != null ? CoinpackInfos[i].skuSuffix : "null";
				productIds += skuSuffix;

				if (i < CoinpackInfos.Length - 1) {
					productIds += ", ";
				}
			}
			SonyLog.Error (instance, "Unable to find coin amount for " + shortenedProductId + ". Known: " + productIds);

		} catch (Exception e) {
			SonyLog.Error (instance, "GetCoinQuantityForIap received " + e + ": " + e.Message);
		}

		return null;
	}
}
