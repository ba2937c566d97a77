/*
 * Converts level data between an in-memory ILevelData and a FlatBuffers binary buffer. It loads
 * such buffers from a download-manager path, an absolute path, a Unity TextAsset or a raw byte
 * array, and every loader ends in TryLoad(byte[]), which wraps the root LevelData table in a
 * FlatLevelData. Serialisation goes through TryToBytes. It first builds every child object (Smurf
 * data, strings, and the bubble, colour-weight, starting-bubble and randomiser vectors) with the
 * helper methods, and only then opens the LevelData table, because a FlatBuffers builder cannot
 * create nested objects while a table is open. Each helper writes into the one FlatBufferBuilder
 * passed down from TryToBytes and returns an offset into it, so helpers are only meaningful
 * between creating the builder and calling Finish. Bubble entries are loose string-keyed
 * dictionaries that ConvertSingleBubbleData maps key by key onto BubbleData fields, narrowing
 * numeric values to short.
 */
using System;
using System.Collections.Generic;
using Google.FlatBuffers;
using UnityEngine;

public class FlatBuffersLoader : QuameVio.BubbleShooter.BaseLevelLoader
{
    public FlatBuffersLoader()
    {
    }

    /// <summary>
    /// These are fixed location strings for level files. The .bytes extension makes Unity import a
    /// file as a TextAsset whose bytes property holds the raw buffer, which is what
    /// TryLoad(TextAsset) reads.
    /// </summary>
    public override string DataPath { get { return "/Smurfs/Resources/LevelData/"; } }
    public override string ResourcesPath { get { return "LevelData/"; } }
    public override string FileExtension { get { return ".bytes"; } }

    /// <summary>
    /// Nothing is written here beyond this log call; serialised bytes are produced only by
    /// TryToBytes.
    /// </summary>
    public override void Save(string filePath, QuameVio.BubbleShooter.ILevelData levelData)
    {
        LogIt.Error(this, "Only supported in the Editor");
    }

    public override bool TryLoadFromDownloadManager(string filename, out QuameVio.BubbleShooter.ILevelData levelData)
    {
        // The name is run through CorrectFileExtension before lookup, so the download manager is
        // asked for the corrected name. A local path that is empty or names no file makes
        // TryLoadFromAbsolutePath return false.
        var correctedFilename = CorrectFileExtension(filename);
        var localPath = QuameVio.ServerService.DownloadManager.Instance.GetLocalPath(correctedFilename);

        LogIt.Garth(this, "TryLoadFromDownloadManager("+filename+", out ILevelData) has correctedFilename "+correctedFilename+" and localPath "+localPath);
        return TryLoadFromAbsolutePath(localPath,out levelData);
    }

    public override bool TryLoadFromAbsolutePath(string absolutePath, out QuameVio.BubbleShooter.ILevelData levelData)
    {
        // A null or empty path, or one naming no existing file, gives false and a null levelData
        // instead of an exception.
        if (string.IsNullOrEmpty(absolutePath) ||
            !System.IO.File.Exists(absolutePath))
        {
            levelData = null;
            return false;
        }
        
        // The whole file is read in one call. Read errors are not caught here, whereas parse
        // errors are absorbed inside TryLoad(byte[]).
        var fileBytes = System.IO.File.ReadAllBytes(absolutePath);
        return TryLoad(fileBytes, out levelData);

    }

