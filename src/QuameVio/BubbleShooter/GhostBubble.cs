namespace QuameVio.BubbleShooter
{
    /// <summary>A ghost bubble, which can turn invisible on the board.</summary>
    public class GhostBubble : BaseBubble
    {
        public bool IsInvisible { get; set; }
    }
}
