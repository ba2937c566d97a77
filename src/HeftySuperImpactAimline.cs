/*
 * Previews a shot by marking the landing cell and every grid position that GetInRange(2) returns
 * around it. Each of those is drawn as empty or filled, depending on what the board reports at
 * that cell. The landing cell is skipped inside the loop because it already has the landing
 * marker.
 */
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public class HeftySuperImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    private IBubble[] m_preAllocatedBubbles;

    public HeftySuperImpactAimline() {
        m_preAllocatedBubbles = new IBubble[5];
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                Vector2[] aimLinePoints,
                                                Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        CreateBubbleOverlayObject(m_landingOnBoardArtwork, impactBoardLocation, bubbleLauncher.board);

        // Any positions here that fall outside the grid are discarded by the validity check in
        // CheckAndCreateBubbleOverlay.
        VectorHex[] range = impactBoardLocation.GetInRange(2);
        for (int i = 0; i < range.Length; i++) {
            // Be able to have the hitting Hefty super sitting on a cell so we skip that position
            if (range[i] == impactBoardLocation) {
                continue;
            }
            CheckAndCreateBubbleOverlay(range[i], bubbleLauncher.board);
        }
    }

    private void CheckAndCreateBubbleOverlay(VectorHex checkPosition, IBoard board) {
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
