using System;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The level's character settings: which super character and colour, how many super and
    /// freeze bubbles fill their meters, where the level is, and the boss's counter-attacks.
    /// </summary>
    [Serializable]
    public class SmurfsLevelData
    {
        public string SuperType { get; set; }
        public string SuperColor { get; set; }
        public int SuperBubblesRequired { get; set; }
        public int FreezeBallsRequired { get; set; }
        public string Location { get; set; }
        public CounterAttackSetting[] BossCounterAttacks { get; set; }
    }

    /// <summary>
    /// One boss counter-attack: at which health it fires, how much it covers, the weights of the
    /// bubbles it throws and how many times.
    /// </summary>
    [Serializable]
    public class CounterAttackSetting
    {
        public bool enabled;
        public short healthPercent;
        public short coverPercent;
        public short redWeight;
        public short blueWeight;
        public short yellowWeight;
        public short greenWeight;
        public short tealWeight;
        public short purpleWeight;
        public short stoneWeight;
        public short chompyWeight;
        public short dragonFlyWeight;
        public short numberOfAttacks;
    }

    /// <summary>
    /// Which way a lily pad bubble faces.
    /// </summary>
    public enum LillyPadOrientation
    {
        Left,
        Right
    }
}
