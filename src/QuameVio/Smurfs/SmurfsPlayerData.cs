/*
 * Serializable player profile that keeps coin and berry balances as ledgers of id-to-amount
 * entries, alongside level progress, scores, daily gift, ad, quest, event and collection state. A
 * balance is the sum of a ledger's entries, clamped at zero when read through GetCoins or
 * GetSmurfBerries. Writes either add a new entry or add into an existing one.
 * ConvertCoinsToSmurfberries and ClearCurrencyTransactions share the smurfberryCoinConverted flag,
 * so whichever runs first is the only one that changes the ledgers. Small record types for
 * purchases, quests and scores follow the main class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuameVio.ExampleProject;
using UnityEngine;
using PlayerDataLib.Defs;

namespace QuameVio.Smurfs
{
    [System.Serializable]
    public class SmurfsPlayerData : QuameVio.ExampleProject.PlayerData
    {
        /// <summary>
        /// This is the currency player used to have, before e474d574
        /// </summary>
        public const string OldNewCoinsGuid = "e474d574";
        /// <summary>
        /// This is the currency player should have, after e474d574
        /// </summary>
        public const string NewCoinsGuid = "NewGame";
        /// <summary>
        /// Ledger key under which the one-time conversion stores the player's converted berries.
        /// </summary>
        private const string ConvertedCoinsGuid = "ConvertedCoins";

        public string playerId;
        public bool isTester;

        //CSV PlayerDataLib -- On the Chopping Block
        public int levelIndexOfLastCollectedMissionReward = -2;
        public int lastLevelCompleted = -1;
        //EndCSV PlayerDataLib -- On the Chopping Block

        public System.DateTimeOffset unlimitedHeartsEventTimeStamp;
        public string currentUnlimitedHeartsEvent;
        public string currentMissionId;
        public int currentLevelAttempts;
        /// <summary>
        /// Coin ledger: each key is a transaction id and the balance is the sum of all values, so
        /// one entry can be negative and pull the total down.
        /// </summary>
        public Dictionary<string, int> coinTransactions = new Dictionary<string, int>();
        /// <summary>
        /// Berry ledger, summed the same way as the coin ledger.
        /// </summary>
        public Dictionary<string, int> smurfBerryTransactions = new Dictionary<string, int>();
        //DEPRECATED
        public Inventory<BoosterType> boosterInventory = new Inventory<BoosterType>();
        public int boosterInventoryUpdatedOn;
        public Dictionary<string, MissionProgress> missionProgress = new Dictionary<string, MissionProgress>();
        public Dictionary<string, DateTimeOffset> recentHeartsRecieved = new Dictionary<string, DateTimeOffset> ();
        //ENDDEPRECTATED
        public string facebookId;
        public bool earnedFacebookIncent;
        /// <summary>
        /// Have Player seen the quest FTUE?
        /// </summary>
        public bool hasSeenQuestFtue;
        //obsolete in 0.2 QUEST
        /// <summary>
        ///  The list of current quests (id and progress)
        /// </summary>
        public List<QuestStatus> currentQuestStatusList = new List<QuestStatus>();
        public DateTimeOffset lastQuestRefreshTime = DateTimeOffset.MinValue;
        public DateTimeOffset lastQuestChangeTime = DateTimeOffset.MinValue;
        public List<QuestCountPair> encounteredQuests = new List<QuestCountPair>();
        /// <summary>
        /// For tracking certain powerup usage in counting progress
        /// </summary>
        public int totalBoostersUsed;
        //END obsolete 0.2 QUEST
        public bool usedFreebeeSecondChance;
        public bool seenFTUESecondChance;
        public DateTimeOffset dailyGiftLastTimeAwarded = DateTimeOffset.MinValue;
        /// <summary>
        /// The consecutive day number
        /// </summary>
        public int dailyGiftStreak;


        /// <summary>
        /// Last time of all the free coin collections leading up to the rv
        /// </summary>
        public DateTimeOffset rvLastViewTimeCollection;
        /// <summary>
        /// Number of times of all the free coin collections leading up to the rv
        /// </summary>
        public int rvCollectionViews;       
        /// <summary>
        /// The number of times the player watched rewarded ads today
        /// </summary>
        public int rvViewsToday;
        /// <summary>
        /// Last time the player watched a rewarded ad
        /// </summary>
        public DateTimeOffset rvLastViewTime;
        /// <summary>
        /// A List of finished FTUE presentations
        /// </summary>
        public List<string> completedFtues = new List<string>();
        /// <summary>
        /// Set to the moment this object is constructed.
        /// </summary>
        public DateTimeOffset timeOfInstall = DateTimeOffset.Now;
        /// <summary>
        /// Has the player finished all levels?
        /// </summary>
        public bool UnlockedInfinityMode;
        /// <summary>
        /// Holds the level:difficulty of the current saved infinity level for mid-level saves and mid-level restorations
        /// </summary>
        public string currentInfinityLevelInfo = string.Empty;
        //CSV PlayerDataLib -- On the Chopping Block
        public int highestInfinityLevelCompleted;
        //EndCSV PlayerDataLib -- On the Chopping Block
        public Dictionary<InfinityLevelDifficulty, List<int>> infinityLevelsPlayed = new Dictionary<InfinityLevelDifficulty, List<int>>()
        {
            { InfinityLevelDifficulty.Easy, new List<int>() },
            { InfinityLevelDifficulty.Medium, new List<int>() },
            { InfinityLevelDifficulty.Hard, new List<int>() }
        };
        public int challengeProgress;
        /// <summary>
        /// Has the player collected the daily reward because the challenge is complete?
        /// </summary>
        public bool challengeRewardCollected;
        public string activeChallengeId = string.Empty;
        public bool allLevelsCompletedPopupShown;
        public int challengeCrownsAcquired;
        //CSV PlayerDataLib -- Shared
        public string activeSeasonalEventId;
        public int activeSeasonalEventCohort;
        public string activeSeasonalEventCohortName;
        public List<string> seasonalEventsPlayed = new List<string>();
        //EndCSV PlayerDataLib -- Shared
        /// <summary>
        /// will be reset when the seasonal event ID changes
        /// </summary>
        public int activeSeasonalEventProgress;
        public int activeSeasonalEventSeenProgress;
        public bool activeSeasonalEventPlayerHasSeen;
        public bool activeSeasonalEventPaidToWin;
        public DateTime activeSeasonalEventPlayerStartTime;
        public List<string> smurfsSeenInventory = new List<string>();
        public List<string> decorationsSeenInventory = new List<string>();
        /// <summary>
        /// Both location lists start with the village location already recorded as seen.
        /// </summary>
        public List<string> locationsSeenInventory = new List<string>() { "villageLocation" };
        public List<string> locationsSeenFirstTimeInventory = new List<string>() { "villageLocation" };
        //CSV PlayerDataLib -- Shared
        public string activeMinimapEventId = string.Empty;
        // note: purposefully not cleared at end of event, this should carry to next event in case player quit mid-presentation
        public string activeMinimapEventLastLevelOutcome = string.Empty;
        public List<string> minimapEventsPlayed = new List<string>();
        //EndCSV PlayerDataLib -- Shared
        public int activeMinimapEventProgress;
        public bool shopFTUEPopupShown;
        public bool activeMinimapEventFTUEPopupShown;
        public bool activeMinimapEventTimeOutPopupShown;
        public DateTimeOffset activeMinimapEventStartTime;
        public DateTimeOffset activeMinimapLastLevelOutcomeDate;
        public bool activeMinimapEventIntroAnimShown;
        public bool activeMinimapEventRewardsGiven;
        //CSV PlayerDataLib -- Shared
        public string NewLocationIdForSale;
        public long NewLocationSaleEndTime;
        public string CurrentCollectionLocationId = "villageLocation";
        public List<string> UnlockedCollectionLocations = new List<string>();
        public List<string> pinnedQuestsPlayed = new List<string>();
        //EndCSV PlayerDataLib -- Shared
        /// <summary>
        /// Set to true when you give player discontinued booster's credit
        /// </summary>
        public bool discontinuedBoostersCreditGiven;
        public DateTimeOffset smurfBerriesLastCollectedTime = DateTimeOffset.MinValue;
        //CSV PlayerDataLib -- On the Chopping Block
        public string currentStreakEventId;
        public int currentStreakProgress;
        public int userViewedStreakProgress;
        public string currentPinnedQuestId;
        public bool hasSeenNewPinnedQuest;
        public float userViewedPinnedQuestProgress;
        public bool hasOptedInForTargetedAds;
        public int highScore;
        public bool smurfberryFTUEShown;
        public bool smurfberryDecorationsFTUEShown;
        /// <summary>
        /// Guards the one-time currency change; once true, neither ConvertCoinsToSmurfberries nor
        /// ClearCurrencyTransactions touches the ledgers again.
        /// </summary>
        public bool smurfberryCoinConverted;

        //CSV PlayerDataLib -- On the Chopping Block
        [System.Obsolete()]
        public string missionNpcNotYetAwarded;
        [System.Obsolete()]
        public bool smurfLilyUnlocked;
        [System.Obsolete()]
        public bool smurfetteFtueLevelPlayed;
        //EndCSV PlayerDataLib -- On the Chopping Block
        public Dictionary<int, LevelScore> levelScores = new Dictionary<int, LevelScore>();
        //CSV PlayerDataLib -- Shared
        public PlacematPlayerData placematPositions;
        //EndCSV PlayerDataLib -- Shared
        public List<IapPurchaseInfo> iapPurchaseHistory = new List<IapPurchaseInfo>();
        //The list of all Unlocked NPCs that are not in Placemat
        public List<string> unlockedNPCs = new List<string>();
        
        //For game DATA player migration. On game data server, player key is swrveId
        //On game server, player key is Facebook ID. Store old swrve ID for later look up
        //When all player's key migrated to FacebookID, field will be purged
        public List<string> swrveIds = new List<string>();
        public string playerLanguage = string.Empty;

        #region Deprecated
        /// <summary>
        /// Reports the running application's version, not a value stored in the profile.
        /// </summary>
        public override string version
        {
            get
            {
                return Application.version;
            }
        }

        /// <summary>
        /// Sums only these seven booster types from the deprecated inventory; any other booster
        /// type held there is not counted.
        /// </summary>
        public int GetTotalBoosters()
        {
            int total = 0;
            total += boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            total += boosterInventory.GetQuantity(BoosterType.QueueExtend);
            total += boosterInventory.GetQuantity(BoosterType.RainbowBubble);
            total += boosterInventory.GetQuantity(BoosterType.SuperFill);
            total += boosterInventory.GetQuantity(BoosterType.VerticalZap);
            total += boosterInventory.GetQuantity(BoosterType.HorizontalZap);
            total += boosterInventory.GetQuantity(BoosterType.ColorClear);
            return total;
        }
        #endregion

        /// <summary>
        /// Builds a newline-separated "name: value" text of ids, highest level, coin ledger, hearts
        /// and heart timer; the coin ledger is rendered as "(key, value), " pairs, or "null" when
        /// the dictionary is null.
        /// </summary>
        public String Dump()
        {
            StringBuilder dump = new StringBuilder();
            dump.Append(Dump("playerId", playerId));
            dump.Append(Dump("facebookId", facebookId));
            dump.Append(Dump("highestLevelCompletedIndex", highestLevelCompletedIndex));
            string coinString = string.Empty;

            if (coinTransactions == null)
            {
                coinString = "null";
            }
            else
            {
                foreach (var transaction in coinTransactions)
                {
                    coinString += "(" + transaction.Key + ", " + transaction.Value + "), ";
                }
            }

            dump.Append(Dump("coinTransactions", coinString));
            dump.Append(Dump("hearts", hearts));
            dump.Append(Dump("heartReplenishStartTime", heartReplenishStartTime));

            // The placemat count line is only added when the npcs array is present.
            if (placematPositions.npcs != null)
            {
                dump.Append(Dump("Placemat positions count:", placematPositions.npcs.Length.ToString()));
            }

            return dump.ToString();
        }

        private string Dump(string name, object value)
        {
            return string.Format("{0}: {1}\n", name, value);
        }

        /// <summary>
        /// Returns the next day number with rollover. If the streak is reset returns 0. If already accounted for today returns null.
        /// </summary>
        /// <returns></returns>
        public int? GetDailyGiftDay()
        {
            // Ticks of 0 means the field still holds MinValue or a default value, i.e. no gift was
            // ever awarded, so the result is day 0.
            if (dailyGiftLastTimeAwarded.Ticks == 0)
            {
                return 0;
            }
            else
            {
                DateTime lastTimeLocal = dailyGiftLastTimeAwarded.LocalDateTime;
                DateTime nowLocal = DateTimeOffset.Now.LocalDateTime;
                // Compared by local calendar date: an award earlier today, or one whose date is
                // later than today, means today is already handled.
                if (lastTimeLocal.Date >= nowLocal.Date)
                {
                    return null;
                }

                DateTime yesterdayLocal = nowLocal - new TimeSpan(1, 0, 0, 0);
                // If the last award fell on yesterday's date the streak continues, e.g. streak 3
                // gives day 4; any older award restarts at day 1.
                if (lastTimeLocal.Date == yesterdayLocal.Date)
                {
                    return dailyGiftStreak + 1;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// This is the total coins earned over time but unaccounted for changes like overspending.
        /// Total ever earned
        /// </summary>
        /// <returns></returns>
        public int GetUnadjustedCoins()
        {
            int coins = 0;
            // Adds every entry, so the result can be negative when spending entries exceed
            // earnings.
            foreach (KeyValuePair<string, int> transaction in coinTransactions)
            {
                coins += transaction.Value;
            }
            return coins;
        }

        /// <summary>
        /// Preferred method for retrieving the coin balance.
        /// </summary>
        /// <returns>Rolled over coins balance. Is never less than 0.</returns>
        public int GetCoins()
        {
            // Clamps a negative ledger total to 0, e.g. entries +50 and -80 give -30 unadjusted
            // and 0 here.
            return Mathf.Max(0, GetUnadjustedCoins());
        }

        /// <summary>
        /// Dictionary.Add throws if transactionId is already in the ledger, so each id can be used
        /// only once here.
        /// </summary>
        public void AddCoinTransaction(string transactionId, int value)
        {
            int coins = GetUnadjustedCoins();
            // When the ledger is in debt and money comes in, a balancing entry first brings it
            // back to zero, e.g. total -30 and value +20 add +30 then +20, leaving 20 instead of
            // -10.
            if (coins < 0 && value > 0)
            {
                // The key is built from the current UTC tick count, so each pardon gets its own
                // entry.
                string pardon = DateTimeOffset.UtcNow.UtcTicks + "-" + "NEGATIVECOINSPARDON";
                coinTransactions.Add(pardon, -coins);
            }
            coinTransactions.Add(transactionId, value);
        }

        /// <summary>
        /// Unlike AddCoinTransaction, this accumulates into a single entry keyed by the device
        /// identifier, creating it at 0 first, and applies no debt pardon.
        /// </summary>
        public void AddCoin(int value)
        {
            string id = SystemInfo.deviceUniqueIdentifier;
            if (!coinTransactions.ContainsKey(id))
            {
                coinTransactions.Add(id, 0);
            }
            coinTransactions[id] += value;
        }

        public int GetUnadjustedSmurfBerries()
        {
            int berries = 0;
            foreach (KeyValuePair<string, int> transaction in smurfBerryTransactions)
            {
                berries += transaction.Value;
            }
            return berries;
        }

        /// <summary>
        /// Accumulates into the entry keyed by the device identifier.
        /// </summary>
        public void AddSmurfBerry(int value)
        {
            string id = SystemInfo.deviceUniqueIdentifier;
            AddSmurfBerry(id, value);
        }

        /// <summary>
        /// Creates the entry at 0 if missing and then adds, so repeated ids sum rather than throw.
        /// </summary>
        public void AddSmurfBerry(string transactionId, int value)
        {
            if (!smurfBerryTransactions.ContainsKey(transactionId))
            {
                smurfBerryTransactions.Add(transactionId, 0);
            }
            smurfBerryTransactions[transactionId] += value;
        }

        public int GetSmurfBerries()
        {
            // Clamped at zero the same way as GetCoins.
            return Mathf.Max(0, GetUnadjustedSmurfBerries());
        }

        public void AddEncounteredQuest(string questId)
        {
            // Recreated when null, so this can be called on a profile whose list is missing.
            if (encounteredQuests == null)
            {
                encounteredQuests = new List<QuestCountPair>();
            }

            foreach (var quest in encounteredQuests)
            {
                if (quest.id == questId)
                {
                    // An id already in the list has its count raised by one; the first encounter
                    // adds an entry with count 1.
                    ++quest.count;
                    return;
                }
            }

            var item = new QuestCountPair();
            item.id = questId;
            item.count = 1;
            encounteredQuests.Add(item);
        }

        private int ConvertCoinsToBerries(int coinValue)
        {
            // Up to 10000 coins convert one-for-one.
            if (coinValue <= 10000)
            {
                return coinValue;
            }
            else if (coinValue <= 100000)
            {
                // Example: 50000 coins give 10000 + 25000 = 35000 berries.
                return 10000 + Mathf.CeilToInt(coinValue * 0.5f);
            }
            else if (coinValue <= 400000)
            {
                // Example: 200000 coins give 60000 + 20000 = 80000 berries.
                return 60000 + Mathf.CeilToInt(coinValue * 0.1f);
            }
            else
            {
                // Above 400000 coins the berries stay at what 400000 coins give.
                return 100000;
            }
        }

        public void ConvertCoinsToSmurfberries()
        {
            // Runs once per profile; the flag is set even when there were no coin entries, so an
            // empty ledger is never converted later.
            if (!smurfberryCoinConverted)
            {
                if (coinTransactions != null && coinTransactions.Count > 0)
                {
                    // Uses the clamped balance, so a ledger in debt converts as 0 coins.
                    int coins = GetCoins();
                    int berries = ConvertCoinsToBerries(coins);
                    // Checked before the ledgers are cleared, because the clear removes the keys
                    // that identify a new user.
                    bool isNewUser = coinTransactions.ContainsKey(SmurfsPlayerData.NewCoinsGuid) ||
                        coinTransactions.ContainsKey(SmurfsPlayerData.OldNewCoinsGuid);

                    coinTransactions.Clear();
                    // Any berries held before the conversion are discarded; the berry ledger
                    // afterwards holds only the converted amount.
                    smurfBerryTransactions.Clear();

                    // New users get the starting-coin amount re-recorded under NewCoinsGuid and
                    // only the remainder under the device key; the ledger was just cleared, so
                    // this Add cannot hit a duplicate key.
                    if (isNewUser)
                    {
                        int constNewUserCoins = GameConstants.GetInt("NEW_USER_COINS");
                        coins -= constNewUserCoins;
                        AddCoinTransaction(SmurfsPlayerData.NewCoinsGuid, constNewUserCoins);
                    }

                    // The coin total is kept: the starting-coin entry plus this device-key entry
                    // add back up to the clamped balance computed above.
                    AddCoin(coins);
                    AddSmurfBerry(ConvertedCoinsGuid, berries);

                    // Reports the resulting berry balance to analytics, which here is the
                    // converted amount alone.
                    Sony.Analytics.Smurfberries_Event(
                        BerryEffector.ONETIMECHANGE,
                        GetSmurfBerries(),
                        string.Empty
                    );
                }

                smurfberryCoinConverted = true;
            }
        }

        /// <summary>
        /// Alternative to the conversion: wipes both ledgers without giving anything back and sets
        /// the same flag, so ConvertCoinsToSmurfberries will no longer act.
        /// </summary>
        public void ClearCurrencyTransactions()
        {
            if (!smurfberryCoinConverted)
            {
                coinTransactions.Clear();
                smurfBerryTransactions.Clear();
                smurfberryCoinConverted = true;
            }
        }

        public bool AddLevelScore(int levelId, int score)
        {
            // Recreated when null, so a profile missing the dictionary still records scores.
            if (levelScores == null)
            {
                levelScores = new Dictionary<int, LevelScore>();
            }
            //check to see if this is our highest score
            if (levelScores.ContainsKey(levelId))
            {
                // Only a strictly higher score replaces the stored one; an equal or lower score
                // leaves it and returns false.
                if (levelScores[levelId].score < score)
                {
                    levelScores[levelId].score = score;
                    return true;
                }
            }
            else
            {
                var newScore = new LevelScore();
                newScore.score = score;
                levelScores.Add(levelId, newScore);
                // A level's first score is always stored and counts as a new best.
                return true;
            }
            return false;
        }
    }
     

    /// <summary>
    /// One in-app purchase record as kept in iapPurchaseHistory.
    /// </summary>
    public class IapPurchaseInfo
    {
        public DateTime date;
        public string sku;
        public float price;
        public int rewardAmount;
        public IapPurchaseInfo(DateTime date, string sku, float price, int rewardAmount)
        {
            this.date = date;
            this.sku = sku;
            this.price = price;
            this.rewardAmount = rewardAmount;
        }
    }

    /// <summary>
    /// A quest id with its progress and whether it has been seen, as listed in
    /// currentQuestStatusList.
    /// </summary>
    public class QuestStatus
    {
        public string id;
        public int progress;
        public bool seen;
    }
    //For QUEST 0.2. DO NOT CHANGE
    public class QuestCountPair
    {
        public string id;
        public int count;
    }

    /// <summary>
    /// Best score stored per level id in levelScores; AddLevelScore changes score on the stored
    /// instance.
    /// </summary>
    public class LevelScore
    {
        public int score;
    }
}
