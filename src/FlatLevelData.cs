using System;
using System.Collections.Generic;
using System.Linq;
using Google.FlatBuffers;
using FnpConfig;
using FnpLogging;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.Agnostic;
using QuameVio.BubbleShooter.FlatBuffers;
using QuameVio.Smurfs;
using UnityEngine;
using ColorRandomizer = QuameVio.BubbleShooter.ColorRandomizer;
using LevelData = QuameVio.BubbleShooter.FlatBuffers.LevelData;

/// <summary>
/// Level data in the flat buffers format.
/// </summary>
public class FlatLevelData : ILevelData, ILevelDataEvents
{

    private short m_bubbleCountBackingField;
    
    #region Events

    private int m_targetWinRate;
    public event Action<int> TargetWinRateChangedEvent;


    /// <summary>
    /// Triggered whenever this.bubbleCount changes
    /// </summary>
    public event Action<int> BubbleCountChangedEvent;

    public event Action<int> StarScore1ChangedEvent;

    public event Action<int> StarScore2ChangedEvent;

    public event Action<int> StarScore3ChangedEvent;

    #endregion

    public FlatLevelData()
    {
        colorRandomizers = new[]
        {
            new ColorRandomizer(RandomType.r1, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r2, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r3, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r4, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r5, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r6, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r7, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r8, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r9, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r10, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r11, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r12, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r13, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r14, RandomMethod.each, 1, 1, 1, 1, 0, 0),
            new ColorRandomizer(RandomType.r15, RandomMethod.each, 1, 1, 1, 1, 0, 0),
        };

        bubbles = new List<BubbleTypeBubbleDataPair>();
        SmurfsData = new SmurfsLevelData();

        List<ColorWeightPair> colorMaskWeights = new List<ColorWeightPair>();
        foreach (BubbleColorMask colorMask in BubbleColorMaskExtensions.GetValues())
        {
            if (colorMask == BubbleColorMask.colorless)
            {
                continue;
            }

            ColorWeightPair colorWeight = new ColorWeightPair(colorMask, 1f);
            colorMaskWeights.Add(colorWeight);
        }

        colorWeights = colorMaskWeights.ToArray();

        startingBubbles = new ObservedList<BubbleColorMask>();

        for (int i = 0; i < 50; i++)
        {
            startingBubbles.Add(BubbleColorMask.colorless);
        }
    }

    public FlatLevelData(LevelData fromBinary)
    {
        this.version = fromBinary.Version;
        this.rowCount = fromBinary.RowCount;
        this.bubbleCount = fromBinary.BubbleCount;
        GameMode = fromBinary.GameMode;
        starScore1 = fromBinary.StarScore1;
        starScore2 = fromBinary.StarScore2;
        starScore3 = fromBinary.StarScore3;

        this.bubbles = ConvertBubbles(fromBinary);
        this.colorRandomizers = ConvertColorRandomizers(fromBinary);
        this.startingBubbles = ConvertStartingBubbles(fromBinary);
        this.colorWeights = ConvertColorWeights(fromBinary);
        SmurfsData = ConvertSmurfsData(fromBinary);
        targetWinRate = fromBinary.TargetWinRate;
    }

    private SmurfsLevelData ConvertSmurfsData(LevelData fromBinary)
    {
        SmurfsLevelData result = new SmurfsLevelData();
        if (fromBinary.SmurfData != null)
        {
            result.FreezeBallsRequired = fromBinary.SmurfData.Value.FreezeBallsRequired;
            result.SuperBubblesRequired = fromBinary.SmurfData.Value.SuperBubblesRequired;
            result.Location = fromBinary.SmurfData.Value.Location;
            result.SuperColor = fromBinary.SmurfData.Value.SuperColor;
            result.SuperType = fromBinary.SmurfData.Value.SuperType;
            result.BossCounterAttacks = new CounterAttackSetting[fromBinary.SmurfData.Value.BossCounterAttacksLength];
            for (int i = 0; i < result.BossCounterAttacks.Length; i++)
            {
                result.BossCounterAttacks[i] = ConvertCounterAttack(fromBinary.SmurfData.Value.BossCounterAttacks(i));
            }
        }

        return result;
    }