    /// <summary>
    /// Builds the whole level as one finished FlatBuffers buffer and returns a sized copy of it. It
    /// returns false with null bytes when levelData is null or when the builder yields no bytes.
    /// </summary>
    public override bool TryToBytes(QuameVio.BubbleShooter.ILevelData levelData, out byte[] bytes)
    {
        if (levelData == null)
        {
            LogIt.Error(this, "null levelData");
            bytes = null;
            return false;
        }

        
        // 1024 is only the starting capacity; the builder grows its buffer as data is added.
        var builder = new FlatBufferBuilder(1024);

        // Built first because it nests its own strings and a counter-attack vector, all of which
        // must exist before StartLevelData is called below.
        var smurfsData = CreateSmurfsData(levelData, builder);

        // Kept nullable so that a null or empty game mode leaves the field out of the table,
        // rather than storing an empty string.
        StringOffset? gameMode = null;

        if (!string.IsNullOrEmpty(levelData.GameMode))
        {
            var modeStr = levelData.GameMode;
            gameMode = builder.CreateString(modeStr);
        }

        StringOffset? version = null;
        
        // Only null is tested here, so an empty version string is still created and written.
        if (levelData.version != null)
        {
            version = builder.CreateString(levelData.version);
        }
		
		var temprowCount = levelData.rowCount;
				
		//RowCount is also used on the server side. TryParse can fail and return 0.  This is not desirable.
		if(temprowCount < 1)
		{
			// For example, a rowCount of 0 or -3 is stored as 20, while any value from 1 up passes
			// through to the short cast unchanged.
			temprowCount = 20;
		}
		
		var rowCount = (short)temprowCount;
        // All child vectors are created here, before StartLevelData, because their offsets must
        // already exist when the table's fields are added.
        var bubbles = CreateBubbleDataVector(levelData.bubbles, builder);
        var colorWeights = CreateColorWeightsVector(levelData, builder);
        var startingBubbles = CreateStartingBubblesVector(levelData, builder);
        var colorRandomizers = CreateColorRandomizers(levelData, builder);


        // Between StartLevelData and EndLevelData only scalars and previously created offsets may
        // be added. Creating a string or vector inside this span makes the builder throw for
        // nested serialization.
        QuameVio.BubbleShooter.FlatBuffers.LevelData.StartLevelData(builder);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddSmurfData(builder, smurfsData);
        if (gameMode.HasValue)
            QuameVio.BubbleShooter.FlatBuffers.LevelData.AddGameMode(builder, gameMode.Value);
        if (version.HasValue)
            QuameVio.BubbleShooter.FlatBuffers.LevelData.AddVersion(builder, version.Value);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddRowCount(builder, rowCount);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddBubbles(builder, bubbles);
        // bubbleCount is written as stored. It does not depend on how many entries the bubbles
        // vector ended up with, and CreateBubbleDataVector can skip some.
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddBubbleCount(builder, levelData.bubbleCount);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddColorWeights(builder, colorWeights);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddStartingBubbles(builder, startingBubbles);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddColorRandomizers(builder, colorRandomizers);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddStarScore1(builder, levelData.starScore1);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddStarScore2(builder, levelData.starScore2);
        QuameVio.BubbleShooter.FlatBuffers.LevelData.AddStarScore3(builder, levelData.starScore3);
		
		//The Target win rate is important.  TryParse can fail and return 0 which is not desirable.
		var clampWinRate = levelData.targetWinRate;
		
		// Values from 0 through 100 inclusive are kept. Anything else, for example 150 or -5, is
		// stored as 50.
		if(clampWinRate < 0 || clampWinRate > 100)
		{
			clampWinRate = 50;
		}
		
		QuameVio.BubbleShooter.FlatBuffers.LevelData.AddTargetWinRate(builder, (short)clampWinRate);
		

        var levelDataOffset = QuameVio.BubbleShooter.FlatBuffers.LevelData.EndLevelData(builder);
        
        // Finish writes the root offset, so that GetRootAsLevelData in TryLoad can find this table
        // when the bytes are read back.
        builder.Finish(levelDataOffset.Value);

        // The builder fills its buffer from the end backwards, and SizedByteArray copies out only
        // the used part as a new array.
        bytes = builder.SizedByteArray();

        if (bytes == null || bytes.Length <= 0)
        {
            LogIt.Error(this, "bytes has Length: " + (bytes != null ? bytes.Length.ToString() : "null"));
            bytes = null;
            return false;
        }

        return true;
    }

    public override bool TryLoad(TextAsset levelTextAsset, out QuameVio.BubbleShooter.ILevelData levelData)
    {
        // A null asset gives false. Otherwise the asset's bytes follow the same path as bytes read
        // from a file.
        if (levelTextAsset == null)
        {
            levelData = null;
            return false;
        }

        return TryLoad(levelTextAsset.bytes, out levelData);
    }

