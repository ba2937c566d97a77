using System.Runtime.InteropServices;
using System;
using System.Globalization;
using UnityEngine;

public class LocaleGetter : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Returns the Native iOS Language "en", "fr", "zh"
    /// </summary>
    /// <returns>String iOS native language code</returns>
    [DllImport("__Internal")]
    private static extern string _swrveiOSLanguage();

        public static String GetLocale()
        {
            string locale = getNativeLanguage();

            if (string.IsNullOrEmpty(locale))
            {
                CultureInfo ci = CultureInfo.CurrentUICulture;
                string lang = ci.TwoLetterISOLanguageName.ToLower();

                if (lang != "iv") // Known bug in Unity
                {
                    locale = lang;
                }
            }

            locale = locale ?? "en"; //default to en
            return locale;
        }

        private static String getNativeLanguage()
        {
            string locale = null;
            try
            {
                #if UNITY_ANDROID && !UNITY_EDITOR
                using (AndroidJavaClass LocaleClass = new AndroidJavaClass("java.util.Locale"))
                {
                    AndroidJavaObject localeObject = LocaleClass.CallStatic<AndroidJavaObject>("getDefault");
                    locale = localeObject.Call<string>("getLanguage");
                    string country = localeObject.Call<string>("getCountry");
                    if (!string.IsNullOrEmpty(country))
                    {
                        locale += "-" + country;
                    }
                    string variant = localeObject.Call<string>("getVariant");
                    if (!string.IsNullOrEmpty(variant))
                    {
                        locale += "-" + variant;
                    }
                }
                #elif UNITY_IOS && !UNITY_EDITOR
                locale = _swrveiOSLanguage();
				#endif
            }
            catch (Exception ex)
            {
                SwrveLog.LogWarning("Couldn't get the device language, make sure you are running on an Android device: " + ex.ToString());
            }

            return locale;
        }
    }
