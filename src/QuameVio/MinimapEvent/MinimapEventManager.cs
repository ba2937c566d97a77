using System;
using System.Linq;
using QuameVio.Smurfs;
using UnityEngine;

namespace QuameVio.MinimapEvent
{
    /// <summary>A minimap event: a short run of levels on its own map, from its start time.</summary>
    [Serializable]
    public class MinimapEventData
    {
        public string id;
        public int numberOfLevels;
        public string eventPreLevelBlurb_id;
        public DateTimeOffset startTime;
    }

    /// <summary>The minimap events, and the player's place in the active one.</summary>
    public class MinimapEventManager : MonoBehaviour
    {
        public static MinimapEventManager Instance;

        [SerializeField] private MinimapEventData[] m_events = new MinimapEventData[0];

        private static SmurfsPlayerData PlayerData
        {
            get { return SmurfsSaveService.Instance.playerData; }
        }

        private void Awake()
        {
            Instance = this;
        }

        public int GetCurrentEventProgress()
        {
            return PlayerData.activeMinimapEventProgress;
        }

        /// <summary>The event the player is in, else the next one to start, else null.</summary>
        public MinimapEventData GetActiveOrUpcomingEvent()
        {
            return m_events.FirstOrDefault(e => e.id == PlayerData.activeMinimapEventId)
                ?? m_events.Where(e => e.startTime > DateTimeOffset.Now).OrderBy(e => e.startTime).FirstOrDefault();
        }
    }
}
