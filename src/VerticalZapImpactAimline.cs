/*
 * Previews a zap along a column by marking cells in the nine rows before the landing row. Rows at
 * an odd distance get two cells and rows at an even distance get one, then the landing marker goes
 * on the landing cell.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

public class VerticalZapImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    private IBubble[] m_preAllocatedBubbles;

    public VerticalZapImpactAimline() {
        m_preAllocatedBubbles = new IBubble[5];
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                UnityEngine.Vector2[] aimLinePoints,
                                                UnityEngine.Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        // An odd landing row puts the extra cell at column + 1; an even row puts it at column - 1.
        int evenOddRow = impactBoardLocation.row % 2 != 1 ? -1 : 1;

        // Example: landing at column 3, row 12 (even, so the offset is -1) checks row 11 at
        // columns 2 and 3, row 10 at column 3, row 9 at columns 2 and 3, and so on down to row 3.
        // That is 5 × 2 + 4 = 14 positions.
        for (int i = 1; i <= 9; i++) {
            int checkRow = impactBoardLocation.row - i;

            if (i % 2 == 1) {
                CheckAndCreateBubbleOverlay(impactBoardLocation.col + evenOddRow, checkRow, bubbleLauncher.board);
                CheckAndCreateBubbleOverlay(impactBoardLocation.col, checkRow, bubbleLauncher.board);
            } else {
                CheckAndCreateBubbleOverlay(impactBoardLocation.col, checkRow, bubbleLauncher.board);
            }
        }

        CreateBubbleOverlayObject(m_landingOnBoardArtwork, impactBoardLocation, bubbleLauncher.board);
    }

    private void CheckAndCreateBubbleOverlay(int column, int row, IBoard board) {
        VectorHex checkPosition = VectorHex.FromColumnRowCoordinates(column, row);
        
        // Positions the board rejects, for example rows past the edge, are dropped before any
        // marker is made.
        if (!board.IsValidGridPosition(checkPosition)) {
            return;
        }

        int bubbleNeighborCount = board.GetCellsNonAlloc(ref m_preAllocatedBubbles, checkPosition);
        CreateBubbleOverlayObject(bubbleNeighborCount <= 0 ? m_impactEmptyArtwork : m_impactFilledArtwork, checkPosition, board);
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
