namespace QuameVio.BubbleShooter
{
    /// <summary>Fog laid on layer 1 of a cell, over the bubble it hides.</summary>
    public class FogBubble : BaseBubble
    {
    }
}
