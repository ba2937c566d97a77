using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Fires the loaded bubble at the board it is aimed at.
    /// </summary>
    public class BubbleLauncher : MonoBehaviour
    {
        public IBoard board { get; set; }

        public BubbleQueue bubbleQueue;
    }
}
