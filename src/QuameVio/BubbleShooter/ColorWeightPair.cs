using System;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// How likely a colour is when the level draws a new bubble.
    /// </summary>
    [Serializable]
    public class ColorWeightPair
    {
        public BubbleColorMask color;
        public float weight;

        public ColorWeightPair(BubbleColorMask color, float weight)
        {
            this.color = color;
            this.weight = weight;
        }
    }
}
