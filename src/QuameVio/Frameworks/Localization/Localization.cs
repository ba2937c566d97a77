using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace QuameVio.Frameworks.Localization
{
    /// <summary>
    /// The game's texts by key, read from the key=value file Localization/en.txt beside the
    /// program. An unknown key gives back the key itself.
    /// </summary>
    public static class Localization
    {
        private static Dictionary<string, string> s_texts;

        public static string GetText(string key)
        {
            if (key == null)
                return null;
            string text;
            return Texts().TryGetValue(key, out text) ? text : key;
        }

        /// <summary>The number with thousands separators, as the texts show amounts.</summary>
        public static string ConvertInt(int value)
        {
            return value.ToString("N0", CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, string> Texts()
        {
            if (s_texts != null)
                return s_texts;
            s_texts = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Localization", "en.txt");
            if (!File.Exists(path))
                return s_texts;
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split <= 0 || line.StartsWith("#"))
                    continue;
                s_texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
            }
            return s_texts;
        }
    }
}
