/*
 * Previews a plain shot with one empty-artwork marker on the landing cell.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

public class SingleBubbleImpactAimline : BaseImpactAimline	{

	[SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                UnityEngine.Vector2[] aimLinePoints,
                                                UnityEngine.Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        // Subtracting Vector2.down moves one unit up, so this debug line runs from the impact
        // point one unit upward. Debug.DrawLine draws only in the editor's views.
        UnityEngine.Debug.DrawLine(impactWorldPoint, impactWorldPoint - UnityEngine.Vector2.down, UnityEngine.Color.blue);
        CreateBubbleOverlayObject(m_impactEmptyArtwork, impactBoardLocation, bubbleLauncher.board);
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
