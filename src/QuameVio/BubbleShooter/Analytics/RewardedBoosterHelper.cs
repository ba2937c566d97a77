using System.Collections.Generic;
using QuameVio.Smurfs;

namespace QuameVio.BubbleShooter.Analytics
{
    /// <summary>
    /// Boosters granted by a rewarded video for the coming level, whose use the level's stats do
    /// not count as bought.
    /// </summary>
    public static class RewardedBoosterHelper
    {
        public static readonly HashSet<BoosterType> blockedIncrements = new HashSet<BoosterType>();

        public static void SetBlockincrement(BoosterType boosterType)
        {
            blockedIncrements.Add(boosterType);
        }
    }
}
