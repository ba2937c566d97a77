using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The grid of cells that bubbles sit in; a cell can hold bubbles on several layers.
    /// </summary>
    public interface IBoard
    {
        /// <summary>The transform that the board's bubbles and their lingering effects sit under.</summary>
        Transform bubbleContainer { get; }

        /// <summary>The colours of the bubbles on the board, as one mask.</summary>
        BubbleColorMask levelBubbleColors { get; }

        Vector3 GetWorldPosition(VectorHex position);

        bool IsValidGridPosition(VectorHex position);

        /// <summary>Puts the bubbles of every layer of the cell into cells, growing it when
        /// needed, and returns how many there are.</summary>
        int GetCellsNonAlloc(ref IBubble[] cells, VectorHex position);

        /// <summary>Puts every bubble on the board, all layers, into cells, growing it when
        /// needed, and returns how many there are.</summary>
        int GetAllCellsNonAlloc(ref IBubble[] cells);

        IBubble GetCell(VectorHex position, int layer = 0);
    }
}
