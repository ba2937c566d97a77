using System;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The colour weights that one randomiser group draws with.
    /// </summary>
    [Serializable]
    public class ColorRandomizer
    {
        public RandomType randomType;
        public RandomMethod randomMethod;
        public int blueRandomWeight;
        public int redRandomWeight;
        public int greenRandomWeight;
        public int yellowRandomWeight;
        public int purpleRandomWeight;
        public int tealRandomWeight;

        public ColorRandomizer(RandomType randomType, RandomMethod randomMethod, int blueRandomWeight,
            int redRandomWeight, int greenRandomWeight, int yellowRandomWeight, int purpleRandomWeight,
            int tealRandomWeight)
        {
            this.randomType = randomType;
            this.randomMethod = randomMethod;
            this.blueRandomWeight = blueRandomWeight;
            this.redRandomWeight = redRandomWeight;
            this.greenRandomWeight = greenRandomWeight;
            this.yellowRandomWeight = yellowRandomWeight;
            this.purpleRandomWeight = purpleRandomWeight;
            this.tealRandomWeight = tealRandomWeight;
        }
    }

    /// <summary>
    /// How a random bubble's colour relates to its partner's: the same or a different one.
    /// </summary>
    public enum RandomComplementMethod
    {
        same,
        different
    }
}
