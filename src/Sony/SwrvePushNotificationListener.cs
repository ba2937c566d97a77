/*
 * Both callbacks store the payload's "deeplink" value in Deeplinks.savedDeeplink, whether the
 * notification arrives while running or opens the app; a payload without that key leaves any saved
 * deeplink unchanged.
 */
using System.Collections.Generic;

namespace Sony 
{
    public class SwrvePushNotificationListener : SwrveUnity.ISwrvePushNotificationListener
    {
        public void OnNotificationReceived(Dictionary<string, object> notificationJson)
        {
            SonyLog.Log(this, "Swrve received a notification.");

            object data;
            if(notificationJson.TryGetValue("deeplink", out data))
            {
                // A later notification overwrites any deeplink saved earlier.
                Deeplinks.savedDeeplink = data.ToString();
            }
        }

        public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
        {
            SonyLog.Log(this, "Opened with a Swrve notification.");


            object data;
            if (notificationJson.TryGetValue("deeplink", out data))
            {
                Deeplinks.savedDeeplink = data.ToString();
            }
        }
    }
}
