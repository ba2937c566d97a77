/*
 * Decides whether the device's country appears in the age table and whether a stored age makes the
 * player a minor there, keeping the age and the minor flag in PlayerPrefs. CheckIfInEU must run
 * before SetAge, because SetAge reads m_userCountry and IsInEU to pick the age threshold. If
 * SetAge runs first, IsInEU is still false and no minor flag is written. AgeSet and IsMinor read
 * the stored keys, so they persist across sessions, while IsInEU and UserCountry are held only in
 * memory.
 */
using System;
using System.Collections.Generic;

public static class GDPRCompliance   {
    /// <summary>
    /// Maps an uppercase two-letter country code, matching what CheckIfInEU extracts, to the age
    /// below which a player counts as a minor.
    /// </summary>
    private static readonly Dictionary<string, int> m_minorAgeEUCountries = new Dictionary<string, int> {
        { "BE", 16 },
        { "BG", 14 },
        { "HR", 16 },
        { "CY", 14 },
        { "DK", 13 },
        { "DE", 16 },
        { "FI", 15 },
        { "FR", 15 },
        { "GR", 15 },
        { "GB", 13 },
        { "HU", 16 },
        { "IE", 16 },
        { "IT", 14 },
        { "LV", 13 },
        { "LT", 14 },
        { "LU", 16 },
        { "MT", 13 },
        { "NL", 16 },
        { "AT", 14 },
        { "PL", 13 },
        { "PT", 13 },
        { "RO", 16 },
        { "SI", 15 },
        { "SK", 16 },
        { "ES", 13 },
        { "CZ", 15 },
        { "SE", 13 },
        { "EE", 13 },
        { "IS", 13 },
        { "LI", 16 },
        { "NO", 13 },
        { "CH", 13 }
    };

    private static string m_userCountry = string.Empty;
    private const string playerPrefsEUIsMinorKey = "EUIsMinorKey";
    private const string playerPrefsEUAgeKey = "EUAgeGateKey";
    public static bool IsInEU { get; private set; }
    public static bool IsMinor {
        get {
            // When no flag was ever stored, the default of 0 means the player is not a minor.
            return UnityEngine.PlayerPrefs.GetInt(playerPrefsEUIsMinorKey, 0) == 1;
        }
    }

    public static bool AgeSet {
        get {
            return UnityEngine.PlayerPrefs.HasKey(playerPrefsEUAgeKey);
        }
    }

    public static string UserCountry {
        get {
            return m_userCountry;
        }
    }

    public static void CheckIfInEU() {
        string locale = LocaleGetter.GetLocale().ToUpper();
        
        // For "en-gb" the upper-cased "EN-GB" has its separator at 2, so the substring from index
        // 3 with length 2 is "GB". With no dash, IndexOf returns -1 and the whole locale, such as
        // "FR", becomes the country.
        var separator = locale.IndexOf('-');
        var length = locale.Length;
        
        m_userCountry = locale.Substring(separator + 1, length - (separator + 1));
        
        // A locale ending in a dash gives an empty country, and IsInEU is left as it was.
        if (string.IsNullOrEmpty(m_userCountry)) {
            return;
        }

        // This is the only place IsInEU is set; a country outside the table clears it again.
        IsInEU = m_minorAgeEUCountries.ContainsKey(m_userCountry);
    }

    public static void SetAge(int age) {
        if (UnityEngine.PlayerPrefs.HasKey(playerPrefsEUAgeKey)) {
            LogIt.Error("GDPRCompliance", "Why are we setting age twice?");
        }
        
        // The new age is stored even when one already exists, replacing the old one after the
        // error is logged.
        UnityEngine.PlayerPrefs.SetInt(playerPrefsEUAgeKey, age);
        
        // Example: "DE" maps to 16, so an age of 15 sets the flag and 16 does not. The flag is
        // only written as 1, so a later, higher age does not clear it.
        if (IsInEU && !string.IsNullOrEmpty(m_userCountry) && age < m_minorAgeEUCountries[m_userCountry]) {
            UnityEngine.PlayerPrefs.SetInt(playerPrefsEUIsMinorKey, 1);
        }
    }
}
