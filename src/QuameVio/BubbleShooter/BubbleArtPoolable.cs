using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Pooled artwork of a bubble or a preview marker, drawn by its sprite renderer.
    /// </summary>
    public class BubbleArtPoolable : BasePoolable
    {
        public SpriteRenderer spriteRenderer;
    }
}
