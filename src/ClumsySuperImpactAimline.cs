/*
 * Previews a shot whose affected bubbles come from BounceSuperBubble.GetListOfAffectedObjects,
 * cast along the final aim segment up to the impact point. The same list is also handed to the
 * active bubble when that bubble is a BounceSuperBubble, so this preview sets what that bubble
 * will pop. Each affected bubble then gets a marker at its board position.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public class ClumsySuperImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;

    private IBubble[] m_preAllocatedBubbles;
    /// <summary>
    /// This buffer holds up to 20 hits, passed to the cast so the query does not allocate.
    /// </summary>
    private RaycastHit2D[] m_results;

    public ClumsySuperImpactAimline() {
        m_preAllocatedBubbles = new IBubble[5];
        m_results = new RaycastHit2D[20];
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                Vector2[] aimLinePoints,
                                                Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        CreateBubbleOverlayObject(m_impactEmptyArtwork, impactBoardLocation, bubbleLauncher.board);

        // At least two aim points are needed here, since the last segment gives the direction of
        // travel at impact.
        Vector2 direction = aimLinePoints[aimLinePoints.Length - 1] - aimLinePoints[aimLinePoints.Length - 2];
        Vector2 normalized = direction.normalized * 0.5f;
        // Example: final points (0,0) and (0,4) give direction (0,4), which scales to (0,0.5). The
        // cast therefore starts half a unit before the impact point and ends on it.
        Vector2 origin = impactWorldPoint - normalized;
        Vector2 end = impactWorldPoint;
        List<GameObject> affectedBubbles = BounceSuperBubble.GetListOfAffectedObjects(origin, end, normalized,
            bubbleLauncher.board, m_results);
        BounceSuperBubble bounceSuperBubble = bubbleLauncher.bubbleQueue.activeBubble as BounceSuperBubble;
        if (bounceSuperBubble != null) {
            // Only a BounceSuperBubble receives the list, an empty one too, so an aim that hits
            // nothing clears the last aim's pops; other bubble types are left alone and still get
            // the markers.
            bounceSuperBubble.BubblesToPop = affectedBubbles;
        }

        if (affectedBubbles != null && affectedBubbles.Count > 0) {
            for (int i = 0; i < affectedBubbles.Count; i++) {
                // Affected objects without an IBubble component get no marker.
                IBubble bubble = affectedBubbles[i].GetComponent<IBubble>();
                if (bubble != null) {
                    CheckAndCreateBubbleOverlay(bubble.Position, bubbleLauncher.board);
                }
            }
        }
    }

    private void CheckAndCreateBubbleOverlay(VectorHex checkPosition, IBoard board) {
        if (!board.IsValidGridPosition(checkPosition)) {
            return;
        }

        int bubbleNeighborCount = board.GetCellsNonAlloc(ref m_preAllocatedBubbles, checkPosition);
        CreateBubbleOverlayObject(bubbleNeighborCount <= 0 ? m_impactEmptyArtwork : m_impactFilledArtwork, checkPosition, board);
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
