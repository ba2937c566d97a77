using System;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The mode of a boss level: the boss's life, 1 when full, raising BossLifeChanged on each
    /// change, and whether the level holds the rainbow chest.
    /// </summary>
    public class BossBubbleShooter : LannodexBubbleShooter
    {
        public bool hasRainbowChest;

        private float m_bossLife = 1f;

        public event Action<float> BossLifeChanged;

        public float bossLife
        {
            get { return m_bossLife; }
            set
            {
                m_bossLife = value;
                BossLifeChanged.Dispatch(value);
            }
        }
    }
}