    private CounterAttackSetting ConvertCounterAttack(BossCounterAttack? bossCounterAttacks)
    {
        CounterAttackSetting counterAttackSetting = new CounterAttackSetting();
        if (bossCounterAttacks != null)
        {
            counterAttackSetting.blueWeight = bossCounterAttacks.Value.BlueWeight;
            counterAttackSetting.chompyWeight = bossCounterAttacks.Value.ChompyWeight;
            counterAttackSetting.coverPercent = bossCounterAttacks.Value.CoverPercent;
            counterAttackSetting.dragonFlyWeight = bossCounterAttacks.Value.DragonflyWeight;
            counterAttackSetting.greenWeight = bossCounterAttacks.Value.GreenWeight;
            counterAttackSetting.healthPercent = bossCounterAttacks.Value.HealthPercent;
            counterAttackSetting.numberOfAttacks = bossCounterAttacks.Value.NumberOfAttacks;
            counterAttackSetting.purpleWeight = bossCounterAttacks.Value.PurpleWeight;
            counterAttackSetting.redWeight = bossCounterAttacks.Value.RedWeight;
            counterAttackSetting.stoneWeight = bossCounterAttacks.Value.StoneWeight;
            counterAttackSetting.tealWeight = bossCounterAttacks.Value.TealWeight;
            counterAttackSetting.yellowWeight = bossCounterAttacks.Value.YellowWeight;
            counterAttackSetting.enabled = bossCounterAttacks.Value.Enabled;
        }

        return counterAttackSetting;
    }

    #region ILevelData

    public string version { get; private set; }

    public int rowCount { get; set; }

    public List<BubbleTypeBubbleDataPair> bubbles { get; set; }

    public ColorRandomizer[] colorRandomizers { get; set; }
    
    public short bubbleCount
    {
        get { return m_bubbleCountBackingField; }

        set
        {
            short oldBubbleCount = m_bubbleCountBackingField;
            m_bubbleCountBackingField = value;
            if (oldBubbleCount != m_bubbleCountBackingField)
            {
                this.BubbleCountChangedEvent?.Invoke(value);
            }
        }
    }

    public short BubbleCount
    {
        get { return bubbleCount; }
        set { this.bubbleCount = value; }
    }

    public ObservedList<BubbleColorMask> startingBubbles { get; set; }

    public ColorWeightPair[] colorWeights { get; set; }

    public string GameMode { get; set; }
    
    public int starScore1 { get; set; }

    public int starScore2 { get; set; }

    public int starScore3 { get; set; }

    public SmurfsLevelData SmurfsData { get; set; }
    
    public int targetWinRate
    {
        get { return m_targetWinRate; }
        set
        {
            var old = m_targetWinRate;
            m_targetWinRate = value;
            if (m_targetWinRate != old)
                this.TargetWinRateChangedEvent?.Invoke(m_targetWinRate);
        }
    }

    #endregion
    
    private static ObservedList<BubbleColorMask> ConvertStartingBubbles(LevelData level)
    {
        ObservedList<BubbleColorMask> result = new ObservedList<BubbleColorMask>();
        for (int i = 0; i < level.StartingBubblesLength; i++)
        {
            result.Add((BubbleColorMask) level.StartingBubbles(i));
        }

        return result;
    }

