using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Starts a level; the level configuration is the set of named choices made before it starts
    /// (such as the boosters to begin with), read when it does.
    /// </summary>
    public class BaseGameInitializer
    {
        private static readonly Dictionary<string, object> s_levelConfiguration = new Dictionary<string, object>();

        public static T GetLevelConfiguration<T>(string key, T defaultValue)
        {
            object value;
            return s_levelConfiguration.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void SetLevelConfiguration<T>(string key, T value)
        {
            s_levelConfiguration[key] = value;
        }
    }
}
