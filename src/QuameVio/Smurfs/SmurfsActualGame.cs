using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>The game scene: hands boosters won before a level to its booster helper.</summary>
    public class SmurfsActualGame : MonoBehaviour
    {
        public BoosterHelper boosterHelper;

        public void HandleRandomBoosterAwarded(BoosterType boosterType)
        {
            boosterHelper.HandleRandomBoosterAwarded(boosterType);
        }
    }

    /// <summary>The first-time tutorials.</summary>
    public class FtueManager
    {
        private static FtueManager s_instance;

        public static FtueManager Instance
        {
            get { return s_instance ?? (s_instance = new FtueManager()); }
        }

        /// <summary>A booster is introduced on the level right after the one that unlocks it.</summary>
        public bool IsSuperOrBoosterFtueAtLevelNumber(BoosterDatabase boosterDatabase, int levelIndex)
        {
            return boosterDatabase.boosters.Any(b => b.requiredLevelToComplete == levelIndex);
        }
    }

    /// <summary>Facts of the levels beside their data: which ones are mission (rainbow chest) levels.</summary>
    public static class LevelMetaDatabase
    {
        public static readonly HashSet<int> missionLevelIndexes = new HashSet<int>();

        public static bool IsMissionLevel(int levelIndex)
        {
            return missionLevelIndexes.Contains(levelIndex);
        }
    }

    /// <summary>Plays the character to collect in the level info popup.</summary>
    public class CollectNpcAnimController : MonoBehaviour
    {
    }
}
