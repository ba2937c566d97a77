using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The bubbles the player has left to shoot, or an unlimited supply, and the maker of the next
    /// bubble. Each change of the count is announced together with whether the count has ever
    /// been at or below lowBubbleCount.
    /// </summary>
    public class BubbleQueue : MonoBehaviour
    {
        public ColoredBubble bubblePrefab;
        public Transform bubbleFireworkSpawnPoint;
        public bool isBubbleInfinite;
        public int lowBubbleCount = 5;

        public event Action<int, bool> BubbleCountChangeEvent;

        /// <summary>The bubble loaded in the launcher, the next one to be shot.</summary>
        public IBubble activeBubble { get; set; }

        private int m_bubbleCount;
        private bool m_hasBeenLow;

        public int bubbleCount
        {
            get { return m_bubbleCount; }
            set
            {
                m_bubbleCount = value;
                m_hasBeenLow |= m_bubbleCount <= lowBubbleCount;
                BubbleCountChangeEvent.Dispatch(m_bubbleCount, m_hasBeenLow);
            }
        }

        public void ClearQueue()
        {
            bubbleCount = 0;
        }

        /// <summary>
        /// Makes a pooled bubble of one colour picked at random from colors; false, with no
        /// bubble, when colors holds none.
        /// </summary>
        public bool GenerateNewBubble(BubbleColorMask colors, out IBubble bubble)
        {
            var choices = new List<BubbleColorMask>();
            foreach (var color in BubbleColorMaskExtensions.GetValues())
                if (color != BubbleColorMask.colorless && (colors & color) == color)
                    choices.Add(color);
            if (choices.Count == 0)
            {
                bubble = null;
                return false;
            }
            var coloredBubble = PoolManager.GetInstance(bubblePrefab.gameObject).GetComponent<ColoredBubble>();
            coloredBubble.bubbleColorMask = choices[UnityEngine.Random.Range(0, choices.Count)];
            bubble = coloredBubble;
            return true;
        }
    }
}