    private static global::QuameVio.BubbleShooter.ColorRandomizer[] ConvertColorRandomizers(
        LevelData level)
    {
        global::QuameVio.BubbleShooter.ColorRandomizer[] result =
            new global::QuameVio.BubbleShooter.ColorRandomizer[level.ColorRandomizersLength];
        for (int i = 0; i < level.ColorRandomizersLength; i++)
        {
            global::QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer? colorRandomizer = level.ColorRandomizers(i);
            if (colorRandomizer == null)
            {
                LogIt.Error("FlatBufferslOader", "missing color randomizer");
                continue;
            }

            result[i] = new global::QuameVio.BubbleShooter.ColorRandomizer((RandomType) colorRandomizer.Value.RandomType,
                (RandomMethod) colorRandomizer.Value.RandomMethod,
                colorRandomizer.Value.BlueRandomWeight, colorRandomizer.Value.RedRandomWeight,
                colorRandomizer.Value.GreenRandomWeight, colorRandomizer.Value.YellowRandomWeight,
                colorRandomizer.Value.PurpleRandomWeight, colorRandomizer.Value.TealRandomWeight);
        }

        return result;
    }

    private static ColorWeightPair[] ConvertColorWeights(LevelData level)
    {
        ColorWeightPair[] result = new ColorWeightPair[level.ColorWeightsLength];
        for (int i = 0; i < level.ColorWeightsLength; i++)
        {
            var colorWeight = level.ColorWeights(i);
            if (colorWeight == null)
            {
                LogIt.Error("FlatBuffersLoader", "missing toConvert");
                continue;
            }

           
            result[i] = new ColorWeightPair((BubbleColorMask) colorWeight.Value.Color,
                colorWeight.Value.Weight);
        }

        return result;
    }

    private static List<BubbleTypeBubbleDataPair> ConvertBubbles(LevelData level)
    {
        var result = new List<BubbleTypeBubbleDataPair>();

        if (level.BubblesLength <= 0)
        {
            return result;
        }
        
        for (int i = 0; i < level.BubblesLength; i++)
        {
            var bubble = level.Bubbles(i);
            if (bubble == null)
            {
                LogIt.Error("FlatBuffersLoader", "Got a null bub");
                continue;
            }

            BubbleTypeBubbleDataPair convertedBubble = new BubbleTypeBubbleDataPair();
            convertedBubble.bubbleType = bubble.Value.BubbleType;

            Dictionary<string, object> bubbleData = new Dictionary<string, object>();
            bubbleData["col"] = (long) bubble.Value.Col;
            bubbleData["row"] = (long) bubble.Value.Row;
            bubbleData["colorMask"] = (long) bubble.Value.ColorMask;
            bubbleData["LeftColor"] = bubble.Value.ColorMask;
            bubbleData["RightColor"] = bubble.Value.SecondaryColor;
            bubbleData["isRandomizable"] = bubble.Value.IsRandomizable;
            bubbleData["isLeftRandomizable"] = bubble.Value.IsRandomizable;
            bubbleData["isRightRandomizable"] = bubble.Value.SecondaryIsRandomizable;
            bubbleData["randomType"] = (long) bubble.Value.RandomType;
            bubbleData["leftRandomType"] = bubble.Value.RandomType;
            bubbleData["rightRandomType"] = bubble.Value.SecondaryRandomType;
            bubbleData["isRandomComplement"] = bubble.Value.IsRandomComplement;
            bubbleData["isLeftRandomComplement"] = bubble.Value.IsRandomComplement;
            bubbleData["isRightRandomComplement"] = bubble.Value.SecondaryIsRandomComplement;
            bubbleData["randomComplementMethod"] = (long) bubble.Value.RandomComplimentMethod;
            bubbleData["leftRandomComplementMethod"] = bubble.Value.RandomComplimentMethod;
            bubbleData["rightRandomComplementMethod"] = bubble.Value.SecondaryRandomComplimentMethod;
            bubbleData["wof_Letter"] = (long) bubble.Value.WofLetter;
            bubbleData["wof_wrongLetter"] = bubble.Value.WofWrongLetter;
            bubbleData["wof_randomletterindex"] = (long) bubble.Value.WofRandomLetterIndex;
            bubbleData["amount"] = bubble.Value.Amount;
            long state = bubble.Value.State;
            bubbleData["state"] = state;
            bubbleData["BlastIndex"] = state;
            bubbleData["npcCenter"] = state != 0;
            bubbleData["primed"] = state != 0;
            bubbleData["isOn"] = bubble.Value.IsOn;
            bubbleData["GhostVis"] = bubble.Value.IsOn;
            bubbleData["isMorphVariant"] = bubble.Value.IsOn;
            bubbleData["isCauldronActive"] = bubble.Value.IsOn;
            bubbleData["direction"] = (long) bubble.Value.Direction;
            bubbleData["RotationIndex"] = (long) bubble.Value.Direction;
            bubbleData["layer"] = (long) bubble.Value.Layer;
            bubbleData["LivesLeft"] = (long) bubble.Value.Lives;
            bubbleData["wof_fireworkDirection"] = bubble.Value.Direction != 0;
           
            if (!(string.IsNullOrEmpty(bubble.Value.Item)))
            {
                string itemString = bubble.Value.Item;
                bubbleData["item"] = itemString;
                bubbleData["npcId"] = itemString;
            }
            
            bubbleData["CauldronRadius"] = bubble.Value.Radius;
            bubbleData["LillyPadOrientation"] = bubble.Value.LillyPadOrientation;
            convertedBubble.bubbleData = bubbleData;

            result.Add(convertedBubble);
        }

        return result;
    }

