using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// Owns the super meter that popped and dropped coloured bubbles fill until it is full.
    /// </summary>
    public class SuperManager : MonoBehaviour
    {
        /// <summary>How a bubble left the board.</summary>
        public enum PopOrDrop
        {
            Unknown,
            Pop,
            Drop
        }

        public bool isSuperMeterFull;

        /// <summary>
        /// A coloured bubble that was popped or dropped fills the meter while it is not full.
        /// </summary>
        public bool CanFillSuperMeter(BaseBubble bubble, PopOrDrop action)
        {
            return !isSuperMeterFull && action != PopOrDrop.Unknown && bubble.bubbleColorMask != BubbleColorMask.colorless;
        }
    }
}
