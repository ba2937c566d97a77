using System;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The boosters' facts: each one's coin price (a remote setting) and the level to beat before
    /// it unlocks.
    /// </summary>
    public class BoosterDatabase : ScriptableObject
    {
        [Serializable]
        public class BoosterInfo
        {
            public BoosterType type;
            public int requiredLevelToComplete;
        }

        public BoosterInfo[] boosters = new BoosterInfo[0];

        public int GetCoinCost(BoosterType boosterType)
        {
            return GameConstants.GetInt("BOOSTERPRICE_" + boosterType.ToString().ToUpperInvariant());
        }

        /// <summary>-1 for a booster not listed.</summary>
        public int GetRequiredLevelToComplete(BoosterType boosterType)
        {
            BoosterInfo info = Array.Find(boosters, b => b.type == boosterType);
            return info == null ? -1 : info.requiredLevelToComplete;
        }
    }

    /// <summary>Icons by name; a booster's icon is named after the booster.</summary>
    public class IconDatabase : ScriptableObject
    {
        public Sprite[] icons = new Sprite[0];
        /// <summary>The crown for each streak length, from one.</summary>
        public Sprite[] streakIcons = new Sprite[0];

        public Sprite GetIcon(string iconName)
        {
            return Array.Find(icons, icon => icon.name == iconName);
        }

        public Sprite GetIcon(BoosterType boosterType)
        {
            return GetIcon(boosterType.ToString());
        }

        public Sprite GetIconForStreak(int streakLevel)
        {
            return streakIcons.Length == 0 ? null : streakIcons[Mathf.Clamp(streakLevel - 1, 0, streakIcons.Length - 1)];
        }
    }
}
