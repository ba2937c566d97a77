/*
 * Turns a remote setting into a purchase's bonus boosters and credits a reward to the player.
 * GetIapBundleData reads the sku's attribute from the Swrve group named by IAP_BUNDLE_DATA_GROUP
 * and parses it into a RewardData. UpdateInventory sends coins to SmurfInventory and other
 * boosters to the booster inventory, then saves once.
 */
using System;
using System.Collections.Generic;
using SwrveUnity;

namespace QuameVio.Smurfs
{
    public enum RewardSequenceType
    {
        IAP
    }

    public struct BoosterReward
    {
        public BoosterType booster;
        public int quantity;
    }

    /// <summary>What a reward grants: boosters by type, coins as CoinsSingle.</summary>
    public class RewardData
    {
        public List<BoosterReward> boosters = new List<BoosterReward>();
    }

    public struct IapBundleData
    {
        public string Sku;
        public RewardData BundleReward;
    }

    /// <summary>
    /// The extra rewards that come with a purchase. They are remote settings: the resource named by
    /// IAP_BUNDLE_DATA_GROUP holds, under each sku, a list such as "MoreBubbles:2,RainbowBubble:1".
    /// </summary>
    public static class IAPBundleManager
    {
        public static IapBundleData? GetIapBundleData(string sku)
        {
            string group = GameConstants.GetString("IAP_BUNDLE_DATA_GROUP");
            // This is null when Swrve is not running or the sku has no attribute, and the method
            // then returns null rather than an empty bundle.
            string list = SwrveComponent.Instance == null ? null : SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<string>(group, sku, null);
            if (string.IsNullOrEmpty(list))
            {
                return null;
            }

            var reward = new RewardData();
            foreach (string entry in list.Split(','))
            {
                string[] pair = entry.Split(':');
                BoosterType booster;
                int quantity;
                // Entries without exactly two parts, with an unknown booster name (matched
                // case-sensitively) or with a non-integer count are logged and skipped. For
                // example, "MoreBubbles:2,Foo:1" yields one reward of two MoreBubbles. If every
                // entry fails, the bundle still comes back with an empty list.
                if (pair.Length != 2 || !Enum.TryParse(pair[0].Trim(), out booster) || !int.TryParse(pair[1], out quantity))
                {
                    LogIt.Error("IAPBundleManager", "Bad bundle entry " + entry + " for " + sku);
                    continue;
                }
                reward.boosters.Add(new BoosterReward { booster = booster, quantity = quantity });
            }
            return new IapBundleData { Sku = sku, BundleReward = reward };
        }
    }

    /// <summary>Puts a reward into the player's inventory and saves.</summary>
    public static class RewardSystem
    {
        public static void UpdateInventory(RewardData reward, RewardSequenceType sequence)
        {
            var playerData = SmurfsSaveService.Instance.playerData;
            for (int i = 0; i < reward.boosters.Count; i++)
            {
                BoosterReward item = reward.boosters[i];
                if (item.booster == BoosterType.CoinsSingle)
                {
                    SmurfInventory.AddCoins(item.quantity, CoinEffector.BUYCOINS);
                }
                else
                {
                    playerData.boosterInventory.Add(item.booster, item.quantity);
                }
            }
            // A single forced save after all items, which also writes the player to the cloud.
            SmurfsSaveService.Instance.Save(true);
        }
    }
}
