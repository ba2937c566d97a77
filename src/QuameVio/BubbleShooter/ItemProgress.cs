namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A level objective: how many of an item there were before and after play, out of the total.
    /// </summary>
    public struct ItemProgress
    {
        public string stringId;
        public int beforeQuantity;
        public int afterQuantity;
        public int totalQuantity;
    }
}
