/*
 * Previews a shot by marking the landing cell and its six neighbouring cells. Each neighbour is
 * drawn as empty or filled, depending on whether the board reports anything there. Neighbours off
 * the grid are skipped, so a landing at the edge shows fewer markers.
 */
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public class RainbowImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    private IBubble[] m_preAllocatedBubbles;
    /// <summary>
    /// Has six slots, one per hex neighbour, and is reused on every draw instead of allocating a
    /// new array.
    /// </summary>
    private VectorHex[] m_neighborIndices;

    public RainbowImpactAimline() {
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

        // Fills the reused array with the landing cell's neighbours; the loop then reads all six
        // entries.
        VectorHex.GetNeighborsNonAlloc(impactBoardLocation, m_neighborIndices);
        for (int i = 0; i < m_neighborIndices.Length; i++) {
            CheckAndCreateBubbleOverlay(m_neighborIndices[i], bubbleLauncher.board);
        }
    }

    private void CheckAndCreateBubbleOverlay(VectorHex checkPosition, IBoard board) {
        if (!board.IsValidGridPosition(checkPosition)) {
            return;
        }

        // A count of zero or less selects the empty artwork; any positive count selects the filled
        // one.
        int bubbleNeighborCount = board.GetCellsNonAlloc(ref m_preAllocatedBubbles, checkPosition);
        CreateBubbleOverlayObject(bubbleNeighborCount <= 0 ? m_impactEmptyArtwork : m_impactFilledArtwork, checkPosition, board);
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
