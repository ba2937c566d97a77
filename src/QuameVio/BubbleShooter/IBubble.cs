using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A bubble on the board: its object and its cell, how far around it still counts as on
    /// screen, and its pop with the event raised when the pop has finished.
    /// </summary>
    public interface IBubble
    {
        GameObject gameObject { get; }

        VectorHex Position { get; }

        int OnScreenRadius { get; }

        /// <summary>The level data's code for the kind of bubble.</summary>
        int bubbleType { get; }

        event Action<IBubble> PopEndEvent;

        void Pop();
    }
}
