using System.Collections.Generic;
using System.Linq;
using QuameVio.Smurfs;

namespace Sony
{
    /// <summary>
    /// The game's analytics events. Each event is a name with its parameters and goes to the log.
    /// </summary>
    public static class Analytics
    {
        public static void Custom_Event(string eventName, Dictionary<string, object> eventData)
        {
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
            Custom_Event("store", new Dictionary<string, object> { { "effector", effector }, { "sku", sku }, { "coins", coins }, { "requestor", requestor } });
        }

        public static void VirtualPurchase_Event(string item, int coinCost, int quantity)
        {
            Custom_Event("virtualPurchase", new Dictionary<string, object> { { "item", item }, { "coinCost", coinCost }, { "quantity", quantity } });
        }

        /// <summary>Reports the A/B cohorts the player is in.</summary>
        public static void ABTest_Event()
        {
            var cohorts = new Dictionary<string, object>();
            for (int i = 1; i <= 20; i++)
            {
                cohorts.Add("AB_COHORT_" + i, GameConstants.GetString("AB_COHORT_" + i));
            }
            Custom_Event("abTest", cohorts);
        }
    }
}