    public static bool GetIsBossLevel(ILevelData lData)
    {
        if (lData == null)
        {
            return false;
        }

        return lData.GameMode == global::GameMode.BossOnly.ToString()
               || lData.GameMode == global::GameMode.BossWithNpc.ToString();
    }

    public static string GetSuperSmurfId(ILevelData lData)
    {
        if (lData == null)
        {
            return null;
        }

        switch (lData.SmurfsData.SuperType)
        {
            case "North":
                return "Smurfette";
            
            case "Bounce":
                return "ClumsySmurf";
            
            case "Bomb":
                return "HeftySmurf";
            
            case "V Split":
                return "BrainySmurf";
        }
        
        LogIt.Error("SmurfsLevelData", "Unable to find superSmurfId for superType " + lData.SmurfsData.SuperType);
        return null;
    }

    public static ItemProgress[] GetLevelCollectObjectives(ILevelData lData)
    {
        if (lData == null)
        {
            return null;
        }

        if (lData.GameMode == global::GameMode.BossOnly.ToString() || lData.GameMode == global::GameMode.PopBubbles.ToString())
        {
            return null;
        }

        Dictionary<string, int> itemCounts = new Dictionary<string, int>();
        for (int i = 0; i < lData.bubbles.Count; i++)
        {
            string stringId = null;
            if (lData.bubbles[i].bubbleType == 2)
            {
                stringId = ItemBubble.GetItemId(lData.bubbles[i].bubbleData);
            }
            else if (lData.bubbles[i].bubbleType == 33)
            {
                stringId = "RainbowChest";
                itemCounts[stringId] = 1;
                // Only one rainbow chest per level; the bubbles after it are still counted.
                continue;
            }

            if (string.IsNullOrEmpty(stringId))
            {
                continue;
            }

            if (!itemCounts.ContainsKey(stringId))
            {
                itemCounts.Add(stringId, 1);
            }
            else
            {
                itemCounts[stringId] = itemCounts[stringId] + 1;
            }
        }

        ItemProgress[] result = new ItemProgress[itemCounts.Count];
        int j = 0;
        foreach (var kvp in itemCounts)
        {
            result[j].stringId = kvp.Key;
            result[j].beforeQuantity = 0;
            result[j].afterQuantity = 0;
            result[j].totalQuantity = kvp.Value;
            j++;
        }

        return result;
    }
}