    public override bool TryLoad(byte[] bytes, out QuameVio.BubbleShooter.ILevelData levelData)
    {
        // The ByteBuffer wraps the array without parsing it. An empty array is rejected before any
        // read is attempted.
        var buf = new ByteBuffer(bytes);
        
        if (buf.Length <= 0)
        {
            LogIt.Error(this, "buf has Length " + buf.Length);
            levelData = null;
            return false;
        }

        try
        {
            // GetRootAsLevelData reads the root offset written by Finish. Any exception while
            // locating the root or constructing FlatLevelData is swallowed and reported as false
            // with a null levelData.
            var fb = QuameVio.BubbleShooter.FlatBuffers.LevelData.GetRootAsLevelData(buf);

            levelData = new FlatLevelData(fb);
            return true;
        }
        catch (Exception)
        {
            levelData = null;
            return false;
        }
    }

    /// <summary>
    /// Writes one ColorRandomizer struct per entry inline in the vector. A null level, a null array
    /// or an empty array still yields a valid zero-length vector, so the LevelData field always has
    /// an offset to point at.
    /// </summary>
    VectorOffset CreateColorRandomizers(QuameVio.BubbleShooter.ILevelData levelData, FlatBufferBuilder builder)
    {
        if (levelData == null ||
            levelData.colorRandomizers == null ||
            levelData.colorRandomizers.Length <= 0)
        {
            QuameVio.BubbleShooter.FlatBuffers.LevelData.StartColorRandomizersVector(builder, 0);
            return builder.EndVector();
        }

        QuameVio.BubbleShooter.FlatBuffers.LevelData.StartColorRandomizersVector(builder, levelData.colorRandomizers.Length);

        // The builder writes from the end of its buffer, so walking the array backwards leaves
        // element 0 first when the vector is read. With three randomisers, index 2 is written
        // first and index 0 last.
        for (var i = levelData.colorRandomizers.Length-1; i >= 0; i--)
        {
            var colorRand = levelData.colorRandomizers[i];
            // The two enum-valued settings are narrowed to short, and the six colour weights are
            // passed through as they are.
            QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer.CreateColorRandomizer(builder,
                (short)colorRand.randomType,
                (short)colorRand.randomMethod,
                colorRand.blueRandomWeight,
                colorRand.redRandomWeight,
                colorRand.greenRandomWeight,
                colorRand.yellowRandomWeight,
                colorRand.purpleRandomWeight,
                colorRand.tealRandomWeight);
        }
        return builder.EndVector();
    }

    /// <summary>
    /// Stores each starting-bubble entry as a short, narrowed by cast. The loop runs backwards like
    /// the other vectors, so the list order is kept when the vector is read.
    /// </summary>
    VectorOffset CreateStartingBubblesVector(QuameVio.BubbleShooter.ILevelData levelData, FlatBufferBuilder builder)
    {
        if (levelData == null ||
            levelData.startingBubbles == null ||
            levelData.startingBubbles.Count <= 0)
        {
            QuameVio.BubbleShooter.FlatBuffers.LevelData.StartStartingBubblesVector(builder, 0);
            return builder.EndVector();
        }

        QuameVio.BubbleShooter.FlatBuffers.LevelData.StartStartingBubblesVector(builder, levelData.startingBubbles.Count);

        for (var i = levelData.startingBubbles.Count-1; i >= 0; --i)
        {
            var mask = levelData.startingBubbles[i];
            builder.AddShort((short)mask);
        }

        return builder.EndVector();
    }

    /// <summary>
    /// Stores each colour weight as a ColorWeight struct, pairing the colour (narrowed to short)
    /// with its weight. A missing or empty array gives a zero-length vector.
    /// </summary>
    VectorOffset CreateColorWeightsVector(QuameVio.BubbleShooter.ILevelData levelData, FlatBufferBuilder builder)
    {
        if (levelData == null ||
            levelData.colorWeights == null ||
            levelData.colorWeights.Length <= 0)
        {
            QuameVio.BubbleShooter.FlatBuffers.LevelData.StartColorWeightsVector(builder, 0);
            return builder.EndVector();
        }

        QuameVio.BubbleShooter.FlatBuffers.LevelData.StartColorWeightsVector(builder, levelData.colorWeights.Length);

        for (var i = levelData.colorWeights.Length-1; i >= 0; i--)
        {
            var colorWeight = levelData.colorWeights[i];
            QuameVio.BubbleShooter.FlatBuffers.ColorWeight.CreateColorWeight(builder, (short)colorWeight.color, colorWeight.weight);
        }

        return builder.EndVector();
    }

