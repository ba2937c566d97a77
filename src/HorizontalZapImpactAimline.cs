/*
 * Previews a zap along the landing cell's row. After the landing marker, CheckBubblesAtSide walks
 * left and then right one cell at a time, marking each grid cell as empty or filled until the next
 * step is off the grid.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

public class HorizontalZapImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    private IBubble[] m_preAllocatedBubbles;

    public HorizontalZapImpactAimline() {
        m_preAllocatedBubbles = new IBubble[5];
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                UnityEngine.Vector2[] aimLinePoints,
                                                UnityEngine.Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        CreateBubbleOverlayObject(m_landingOnBoardArtwork, impactBoardLocation, bubbleLauncher.board);

        CheckBubblesAtSide(impactBoardLocation, VectorHex.Left, bubbleLauncher.board);
        CheckBubblesAtSide(impactBoardLocation, VectorHex.Right, bubbleLauncher.board);
    }

    private void CheckBubblesAtSide(VectorHex startPosition, VectorHex side, IBoard board) {
        // The counter starts at 1 and rises after each visited cell, so each side stops after at
        // most 20 cells: the twentieth cell raises it to 21 and the loop breaks.
        int infLoopCounter = 1;
        // The walk begins one step from the landing cell, so that cell is not marked again.
        VectorHex initial = startPosition + side;
        while (true) {
            if (!board.IsValidGridPosition(initial)) {
                break;
            }

            // Only the column and row are passed on, and the position is rebuilt from them in the
            // callee.
            CheckAndCreateBubbleOverlay(initial.col, initial.row, board);

            initial += side;
            infLoopCounter++;
            if (infLoopCounter > 20) {
                LogIt.Error(this, "Why is this method iterating 20 times ? This should never happen");
                break;
            }
        }
    }

    private void CheckAndCreateBubbleOverlay(int column, int row, IBoard board) {
        // Builds a VectorHex from the column and row, then validates it before querying the board.
        VectorHex checkPosition = VectorHex.FromColumnRowCoordinates(column, row);
        
        if (!board.IsValidGridPosition(checkPosition)) {
            return;
        }

        int bubbleNeighborCount = board.GetCellsNonAlloc(ref m_preAllocatedBubbles, checkPosition);
        CreateBubbleOverlayObject(bubbleNeighborCount <= 0 ? m_impactEmptyArtwork : m_impactFilledArtwork, checkPosition, board);
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
