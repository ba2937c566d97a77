/*
 * Previews a shot by marking a strip of cells in the nine rows before the landing row, with two
 * cells and three cells on alternate rows. The landing marker goes on the landing cell last.
 */
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public class SmurfetteSuperImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    private IBubble[] m_preAllocatedBubbles;

    public SmurfetteSuperImpactAimline() {
        m_preAllocatedBubbles = new IBubble[5];
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                UnityEngine.Vector2[] aimLinePoints,
                                                UnityEngine.Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {

        // An odd landing row gives +1 and an even one gives -1, so the two-cell rows lean right
        // from an odd row and left from an even row.
        int evenOddRow = impactBoardLocation.row % 2 != 1 ? -1 : 1;

        // Example: landing at column 5, row 10 (even, so the offset is -1) checks row 9 at columns
        // 4 and 5, then row 8 at columns 4, 5 and 6, and so on down to row 1. That is 5 × 2 + 4 ×
        // 3 = 22 positions before the grid check.
        for (int i = 1; i <= 9; i++) {
            int checkRow = impactBoardLocation.row - i;

            if (i % 2 == 1) {
                CheckAndCreateBubbleOverlay(impactBoardLocation.col + evenOddRow, checkRow, bubbleLauncher.board);
                CheckAndCreateBubbleOverlay(impactBoardLocation.col, checkRow, bubbleLauncher.board);
            } else {
                CheckAndCreateBubbleOverlay(impactBoardLocation.col - 1, checkRow, bubbleLauncher.board);
                CheckAndCreateBubbleOverlay(impactBoardLocation.col, checkRow, bubbleLauncher.board);
                CheckAndCreateBubbleOverlay(impactBoardLocation.col + 1, checkRow, bubbleLauncher.board);
            }
        }

        CreateBubbleOverlayObject(m_landingOnBoardArtwork, impactBoardLocation, bubbleLauncher.board);
    }

    private void CheckAndCreateBubbleOverlay(int column, int row, IBoard board) {
        VectorHex checkPosition = VectorHex.FromColumnRowCoordinates(column, row);
        
        // Positions the board rejects, such as those beyond its edge, are dropped before any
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
