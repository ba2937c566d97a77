using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A bubble on the board: its object and its cell.
    /// </summary>
    public interface IBubble
    {
        GameObject gameObject { get; }

        VectorHex Position { get; }
    }
}
