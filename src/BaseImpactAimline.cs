/*
 * Base for shot previews. DrawImpactAimline clears the previous preview before calling the
 * subclass's DoDrawImpactAimline, so markers do not pile up between aim updates. Subclasses place
 * markers through CreateBubbleOverlayObject, which takes them from the pool and records them in
 * m_activeImpacts. ClearImpactAimline runs the subclass hook first, then returns every recorded
 * marker to the pool and empties the list.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

public abstract class BaseImpactAimline : MonoBehaviour {

    /// <summary>
    /// Lists the markers currently shown; they stay here until the next clear hands them back to
    /// the pool.
    /// </summary>
    protected List<GameObject> m_activeImpacts = new List<GameObject>();

    public void DrawImpactAimline(BubbleLauncher bubbleLauncher,
                                  Vector2[] aimLinePoints,
                                  Vector2 impactWorldPoint,
                                  VectorHex impactBoardLocation) {
        ClearImpactAimline(bubbleLauncher);
        DoDrawImpactAimline(bubbleLauncher, aimLinePoints, impactWorldPoint, impactBoardLocation);
    }

    public void ClearImpactAimline(BubbleLauncher bubbleLauncher) {
        DoClearImpactAimline(bubbleLauncher);

        if (m_activeImpacts.Count > 0) {
            for (int i = 0; i < m_activeImpacts.Count; i++) {
                PoolManager.PoolObject(m_activeImpacts[i]);
            }

            m_activeImpacts.Clear();
        }
    }

    protected void CreateBubbleOverlayObject(BubbleArtPoolable sourcePrefab, VectorHex boardPosition, IBoard board) {
        GameObject impactAimline = PoolManager.GetInstance(sourcePrefab.gameObject);
        impactAimline.transform.position = (Vector2) board.GetWorldPosition(boardPosition);
        // Passing true keeps the world position just assigned from the board while parenting the
        // marker under this preview.
        impactAimline.transform.SetParent(transform, true);
        m_activeImpacts.Add(impactAimline);
    }

    protected abstract void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                Vector2[] aimLinePoints,
                                                Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation);

    protected abstract void DoClearImpactAimline(BubbleLauncher bubbleLauncher);
}
