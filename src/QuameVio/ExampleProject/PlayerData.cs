using System;

namespace QuameVio.ExampleProject
{
    /// <summary>
    /// Saved progress every game keeps: the furthest level and the hearts with their refill clock.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public int highestLevelCompletedIndex = -1;
        public int hearts;
        public int extraHearts;
        public DateTimeOffset heartReplenishStartTime;

        public virtual string version
        {
            get { return string.Empty; }
        }
    }
}
