/*
 * Tracks in-app message display: OnShow marks the message as displayed, enables the blocker and
 * logs a store-open event for each button whose action names a purchase, and OnDismiss disables
 * the blocker and dismisses the message.
 */
using System;
using System.Collections;
using SwrveUnity.Messaging;
using QuameVio.Smurfs;
using UnityEngine;

namespace Sony
{
    public class SwrveMessageListener : ISwrveMessageListener
    {


        #region ISwrveMessageListener implementation

        public void OnShow(SwrveMessageFormat format)
        {
            // A second OnShow while a message is displayed does nothing.
            if (IAM.InAppMessageStatus == IAMState.DISPLAYED)
            {
                return;
            }

            IAM.InAppMessageStatus = IAMState.DISPLAYED;
            IAMBlocker.Enable();

            for (int i = 0; i < format.Buttons.Count; i++)
            {
                string action = format.Buttons[i].Action;
                // JSON form, e.g. iap-{"sku":"pack1","coins":500} logs pack1 with 500 coins; coins
                // defaults to 0 when absent.
                if (action.Contains("iap-{")) // JSON format
                {
                    action = action.Replace("iap-", string.Empty);

                    Hashtable rewardsHash = MiniJSON.jsonDecode(action) as Hashtable;

                    if (rewardsHash == null)
                    {
                        SonyLog.Error(this, "Unable to decode rewards JSON.");
                        // Returning here skips the remaining buttons, though status and blocker
                        // are already set.
                        return;
                    }

                    if (!rewardsHash.ContainsKey("sku"))
                    {
                        SonyLog.Error(this, "Sku not supplied. Aborting sale deeplink.");
                        return;
                    }

                    string sku = rewardsHash["sku"].ToString();

                    int coins = !rewardsHash.ContainsKey("coins") ? 0 : Convert.ToInt32(rewardsHash["coins"]);

                    Analytics.Store_Event(StoreEffectorEnum.OPEN, sku, coins, IAM.lastRequestor ?? "Deeplink");
                }
                else if (action.Contains("iap"))
                {
                    action = action.Replace("iap-", string.Empty);

                    // Dash form, e.g. "iap-pack1-500" splits into "pack1" and "500"; int.Parse
                    // throws if the second part is not numeric.
                    string[] iapKeys = action.Split(new[] { '-' });

                    Analytics.Store_Event(StoreEffectorEnum.OPEN, iapKeys[0], int.Parse(iapKeys[1]), IAM.lastRequestor ?? "Deeplink");
                }
            }
        }

        public void OnShowing(SwrveMessageFormat format)
        {
        }

        public void OnDismiss(SwrveMessageFormat format)
        {
            IAMBlocker.Disable();
            IAM.Dismiss();
        }

        #endregion

    }
}
