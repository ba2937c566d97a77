using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The grid of cells that bubbles sit in; a cell can hold bubbles on several layers.
    /// </summary>
    public interface IBoard
    {
        Vector3 GetWorldPosition(VectorHex position);

        bool IsValidGridPosition(VectorHex position);

        /// <summary>Puts the bubbles of every layer of the cell into cells, growing it when
        /// needed, and returns how many there are.</summary>
        int GetCellsNonAlloc(ref IBubble[] cells, VectorHex position);

        IBubble GetCell(VectorHex position, int layer = 0);
    }
}
