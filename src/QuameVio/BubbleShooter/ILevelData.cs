using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter.Agnostic;
using QuameVio.Smurfs;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// One level as the game plays it, whatever format it was stored in.
    /// </summary>
    public interface ILevelData
    {
        string version { get; }
        int rowCount { get; set; }
        List<BubbleTypeBubbleDataPair> bubbles { get; set; }
        ColorRandomizer[] colorRandomizers { get; set; }
        short bubbleCount { get; set; }
        ObservedList<BubbleColorMask> startingBubbles { get; set; }
        ColorWeightPair[] colorWeights { get; set; }
        string GameMode { get; set; }
        int starScore1 { get; set; }
        int starScore2 { get; set; }
        int starScore3 { get; set; }
        SmurfsLevelData SmurfsData { get; set; }
        int targetWinRate { get; set; }
    }

    /// <summary>
    /// Change events of the level values that an editor shows.
    /// </summary>
    public interface ILevelDataEvents
    {
        event Action<int> TargetWinRateChangedEvent;
        event Action<int> BubbleCountChangedEvent;
        event Action<int> StarScore1ChangedEvent;
        event Action<int> StarScore2ChangedEvent;
        event Action<int> StarScore3ChangedEvent;
    }
}
