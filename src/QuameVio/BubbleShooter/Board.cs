/*
 * Each cell is keyed by its VectorHex and holds a list of bubbles indexed by layer, so one cell
 * can stack several bubbles. SetCell is the only method that writes to that store, and it keeps
 * each bubble's board, Position and isOnBoard fields in step with it. GetCell, GetCellsNonAlloc
 * and GetAllCellsNonAlloc only read the store, and levelBubbleColors folds over it.
 * GetWorldPosition turns a cell into a world point, and SetCell uses it to place each bubble.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A hex grid of columns by rows whose top-left cell sits at the board's position; each
    /// row is rowHeight below the one before, and odd rows are shifted half a cell right.
    /// Placing a bubble parents it under the board and raises BubbleAddedEvent; a bubble that
    /// it replaces leaves the board and raises BubbleRemovedEvent.
    /// </summary>
    public class Board : MonoBehaviour, IBoard
    {
        public int columns;
        public int rows;
        public float cellWidth = 1f;
        public float rowHeight = 0.866f;

        /// <summary>
        /// Layers that were never set are null slots, and clearing a bubble leaves a null slot, so
        /// a cell's list never shrinks.
        /// </summary>
        private readonly Dictionary<VectorHex, List<IBubble>> m_cells = new Dictionary<VectorHex, List<IBubble>>();

        public event Action<IBubble> BubbleAddedEvent;
        public event Action<IBubble> BubbleRemovedEvent;

        public Transform bubbleContainer
        {
            get { return transform; }
        }

        public BubbleColorMask levelBubbleColors
        {
            get
            {
                // Starting from colorless (0) and OR-ing each BaseBubble's mask gives the union of
                // colours; red (1) and blue (2) bubbles give 3. Null slots and bubbles of other
                // types add nothing.
                var colors = BubbleColorMask.colorless;
                foreach (var layers in m_cells.Values)
                    foreach (var bubble in layers)
                        if (bubble is BaseBubble)
                            colors |= ((BaseBubble)bubble).bubbleColorMask;
                return colors;
            }
        }

        public void SetCell(VectorHex position, IBubble bubble, int layer = 0)
        {
            List<IBubble> layers;
            if (!m_cells.TryGetValue(position, out layers))
                m_cells[position] = layers = new List<IBubble>();
            // Pads with nulls so the layer index exists; setting layer 2 in a new cell gives
            // [null, null, bubble].
            while (layers.Count <= layer)
                layers.Add(null);
            var replaced = layers[layer];
            layers[layer] = bubble;
            // The old bubble is marked off the board and announced before the new one is placed;
            // setting the bubble already in the slot raises no event.
            if (replaced != null && replaced != bubble)
            {
                if (replaced is BaseBubble)
                    ((BaseBubble)replaced).isOnBoard = false;
                BubbleRemovedEvent.Dispatch(replaced);
            }
            // A null bubble only clears the slot; setting the same bubble again skips parenting
            // and repositioning.
            if (bubble == null || replaced == bubble)
                return;
            bubble.gameObject.transform.SetParent(bubbleContainer);
            bubble.gameObject.transform.position = GetWorldPosition(position);
            var baseBubble = bubble as BaseBubble;
            if (baseBubble != null)
            {
                baseBubble.board = this;
                baseBubble.Position = position;
                baseBubble.isOnBoard = true;
            }
            BubbleAddedEvent.Dispatch(bubble);
        }

        public Vector3 GetWorldPosition(VectorHex position)
        {
            // Odd rows shift half a cell right; with cellWidth 1 and rowHeight 0.866, col 2 row 3
            // lands at x 2.5, y -2.598 from the board's position.
            float x = position.col * cellWidth + ((position.row & 1) == 1 ? cellWidth / 2f : 0f);
            return transform.position + new Vector3(x, -position.row * rowHeight, 0f);
        }

        public bool IsValidGridPosition(VectorHex position)
        {
            // Checks bounds only, not whether the cell is occupied.
            return position.row >= 0 && position.row < rows && position.col >= 0 && position.col < columns;
        }

        public int GetCellsNonAlloc(ref IBubble[] cells, VectorHex position)
        {
            List<IBubble> layers;
            // Writes the cell's non-null bubbles from index 0 and returns how many; entries past
            // that count keep their old values.
            return m_cells.TryGetValue(position, out layers) ? AddBubbles(ref cells, 0, layers) : 0;
        }

        public int GetAllCellsNonAlloc(ref IBubble[] cells)
        {
            if (cells == null)
                cells = new IBubble[0];
            int count = 0;
            // Bubbles come in the dictionary's enumeration order, not in grid order.
            foreach (var layers in m_cells.Values)
                count = AddBubbles(ref cells, count, layers);
            return count;
        }

        private static int AddBubbles(ref IBubble[] cells, int count, List<IBubble> layers)
        {
            foreach (var bubble in layers)
            {
                if (bubble == null)
                    continue;
                // Grows the array one slot at a time and keeps earlier entries; a caller that
                // reuses a large enough array avoids any allocation.
                if (cells == null || count >= cells.Length)
                    Array.Resize(ref cells, count + 1);
                cells[count++] = bubble;
            }
            return count;
        }

        public IBubble GetCell(VectorHex position, int layer = 0)
        {
            List<IBubble> layers;
            // An unknown cell, or a layer past the end of the list, reads as null.
            return m_cells.TryGetValue(position, out layers) && layer < layers.Count ? layers[layer] : null;
        }
    }
}
