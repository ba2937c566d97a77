/*
 * Previews the color-clear booster. It asks the scene's ColorClearBoosterBubbleManager which
 * bubbles would pop, starting from the bubble at the landing cell, and marks each one. The manager
 * is looked up in Start. Until then, or if no such manager exists, only the landing marker is
 * drawn.
 */
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;

public class ColorClearBoosterImpactAimline : BaseImpactAimline {

    [SerializeField] private BubbleArtPoolable m_impactEmptyArtwork;
    [SerializeField] private BubbleArtPoolable m_impactFilledArtwork;
    [SerializeField] private BubbleArtPoolable m_landingOnBoardArtwork;

    private BubbleShooter m_bubbleShooter;
    private ColorClearBoosterBubbleManager m_colorClearBoosterManager;

    void Start() {
        m_bubbleShooter = FindObjectOfType<BubbleShooter>();
        // Keeps the first manager of the matching type in the collection and stops searching.
        foreach (IBubbleManager bubbleManager in m_bubbleShooter.BubbleManagerCollection) {
            ColorClearBoosterBubbleManager curManager = bubbleManager as ColorClearBoosterBubbleManager;
            if (curManager != null) {
                m_colorClearBoosterManager = curManager;
                break;
            }
        }
    }

    protected override void DoDrawImpactAimline(BubbleLauncher bubbleLauncher,
                                                Vector2[] aimLinePoints,
                                                Vector2 impactWorldPoint,
                                                VectorHex impactBoardLocation) {
        CreateBubbleOverlayObject(m_landingOnBoardArtwork, impactBoardLocation, bubbleLauncher.board);

        if (m_colorClearBoosterManager != null) {
            IBubble centerBubble = bubbleLauncher.board.GetCell(impactBoardLocation);
            // With no bubble at the landing cell, the calculation is skipped and the list left by
            // the previous calculation is emptied, so none of its bubbles are marked.
            if (centerBubble != null) {
                m_colorClearBoosterManager.CalculateBubblesToPop(centerBubble, bubbleLauncher.board);
            } else {
                m_colorClearBoosterManager.bubblesToPop.Clear();
            }

            if (m_colorClearBoosterManager.bubblesToPop.Count > 0) {
                for (int i = 0; i < m_colorClearBoosterManager.bubblesToPop.Count; i++) {
                    // Reads layer 1 of the cell, checking what sits on top of the bubble to be
                    // popped.
                    IBubble upperBubble = bubbleLauncher.board.GetCell(m_colorClearBoosterManager.bubblesToPop[i].bubble.Position, 1);
                    // Bubbles covered by a FogBubble get no marker.
                    if (upperBubble is FogBubble) {
                        continue;
                    }
                    
                    CreateBubbleOverlayObject(m_impactFilledArtwork, m_colorClearBoosterManager.bubblesToPop[i].bubble.Position, bubbleLauncher.board);
                }
            }
        }
    }

    protected override void DoClearImpactAimline(BubbleLauncher bubbleLauncher) {
    }
}
