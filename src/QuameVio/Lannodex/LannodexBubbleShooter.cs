using System;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The game's mode for a level: the level's data and number, the board it is played on, and
    /// the event raised when the level is won.
    /// </summary>
    public class LannodexBubbleShooter : BubbleShooter.BubbleShooter
    {
        public ILevelData levelData;

        public int levelIndex;

        public IBoard Board { get; set; }

        public event Action WinEventStart;

        public void StartWin()
        {
            if (WinEventStart != null)
                WinEventStart();
        }
    }
}
