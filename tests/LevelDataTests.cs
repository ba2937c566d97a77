/*
 * Checks that FlatBuffersLoader turns level data into bytes and back without losing fields. It
 * also checks loading from a TextAsset, from raw bytes or from the download folder, and refusing
 * null, empty or unparseable input. Other tests pin down what saving changes: out-of-range row
 * counts and win rates are replaced, bubble data values are narrowed to short or dropped, and
 * empty collections come back filled. The last test covers the FlatLevelData static queries for
 * boss mode, the super character id and collectable objectives. BossLevel is the shared fully
 * populated sample.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Smurfs;
using UnityEngine;
using Xunit;

public class LevelDataTests
{
    /// <summary>
    /// Grouped values are distinct: weights 1 to 6, counter-attack fields 1 to 10, and star scores
    /// all different. A field saved into or read from the wrong slot therefore fails the comparison
    /// instead of passing by coincidence.
    /// </summary>
    private const string BossLevel = @"{ ""version"": ""2.1"", ""rowCount"": 14, ""GameMode"": ""BossWithNpc"", ""bubbleCount"": 45,
        ""starScore1"": 1500, ""starScore2"": 3000, ""starScore3"": 5200, ""targetWinRate"": 65,
        ""colorWeights"": [ { ""color"": ""red"", ""weight"": 2.5 }, { ""color"": ""blue"", ""weight"": 1 } ],
        ""startingBubbles"": [ ""red"", ""green"", ""blue"" ],
        ""colorRandomizers"": [ { ""randomType"": ""r4"", ""randomMethod"": ""all"", ""blueRandomWeight"": 1, ""redRandomWeight"": 2,
            ""greenRandomWeight"": 3, ""yellowRandomWeight"": 4, ""purpleRandomWeight"": 5, ""tealRandomWeight"": 6 } ],
        ""SmurfsData"": { ""SuperType"": ""Bomb"", ""SuperColor"": ""red"", ""SuperBubblesRequired"": 12, ""FreezeBallsRequired"": 6, ""Location"": ""Forest"",
            ""BossCounterAttacks"": [ { ""enabled"": true, ""healthPercent"": 50, ""coverPercent"": 20, ""redWeight"": 1, ""blueWeight"": 2, ""yellowWeight"": 3,
                ""greenWeight"": 4, ""tealWeight"": 5, ""purpleWeight"": 6, ""stoneWeight"": 7, ""chompyWeight"": 8, ""dragonFlyWeight"": 9, ""numberOfAttacks"": 10 } ] },
        ""bubbles"": [ { ""bubbleType"": 2, ""bubbleData"": { ""col"": 3, ""row"": 1, ""colorMask"": 1, ""item"": ""Mushroom"" } } ] }";

    /// <summary>
    /// Both directions are asserted before anything is returned, so a failure here points at
    /// serializing or deserializing rather than at a single field.
    /// </summary>
    private static ILevelData RoundTrip(ILevelData level)
    {
        var loader = new FlatBuffersLoader();
        byte[] bytes;
        Assert.True(loader.TryToBytes(level, out bytes));
        ILevelData loaded;
        Assert.True(loader.TryLoad(bytes, out loaded));
        return loaded;
    }

    [Fact]
    public void JsonLevelSavedAndLoadedKeepsEveryField()
    {
        var level = RoundTrip(Program.ReadJsonLevel(BossLevel));

        // bubbleCount comes back as a short, hence the cast in the expected tuple. The other
        // numbers compare as int.
        Assert.Equal(("2.1", 14, "BossWithNpc", (short)45, 1500, 3000, 5200, 65),
            (level.version, level.rowCount, level.GameMode, level.bubbleCount, level.starScore1, level.starScore2, level.starScore3, level.targetWinRate));
        Assert.Equal(new[] { "red:2.5", "blue:1" }, level.colorWeights.Select(c => c.color + ":" + c.weight));
        Assert.Equal(new[] { BubbleColorMask.red, BubbleColorMask.green, BubbleColorMask.blue }, level.startingBubbles);
        var r = Assert.Single(level.colorRandomizers);
        Assert.Equal((RandomType.r4, RandomMethod.all, 1, 2, 3, 4, 5, 6),
            (r.randomType, r.randomMethod, r.blueRandomWeight, r.redRandomWeight, r.greenRandomWeight, r.yellowRandomWeight, r.purpleRandomWeight, r.tealRandomWeight));
        var s = level.SmurfsData;
        Assert.Equal(("Bomb", "red", 12, 6, "Forest"), (s.SuperType, s.SuperColor, s.SuperBubblesRequired, s.FreezeBallsRequired, s.Location));
        var c = Assert.Single(s.BossCounterAttacks);
        Assert.Equal(new[] { 50, 20, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, new int[] { c.healthPercent, c.coverPercent, c.redWeight, c.blueWeight, c.yellowWeight,
            c.greenWeight, c.tealWeight, c.purpleWeight, c.stoneWeight, c.chompyWeight, c.dragonFlyWeight, c.numberOfAttacks });
        Assert.True(c.enabled);
        var b = Assert.Single(level.bubbles);
        // Integer bubble data values come back boxed as long, which is why the expected values are
        // 3L and 1L, while the item string stays a string.
        Assert.Equal((2, 3L, 1L, 1L, "Mushroom"), (b.bubbleType, b.bubbleData["col"], b.bubbleData["row"], b.bubbleData["colorMask"], b.bubbleData["item"]));
    }

    [Fact]
    public void LoadsFromTextAssetAndDownloadFolderAndRefusesMissingOrBrokenData()
    {
        var loader = new FlatBuffersLoader();
        byte[] bytes;
        Assert.True(loader.TryToBytes(Program.ReadJsonLevel(BossLevel), out bytes));
        ILevelData level;

        Assert.True(loader.TryLoad(new TextAsset(bytes), out level));
        Assert.Equal("2.1", level.version);

        // Redirecting persistentDataPath to a temp folder makes DownloadManager's LocalFolder and
        // GetLocalPath resolve there. The level is then asked for by name without the .bytes
        // extension.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "LevelDataTests");
        Directory.CreateDirectory(QuameVio.ServerService.DownloadManager.Instance.LocalFolder);
        File.WriteAllBytes(QuameVio.ServerService.DownloadManager.Instance.GetLocalPath("level7.bytes"), bytes);
        Assert.True(loader.TryLoadFromDownloadManager("level7", out level));
        Assert.Equal(14, level.rowCount);
        // A name with no file behind it returns false and leaves level null.
        Assert.False(loader.TryLoadFromDownloadManager("level8", out level));
        Assert.Null(level);

        // A null asset, an empty array and bytes that are not a level all return false, and the
        // out value is null after the last of them.
        Assert.False(loader.TryLoad((TextAsset)null, out level));
        Assert.False(loader.TryLoad(new byte[0], out level));
        Assert.False(loader.TryLoad(System.Text.Encoding.UTF8.GetBytes("not a level"), out level));
        Assert.Null(level);
        // Saving refuses a null level outright.
        Assert.False(loader.TryToBytes(null, out bytes));
    }

    [Fact]
    public void SavingReplacesUnusableRowCountAndWinRate()
    {
        // rowCount 0 comes back as 20 and targetWinRate 150 as 50, while 1 and 100 are kept
        // unchanged.
        var level = new FlatLevelData { rowCount = 0, targetWinRate = 150 };
        var loaded = RoundTrip(level);
        Assert.Equal((20, 50), (loaded.rowCount, loaded.targetWinRate));
        level.rowCount = 1;
        level.targetWinRate = 100;
        loaded = RoundTrip(level);
        Assert.Equal((1, 100), (loaded.rowCount, loaded.targetWinRate));
        // Once saved, a level with only rowCount and targetWinRate set comes back with 15 color
        // randomizers and 50 starting bubbles.
        Assert.Equal(15, loaded.colorRandomizers.Length);
        Assert.Equal(50, loaded.startingBubbles.Count);
    }

    [Fact]
    public void BubbleValuesAreNarrowedToShortAndOutOfRangeTypesLeftOut()
    {
        var level = new FlatLevelData();
        // 40000 is above short.MaxValue (32767), so this pair is left out entirely; the Single
        // below proves only one bubble survives.
        level.bubbles.Add(new BubbleTypeBubbleDataPair { bubbleType = 40000, bubbleData = new Dictionary<string, object> { { "col", 1 } } });
        level.bubbles.Add(new BubbleTypeBubbleDataPair { bubbleType = 5, bubbleData = new Dictionary<string, object>
        {
            { "col", 70000 }, { "row", 2L }, { "RightColor", BubbleColorMask.purple }, { "amount", (short)4 },
            { "LillyPadOrientation", LillyPadOrientation.Right }, { "npcCenter", true }, { "wof_fireworkDirection", true }, { "mystery", 9 }
        } });

        var b = Assert.Single(RoundTrip(level).bubbles).bubbleData;

        // 70000 does not fit in a short and wraps: 70000 - 65536 = 4464. It is read back as a long
        // like other integers.
        Assert.Equal(4464L, b["col"]);
        Assert.Equal(2L, b["row"]);
        // The enum and short values come back as short rather than long. LillyPadOrientation.Right
        // becomes (short)1.
        Assert.Equal((short)BubbleColorMask.purple, b["RightColor"]);
        Assert.Equal((short)4, b["amount"]);
        Assert.Equal((short)1, b["LillyPadOrientation"]);
        // The loaded data holds state and direction keys that the input did not have. The unknown
        // key mystery is dropped.
        Assert.Equal(1L, b["state"]);
        Assert.Equal(0L, b["direction"]);
        Assert.False(b.ContainsKey("mystery"));
    }

    [Fact]
    public void QueriesTellBossLevelSuperCharacterAndCollectables()
    {
        // BossOnly counts as a boss level and has no collect objectives, and a null level is
        // simply not a boss level.
        var level = new FlatLevelData { GameMode = GameMode.BossOnly.ToString() };
        Assert.True(FlatLevelData.GetIsBossLevel(level));
        Assert.Null(FlatLevelData.GetLevelCollectObjectives(level));
        Assert.False(FlatLevelData.GetIsBossLevel(null));

        // "V Split" maps to a character id, while "Sideways" maps to none.
        level.SmurfsData.SuperType = "V Split";
        Assert.Equal("BrainySmurf", FlatLevelData.GetSuperSmurfId(level));
        level.SmurfsData.SuperType = "Sideways";
        Assert.Null(FlatLevelData.GetSuperSmurfId(level));

        level.GameMode = GameMode.RescueSmurf.ToString();
        Assert.False(FlatLevelData.GetIsBossLevel(level));
        // The item bubbles give Acorn three times (one added after the type-33 bubble), Berry once
        // and a null item that is not counted. The type-33 bubble counts as one RainbowChest,
        // giving Acorn x3, Berry x1, RainbowChest x1.
        foreach (var item in new[] { "Acorn", "Acorn", "Berry", null })
            level.bubbles.Add(new BubbleTypeBubbleDataPair { bubbleType = 2, bubbleData = new Dictionary<string, object> { { "item", item } } });
        level.bubbles.Add(new BubbleTypeBubbleDataPair { bubbleType = 33, bubbleData = new Dictionary<string, object>() });
        level.bubbles.Add(new BubbleTypeBubbleDataPair { bubbleType = 2, bubbleData = new Dictionary<string, object> { { "item", "Acorn" } } });
        Assert.Equal(new[] { "Acorn x3", "Berry x1", "RainbowChest x1" },
            FlatLevelData.GetLevelCollectObjectives(level).Select(o => o.stringId + " x" + o.totalQuantity));
    }
}
