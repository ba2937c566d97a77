using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The game mode that runs a level; the bubble managers it works with are the components
    /// placed on it or under it.
    /// </summary>
    public class BubbleShooter : MonoBehaviour
    {
        public IEnumerable<IBubbleManager> BubbleManagerCollection
        {
            get { return GetComponentsInChildren<IBubbleManager>(); }
        }
    }
}
