/*
 * Previews a shot by marking the landing cell and then a fan of cells above it. The fan has four
 * rows of four positions: on each row the left pair steps up-left and the right pair steps
 * up-right, so the fan widens as it climbs. Each position on the grid gets an empty or filled
 * marker, depending on whether the board reports anything there.
 */
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public class BrainySuperImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    /// <summary>
    /// This buffer is reused by GetCellsNonAlloc so that each cell check avoids an allocation.
    /// </summary>
    private IBubble[] m_preAllocatedBubbles;
    private VectorHex[] m_neighborIndices;

    public BrainySuperImpactAimline() {
        m_preAllocatedBubbles = new IBubble[5];

        m_neighborIndices = new[] {
            new VectorHex(),
            new VectorHex(),
            new VectorHex(),
            new VectorHex(),
            new VectorHex(),
            new VectorHex()
        };
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                Vector2[] aimLinePoints,
                                                Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        CreateBubbleOverlayObject(m_landingOnBoardArtwork, impactBoardLocation, bubbleLauncher.board);

        // Holds the current row's four positions; each later row is made by offsetting the
        // previous row in place.
        VectorHex[] checkedPositions = new VectorHex[4];

        for (int i = 1; i <= 4; i++) {
            if (i == 1) {
                // The first row is two cells out to the upper left (UpLeft plus Left), the
                // upper-left neighbour, the upper-right neighbour, and two cells out to the upper
                // right.
                checkedPositions[0] = impactBoardLocation + VectorHex.UpLeft + VectorHex.Left;
                checkedPositions[1] = impactBoardLocation + VectorHex.UpLeft;
                checkedPositions[2] = impactBoardLocation + VectorHex.UpRight;
                checkedPositions[3] = impactBoardLocation + VectorHex.UpRight + VectorHex.Right;
            } else if (i > 1 && i <= 4 ) {
                // Rows two to four move both left cells up-left and both right cells up-right, so
                // 16 positions are checked in total.
                checkedPositions[0] += VectorHex.UpLeft;
                checkedPositions[1] += VectorHex.UpLeft;
                checkedPositions[2] += VectorHex.UpRight;
                checkedPositions[3] += VectorHex.UpRight;
            } else {
                LogIt.Error(this, "Unexpected rowNumber " + i);
            }

            for (int j = 0; j < checkedPositions.Length; j++) {
                CheckAndCreateBubbleOverlay(checkedPositions[j], bubbleLauncher.board);
            }
        }
    }

    private void CheckAndCreateBubbleOverlay(VectorHex checkPosition, IBoard board) {
        // Positions off the grid are skipped, so near an edge fewer than 16 markers appear.
        if (!board.IsValidGridPosition(checkPosition)) {
            return;
        }

        int bubbleNeighborCount = board.GetCellsNonAlloc(ref m_preAllocatedBubbles, checkPosition);
        // A count of zero or less selects the empty artwork; any positive count selects the filled
        // one.
        CreateBubbleOverlayObject(bubbleNeighborCount <= 0 ? m_impactEmptyArtwork : m_impactFilledArtwork, checkPosition, board);
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