    /// <summary>
    /// Builds one BubbleData table per entry, then a vector of offsets to those tables. Each table
    /// must be closed before the next one starts, so every ConvertSingleBubbleData call finishes
    /// inside the loop and the vector is created only after it. A null list gives an empty vector;
    /// an empty list reaches CreateBubblesVector with an empty array.
    /// </summary>
    VectorOffset CreateBubbleDataVector(List<BubbleTypeBubbleDataPair> levelBubbles, FlatBufferBuilder builder)
    {
        if (levelBubbles == null)
        {
            QuameVio.BubbleShooter.FlatBuffers.LevelData.StartBubblesVector(builder, 0);
            return builder.EndVector();
        }
        
        var bubbles = new List<Offset<QuameVio.BubbleShooter.FlatBuffers.BubbleData>>();

        // Iterates from the first bubble: CreateBubblesVector keeps the array's order, so the
        // bubbles read back in the order they were given.
        for (var i = 0; i < levelBubbles.Count; i++)
        {
            var levelBubble = levelBubbles[i];
            short fbBubType = 0;

            try
            {
                // The checked cast turns an out-of-range bubble type into an OverflowException.
                // For example, 40000 does not fit in a short (maximum 32767), so that bubble is
                // logged and left out, and the vector ends up one entry shorter than the input
                // list.
                fbBubType = checked((short)levelBubble.bubbleType);
            }
            catch (Exception checkEx)
            {

                LogIt.Error(this, "Received checkEx " + checkEx + ": " + checkEx.Message);
                
                continue;
            }

            var offset = ConvertSingleBubbleData(levelBubble.bubbleData, fbBubType, builder);
            bubbles.Add(offset);
        }
        
        var bubbleByteVectorOffset = QuameVio.BubbleShooter.FlatBuffers.LevelData.CreateBubblesVector(builder, bubbles.ToArray());
        return bubbleByteVectorOffset;
    }

