/*
 * Turns each game event into a name and a dictionary of parameters and writes it as one log line
 * through Custom_Event, which every other event method here calls. The line reads the name, a
 * colon, then key=value pairs joined by commas, and a null value prints as nothing after the
 * equals sign. GetRewardDataForIAP builds what a purchase grants from the game's coin amount and
 * bundle data. ABTest_Event reads twenty cohort constants.
 */
using System.Collections.Generic;
using System.Linq;
using QuameVio.Purchasing;
using QuameVio.Smurfs;
using UnityEngine.Purchasing;

namespace Sony
{
    /// <summary>
    /// The game's analytics events. Each event is a name with its parameters and goes to the log.
    /// </summary>
    public static class Analytics
    {
        public static void Custom_Event(string eventName, Dictionary<string, object> eventData)
        {
            // An empty dictionary, as Basic_Event passes, leaves the line as just the name
            // followed by a colon and a space.
            SonyLog.Log("Analytics", eventName + ": " + string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value)));
        }

        public static void Coins_Event(CoinEffector effector, int amount, string details)
        {
            Custom_Event("coins", new Dictionary<string, object> { { "effector", effector }, { "amount", amount }, { "details", details } });
        }

        public static void Smurfberries_Event(BerryEffector effector, int amount, string details)
        {
            Custom_Event("smurfberries", new Dictionary<string, object> { { "effector", effector }, { "amount", amount }, { "details", details } });
        }

        public static void Store_Event(StoreEffectorEnum effector, string sku, int coins, string requestor = null)
        {
            // When requestor is left at null, it is logged with an empty value.
            Custom_Event("store", new Dictionary<string, object> { { "effector", effector }, { "sku", sku }, { "coins", coins }, { "requestor", requestor } });
        }

        public static void VirtualPurchase_Event(string item, int coinCost, int quantity)
        {
            Custom_Event("virtualPurchase", new Dictionary<string, object> { { "item", item }, { "coinCost", coinCost }, { "quantity", quantity } });
        }

        public static void PinnedQuest_Event(PinnedQuestEffector effector, PinnedQuestData quest, int progress)
        {
            // quest must not be null, since both its Id and PinnedQuestAmount are read.
            Custom_Event("pinnedQuest", new Dictionary<string, object> { { "effector", effector }, { "quest", quest.Id }, { "progress", progress }, { "amount", quest.PinnedQuestAmount } });
        }

        public static void Basic_Event(string eventName)
        {
            Custom_Event(eventName, new Dictionary<string, object>());
        }

        public static void IAP_STEP(string attemptId, string sku, IapStep step)
        {
            Custom_Event("iapStep", new Dictionary<string, object> { { "attemptId", attemptId }, { "sku", sku }, { "step", step } });
        }

        public static void IAP_FAILED(string attemptId, string sku, IapStep step, IapError error)
        {
            Custom_Event("iapFailed", new Dictionary<string, object> { { "attemptId", attemptId }, { "sku", sku }, { "step", step }, { "error", error } });
        }

        public static void Iap_Event(Product p)
        {
            Custom_Event("iap", new Dictionary<string, object> { { "sku", p.definition.id }, { "transactionId", p.transactionID }, { "price", p.metadata.localizedPrice } });
        }

        /// <summary>What a purchase grants: its pack's coins as CoinsSingle, then its bundle's boosters.</summary>
        public static RewardData GetRewardDataForIAP(string sku)
        {
            var rewards = new RewardData();
            // The coin entry is added before the bundle lookup, so every sku gives at least this
            // one booster entry.
            rewards.boosters.Add(new BoosterReward { booster = BoosterType.CoinsSingle, quantity = GameConstants.GetCoinQuantityForIap(sku) });
            IapBundleData? bundle = IAPBundleManager.GetIapBundleData(sku);
            // A sku with no bundle data gives null here, and the reward is then coins only.
            if (bundle != null)
            {
                rewards.boosters.AddRange(bundle.Value.BundleReward.boosters);
            }
            return rewards;
        }

        /// <summary>Reports the A/B cohorts the player is in.</summary>
        public static void ABTest_Event()
        {
            var cohorts = new Dictionary<string, object>();
            // Keys run from AB_COHORT_1 to AB_COHORT_20, and each value is the game constant of
            // the same name.
            for (int i = 1; i <= 20; i++)
            {
                cohorts.Add("AB_COHORT_" + i, GameConstants.GetString("AB_COHORT_" + i));
            }
            Custom_Event("abTest", cohorts);
        }
    }
}
