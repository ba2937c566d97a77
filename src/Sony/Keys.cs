/*
 * Static settings for messaging, analytics and purchase verification, read by name elsewhere.
 */
using UnityEngine;

namespace Sony
{
    public class Keys
    {
        public static string SWRVE_GCM_SENDER_ID = "YOUR_GCM_SENDER_ID";
        /// <summary>
        /// Set during static initialization, so the title is whatever localization returns when
        /// Keys is first used.
        /// </summary>
        public static string SWRVE_GCM_PUSH_TITLE = QuameVio.Frameworks.Localization.Localization.GetText("Smurfs");
        public static string SWRVE_ANDROID_NOTIF_CHANNEL = "Smurfs";
        public static string DDNA_COLLECT_URL = "https://collect.analytics.example/collect/api";
        public static string DDNA_ENGAGE_URL = "https://engage.analytics.example";
        public static string LAMBDA_INVOC_URL = "https://iap-api.example";
        public static int SWRVE_APP_ID = 0;

        public static string SWRVE_API_KEY = "YOUR_SWRVE_API_KEY";
        public static string DDNA_ENV_KEY = "YOUR_DDNA_ENV_KEY";
        /// <summary>
        /// IapVerification.GenerateSignature hashes this between the receipt and the time, so
        /// signatures match only if the server uses the same value.
        /// </summary>
        public static string LAMBDA_SEC_SIG = "YOUR_LAMBDA_SIGNATURE_SECRET";
    }
}