    /// <summary>
    /// Turns one bubble's key/value dictionary into a BubbleData table. Numeric values may arrive
    /// boxed as int, long, short or an enum, depending on the key. Each one is unboxed to its exact
    /// type before narrowing, because a boxed int cannot be unboxed straight to short. Keys that
    /// are not recognised are logged and dropped.
    /// </summary>
    Offset<QuameVio.BubbleShooter.FlatBuffers.BubbleData> ConvertSingleBubbleData(Dictionary<string, object> bubbleData, short bubbleType, FlatBufferBuilder builder)
    {
        object val;

        // The item string must be created before StartBubbleData, because strings cannot be built
        // while a table is open. When both item and npcId are present, item is used and the npcId
        // text is never stored.
        StringOffset? item = null;
        if (bubbleData.TryGetValue("item", out val))
        {
            var itemStr = (string)val;
            item = builder.CreateString(itemStr);
        }
        else if (bubbleData.TryGetValue("npcId", out val))
        {
            var npcIdStr = (string)val;
            item = builder.CreateString(npcIdStr);
        }

        QuameVio.BubbleShooter.FlatBuffers.BubbleData.StartBubbleData(builder);
        QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddBubbleType(builder, bubbleType);

        // Keys are handled in the dictionary's enumeration order. For most numeric keys an
        // unexpected value type is logged and the field is written as 0.
        foreach (var kvp in bubbleData)
        {
            switch (kvp.Key)
            {
                case "col":
                    short col = 0;
                    if (kvp.Value is int)
                    {
                        // Outside a checked context this narrowing keeps only the low 16 bits, so
                        // a col of 70000 would be stored as 4464.
                        col = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        col = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddCol(builder, col);
                    break;

                case "row":
                    short row = 0;
                    if (kvp.Value is int)
                    {
                        row = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        row = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddRow(builder, row);
                    break;
                // LeftColor and colorMask both fill the ColorMask field. A BubbleColorMask value
                // is unboxed as the enum, then converted to int and then to short.
                case "LeftColor":
                case "colorMask":
                    short colorMask = 0;
                    if (kvp.Value is int)
                    {
                        colorMask = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        colorMask = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is QuameVio.BubbleShooter.BubbleColorMask)
                    {
                        colorMask = (short)(QuameVio.BubbleShooter.BubbleColorMask)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        colorMask = (short)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddColorMask(builder, colorMask);
                    break;
                // RightColor is the only key that fills SecondaryColor. It accepts the same four
                // value types as the primary mask.
                case "RightColor":
                    short rightColorMask = 0;
                    if (kvp.Value is int)
                    {
                        rightColorMask = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        rightColorMask = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        rightColorMask = (short)kvp.Value;
                    }
                    else if (kvp.Value is QuameVio.BubbleShooter.BubbleColorMask)
                    {
                        rightColorMask = (short)(QuameVio.BubbleShooter.BubbleColorMask)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddSecondaryColor(builder, rightColorMask);
                    break;

                // These keys are unboxed straight to bool, so each must hold a boxed bool; any
                // other type throws InvalidCastException, which nothing in TryToBytes catches.
                case "isRandomizable":
                case "isLeftRandomizable":
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddIsRandomizable(builder, (bool)kvp.Value);
                    break;

                case "isRightRandomizable":
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddSecondaryIsRandomizable(builder, (bool)kvp.Value);
                    break;

                // The plain and left variants share the primary RandomType field, and
                // rightRandomType below fills the secondary one.
                case "randomType":
                case "leftRandomType":
                    short randomType = 0;
                    if (kvp.Value is int)
                    {
                        randomType = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        randomType = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is RandomType)
                    {
                        randomType = (short)(RandomType)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        randomType = (short)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddRandomType(builder, randomType);
                    break;

                case "rightRandomType":
                    short rightRandomType = 0;
                    if (kvp.Value is int)
                    {
                        rightRandomType = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        rightRandomType = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        rightRandomType = (short)kvp.Value;
                    }
                    else if (kvp.Value is RandomType)
                    {
                        rightRandomType = (short)(RandomType)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddSecondaryRandomType(builder, rightRandomType);
                    break;

                // Unboxed straight to bool, like the randomizable flags above.
                case "isRandomComplement":
                case "isLeftRandomComplement":
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddIsRandomComplement(builder, (bool)kvp.Value);
                    break;
                                
                case "isRightRandomComplement":
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddSecondaryIsRandomComplement(builder, (bool)kvp.Value);
                    break;

                // The plain and left variants write the primary complement method, and
                // rightRandomComplementMethod below writes the secondary field.
                case "randomComplementMethod":
                case "leftRandomComplementMethod":
                    short randomComplementMethod = 0;
                    if (kvp.Value is int)
                    {
                        randomComplementMethod = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        randomComplementMethod = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        randomComplementMethod = (short)kvp.Value;
                    }
                    else if (kvp.Value is QuameVio.BubbleShooter.RandomComplementMethod)
                    {
                        randomComplementMethod = (short)(QuameVio.BubbleShooter.RandomComplementMethod)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddRandomComplimentMethod(builder, randomComplementMethod);
                    break;

                case "rightRandomComplementMethod":
                    short rightRandomComplementMethod = 0;
                    if (kvp.Value is int)
                    {
                        rightRandomComplementMethod = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        rightRandomComplementMethod = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        rightRandomComplementMethod = (short)kvp.Value;
                    }
                    else if (kvp.Value is QuameVio.BubbleShooter.RandomComplementMethod)
                    {
                        rightRandomComplementMethod = (short)(QuameVio.BubbleShooter.RandomComplementMethod)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this, kvp.Key + " had unexpected type " + kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddSecondaryRandomComplimentMethod(builder, rightRandomComplementMethod);
                    break;

                // Accepts only int or long; any other type is logged and stored as letter 0.
                case "wof_Letter":
                    short wofLetter = 0;
                    if (kvp.Value is int)
                    {
                        wofLetter = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        wofLetter = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this,kvp.Key+ " had unexpected type " +  kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddWofLetter(builder, wofLetter);
                    break;

                case "wof_wrongLetter":
                    // Unboxed straight to bool, so the value must be a boxed bool.
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddWofWrongLetter(builder, (bool)kvp.Value);
                    break;
                                
                case "wof_randomletterindex":
                    short wofRandomLetterIndex = 0;
                    if (kvp.Value is int)
                    {
                        wofRandomLetterIndex = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        wofRandomLetterIndex = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this,kvp.Key+ " had unexpected type " +  kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddWofRandomLetterIndex(builder, wofRandomLetterIndex);
                    break;

                // Unlike the other numeric keys, amount is unboxed directly to short, so it
                // accepts only a boxed short; an int value here throws InvalidCastException.
                case "amount":
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddAmount(builder, (short)kvp.Value);
                    break;
                                
                // Four different flag keys share the single IsOn field, and each must hold a boxed
                // bool.
                case "GhostVis":
                case "isOn":
                case "isCauldronActive":
                case "isMorphVariant":
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddIsOn(builder, (bool)kvp.Value);
                    break;
                                
                // direction and RotationIndex share the Direction field, which
                // wof_fireworkDirection further down also writes.
                case "direction":
                case "RotationIndex":
                    short direction = 0;
                    if (kvp.Value is int)
                    {
                        direction = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        direction = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this,kvp.Key+ " had unexpected type " +  kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddDirection(builder, direction);
                    break;
                                
                // BlastIndex and state share the State field, which primed and npcCenter below
                // also write.
                case "BlastIndex":
                case "state":
                    short state = 0;
                    if (kvp.Value is int)
                    {
                        state = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        state = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this,kvp.Key+ " had unexpected type " +  kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddState(builder, state);
                    break;

                case "primed":
                case "npcCenter":
                    short stateb = 0;
                    // true stores 1 in State and false stores 0.
                    if ((bool) kvp.Value)
                    {
                        stateb = 1;
                    }

                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddState(builder, stateb);
                    break;
                                
                case "layer":
                    short layer = 0;
                    if (kvp.Value is int)
                    {
                        layer = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        layer = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this,kvp.Key+ " had unexpected type " +  kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddLayer(builder, layer);
                    break;

                case "LivesLeft":
                    short lives = 0;
                    if (kvp.Value is int)
                    {
                        lives = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        lives = (short)(long)kvp.Value;
                    }
                    else
                    {
                        LogIt.Error(this,kvp.Key+ " had unexpected type " +  kvp.Value.GetType());
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddLives(builder, lives);
                    break;
                                
                case "wof_fireworkDirection":
                    var b = (bool) kvp.Value;
                    // The mapping is inverted: true is stored as direction 0 and false as 1.
                    short bl = (b? (short)0 : (short)1);
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddDirection(builder, bl);
                    break;

                case "item":
                case "npcId":
                    // The key itself adds nothing new. It only triggers adding the string offset
                    // that was created before the table was opened.
                    if (item.HasValue)
                    {
                        QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddItem(builder, item.Value);
                    }
                    break;

                // Here an unrecognised value type writes 0 without any log entry, unlike most of
                // the other numeric keys.
                case "CauldronRadius":
                    short radius = 0;
                    if (kvp.Value is int)
                    {
                        radius = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        radius = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        radius = (short)kvp.Value;
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddRadius(builder, radius);
                    break;

                // Also accepts the LillyPadOrientation enum. An unrecognised type silently writes
                // 0, as with CauldronRadius.
                case "LillyPadOrientation":
                    short lillyOrientation = 0;
                    if (kvp.Value is int)
                    {
                        lillyOrientation = (short)(int)kvp.Value;
                    }
                    else if (kvp.Value is long)
                    {
                        lillyOrientation = (short)(long)kvp.Value;
                    }
                    else if (kvp.Value is QuameVio.Smurfs.LillyPadOrientation)
                    {
                        lillyOrientation = (short)(QuameVio.Smurfs.LillyPadOrientation)kvp.Value;
                    }
                    else if (kvp.Value is short)
                    {
                        lillyOrientation = (short)kvp.Value;
                    }
                    QuameVio.BubbleShooter.FlatBuffers.BubbleData.AddLillyPadOrientation(builder, lillyOrientation);
                    break;
                default:
                    // Only a log entry is made, so the key's value is lost from the binary level.
                    LogIt.Error(this, "Unknown bubble data key "+ kvp.Key + " which has value "+ kvp.Value);
                    break;
            }
        }

        // Closes the table and returns its offset, which CreateBubbleDataVector collects for the
        // bubbles vector.
        return QuameVio.BubbleShooter.FlatBuffers.BubbleData.EndBubbleData(builder);

    }

    /// <summary>
    /// Builds the nested SmurfLevelData table. A null level yields an empty table with every field
    /// at its default. Null or empty strings are replaced by an empty string, so each string field
    /// always gets an offset; for example, a null Location is written as "". The three strings and
    /// the counter-attack vector are created before CreateSmurfLevelData builds the table in one
    /// call.
    /// </summary>
    static Offset<QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData> CreateSmurfsData(QuameVio.BubbleShooter.ILevelData level, FlatBufferBuilder builder)
    {
        if (level == null)
        {
            QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData.StartSmurfLevelData(builder);
            return QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData.EndSmurfLevelData(builder);
        }

        var superStr = !string.IsNullOrEmpty(level.SmurfsData.SuperType)
            ? level.SmurfsData.SuperType
            : string.Empty;
        StringOffset superStrOffset = builder.CreateString(superStr);

        var locationStr = !string.IsNullOrEmpty(level.SmurfsData.Location)
            ? level.SmurfsData.Location
            : string.Empty;
        StringOffset locationOffset = builder.CreateString(locationStr);

        var superColorStr = !string.IsNullOrEmpty(level.SmurfsData.SuperColor)
            ? level.SmurfsData.SuperColor
            : string.Empty;
        StringOffset superColorOffset = builder.CreateString(superColorStr);


        VectorOffset counterAttacksOffset = CreateBossCounterAttacks(level, builder);

        return QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData.CreateSmurfLevelData(builder,
            superStrOffset, superColorOffset, level.SmurfsData.SuperBubblesRequired,
            level.SmurfsData.FreezeBallsRequired, locationOffset, counterAttacksOffset);
    }

    /// <summary>
    /// Writes one BossCounterAttack struct per entry, carrying the enabled flag, percentages, nine
    /// weights and attack count. A null level, SmurfsData or array gives a zero-length vector.
    /// </summary>
    static VectorOffset CreateBossCounterAttacks(QuameVio.BubbleShooter.ILevelData levelData, FlatBufferBuilder builder)
    {
        if (levelData == null ||
            levelData.SmurfsData == null ||
            levelData.SmurfsData.BossCounterAttacks == null)
        {
            QuameVio.BubbleShooter.FlatBuffers.LevelData.StartBubblesVector(builder, 0);
            return builder.EndVector();
        }

        QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData.StartBossCounterAttacksVector(builder, levelData.SmurfsData.BossCounterAttacks.Length);

        // Walks backwards so that the first counter-attack in the array is the first element when
        // the vector is read.
        for (var i = levelData.SmurfsData.BossCounterAttacks.Length-1; i >= 0; i--)
        {
            var counterAttack = levelData.SmurfsData.BossCounterAttacks[i];
            QuameVio.BubbleShooter.FlatBuffers.BossCounterAttack.CreateBossCounterAttack(builder, counterAttack.enabled, counterAttack.healthPercent, counterAttack.coverPercent, counterAttack.redWeight, counterAttack.blueWeight, counterAttack.yellowWeight, counterAttack.greenWeight, counterAttack.tealWeight, counterAttack.purpleWeight, counterAttack.stoneWeight, counterAttack.chompyWeight, counterAttack.dragonFlyWeight, counterAttack.numberOfAttacks);
        }

        return builder.EndVector();
    }
}
