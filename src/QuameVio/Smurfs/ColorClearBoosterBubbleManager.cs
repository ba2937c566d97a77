using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The colour-clear booster: every bubble on the board of the hit bubble's colour pops.
    /// </summary>
    public class ColorClearBoosterBubbleManager : MonoBehaviour, IBubbleManager
    {
        public class BubbleToPop
        {
            public IBubble bubble;
        }

        public readonly List<BubbleToPop> bubblesToPop = new List<BubbleToPop>();

        /// <summary>Fills bubblesToPop, row by row, with the board's bubbles that share a colour with centerBubble.</summary>
        public void CalculateBubblesToPop(IBubble centerBubble, IBoard board)
        {
            bubblesToPop.Clear();
            var center = centerBubble as BaseBubble;
            if (center == null || center.bubbleColorMask == BubbleColorMask.colorless)
                return;
            for (int row = 0; board.IsValidGridPosition(VectorHex.FromColumnRowCoordinates(0, row)); row++)
                for (int col = 0; board.IsValidGridPosition(VectorHex.FromColumnRowCoordinates(col, row)); col++)
                {
                    var bubble = board.GetCell(VectorHex.FromColumnRowCoordinates(col, row)) as BaseBubble;
                    if (bubble != null && (bubble.bubbleColorMask & center.bubbleColorMask) != 0)
                        bubblesToPop.Add(new BubbleToPop { bubble = bubble });
                }
        }
    }
}
