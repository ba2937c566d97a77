/*
 * Keeps two currency balances in the save service's player data and holds no state of its own
 * beyond two static change events. Each add or remove method writes to the player data and reads
 * the new balance back. It then raises the matching event with the signed change and the balance,
 * and reports an analytics event unless the effector is IGNORE. Removing coins also checks whether
 * the balance has fallen below 1000 or to the configured low-coin threshold, and adds the amount
 * to the soft-currency spending stats.
 */
using UnityEngine;
using System;

namespace QuameVio.Smurfs
{
    public class SmurfInventory : MonoBehaviour
    {
        public static event Action<int, int, bool, Vector3> CoinCountChanged;
        public static event Action<int, int, bool, Vector3> SmurfBerryCountChanged;

        /// <summary>
        /// Every member reads through this property, so a missing instance is logged and null is
        /// still returned.
        /// </summary>
        private static SmurfsSaveService saveService
        {
            get
            {
                if (SmurfsSaveService.Instance == null) LogIt.Error("SmurfInventory", "null SmurfsSaveService.Instance");
                return SmurfsSaveService.Instance;
            }
        }

        public static int coinCount
        {
            get { return saveService.playerData.GetCoins() ; }
        }

        public static int smurfBerryCount
        {
            get { return saveService.playerData.GetSmurfBerries(); }
        }

        // int return is for convenience when also displaying updated balance
        public static int AddCoins(int amountToAdd, CoinEffector effector, string transactionId = null, bool showFloater = false, Vector3 worldPos = new Vector3())
        {
            // A zero or negative amount is only logged; the write, event and analytics still run
            // with it.
            if (amountToAdd <= 0) LogIt.Error("SmurfInventory", "AddCoins with effector " + effector + " is being used to remove coins.");
            // A non-null id sends the amount to the player data's transaction method instead of
            // the plain add.
            if (transactionId != null)
            {
                saveService.playerData.AddCoinTransaction(transactionId, amountToAdd);
            }
            else
            {
                saveService.playerData.AddCoin(amountToAdd);
            }
            int balance = saveService.playerData.GetCoins();

            // The arguments are the signed change, the new balance, whether to show a floater and
            // the world position.
            if (CoinCountChanged != null) CoinCountChanged.Invoke(amountToAdd, balance, showFloater, worldPos);

            if (effector != CoinEffector.IGNORE)
            {
                Sony.Analytics.Coins_Event(effector, amountToAdd, string.Empty);
            }

            return balance;
        }

        public static int RemoveCoins(int amountToRemove, CoinEffector effector, string details = null)
        {
            int threshold = GameConstants.GetInt("LOW_COIN_THRESHOLD");
            // The balance before the write is kept so both crossing checks below can compare
            // before and after.
            int prevValue = saveService.playerData.GetCoins();
            saveService.playerData.AddCoin(-amountToRemove);
            int balance = saveService.playerData.GetCoins();

            if (CoinCountChanged != null) CoinCountChanged.Invoke(-amountToRemove, balance, false, Vector3.zero);

            if (effector != CoinEffector.IGNORE)
            {
                Sony.Analytics.Coins_Event(effector, -amountToRemove, details);
            }
            
            // special analytic
            if (prevValue >= 1000 && balance < 1000)
            {
                // This runs only when a removal takes the balance from 1000 or more to below 1000.
                // For example, removing 300 from 1200 gives 900 and fires; removing 100 from 900
                // does not. The new balance and the effector's name are sent.
                Sony.Analytics.Coins_Event(CoinEffector.BELOW_1000, balance, effector.ToString());
            }

            // low coin iam
            if (saveService.playerData.GetCoins() <= threshold && prevValue > threshold)
            {
                // With a threshold of 50, removing 20 from 60 gives 40 and sends the request. A
                // later removal from 40 does not, because the previous value is no longer above
                // 50.
                Sony.IAM.Request("iam.lowCoinsReached", null, null, null);
            }

            // The full requested amount is added here, whatever the balance was.
            UserLevelStats.currencySpentSoft += amountToRemove;

            return balance;
        }

        public static int AddBerries(int amountToAdd, BerryEffector effector, string transactionId = null, bool showFloaters = false)
        {
            // Unlike AddCoins, zero passes without a log; a negative amount is logged but still
            // applied.
            if (amountToAdd < 0) Debug.LogErrorFormat("AddBerries with effector {0} is being used to remove Smurfberries.", effector.ToString());
            if (transactionId != null)
            {
                saveService.playerData.AddSmurfBerry(transactionId, amountToAdd);
            }
            else
            {
                saveService.playerData.AddSmurfBerry(amountToAdd);
            }
            int balance = saveService.playerData.GetSmurfBerries();
            // Berry changes always carry Vector3.zero as the position.
            if (SmurfBerryCountChanged != null) SmurfBerryCountChanged.Invoke(amountToAdd, balance, showFloaters, Vector3.zero);

            if (effector != BerryEffector.IGNORE)
            {
                Sony.Analytics.Smurfberries_Event(effector, amountToAdd, string.Empty);
            }

            return balance;
        }

        public static int RemoveBerries(int amountToRemove, BerryEffector effector, string details = null)
        {
            // Berry removal has no threshold checks or spending stats, only the write, the event
            // and the analytics.
            saveService.playerData.AddSmurfBerry(-amountToRemove);
            int balance = saveService.playerData.GetSmurfBerries();

            if (SmurfBerryCountChanged != null) SmurfBerryCountChanged.Invoke(-amountToRemove, balance, false, Vector3.zero);

            if (effector != BerryEffector.IGNORE)
            {
                Sony.Analytics.Smurfberries_Event(effector, -amountToRemove, details);
            }

            return balance;
        }
    }

}
