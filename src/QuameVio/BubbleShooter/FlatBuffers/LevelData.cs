// Written in the FlatBuffers compiler's generated style from LevelData.fbs; keep the two in step.
namespace QuameVio.BubbleShooter.FlatBuffers
{
using global::Google.FlatBuffers;

/// <summary>
/// Views a table by position only: each field is found through the table's vtable, so any field may
/// be missing, and then scalar reads give 0, strings and the nested table give null and vector
/// lengths give 0.
/// </summary>
public struct LevelData : IFlatbufferObject
{
  /// <summary>
  /// The root table of a level buffer; GetRootAsLevelData finds it through the root offset that Finish wrote.
  /// </summary>
  private Table __p;
  /// <summary>
  /// The buffer is shared with every view handed out by this table, including the nested and vector
  /// element views.
  /// </summary>
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static LevelData GetRootAsLevelData(ByteBuffer _bb) { return GetRootAsLevelData(_bb, new LevelData()); }
  /// <summary>
  /// The int at the buffer's current Position is an offset relative to that Position. For example,
  /// with Position 0 and the int 12 stored there, the table is bound at byte 12.
  /// </summary>
  public static LevelData GetRootAsLevelData(ByteBuffer _bb, LevelData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public LevelData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// __offset takes the vtable slot 4 + 2 × field index (here field 0) and returns 0 when the field
  /// was not written. The nested table is reached through __indirect, which follows the offset
  /// stored in the field.
  /// </summary>
  public QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData? SmurfData { get { int o = __p.__offset(4); return o != 0 ? (QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData?)(new QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public string GameMode { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public string Version { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// With default 0 the builder skips writing the field, so a row count of 0 and a missing one read
  /// the same.
  /// </summary>
  public short RowCount { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  /// <summary>
  /// Bubbles is a vector of offsets to tables. Element j is the 4-byte offset at __vector(o) + j ×
  /// 4, which __indirect then follows. j is expected to lie from 0 to BubblesLength - 1, and the
  /// accessor does not check it.
  /// </summary>
  public QuameVio.BubbleShooter.FlatBuffers.BubbleData? Bubbles(int j) { int o = __p.__offset(12); return o != 0 ? (QuameVio.BubbleShooter.FlatBuffers.BubbleData?)(new QuameVio.BubbleShooter.FlatBuffers.BubbleData()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int BubblesLength { get { int o = __p.__offset(12); return o != 0 ? __p.__vector_len(o) : 0; } }
  public short BubbleCount { get { int o = __p.__offset(14); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  /// <summary>
  /// Colour weights are stored inline, so there is no __indirect. The stride of 8 must match the
  /// size that CreateColorWeight reserves with Prep(4, 8).
  /// </summary>
  public QuameVio.BubbleShooter.FlatBuffers.ColorWeight? ColorWeights(int j) { int o = __p.__offset(16); return o != 0 ? (QuameVio.BubbleShooter.FlatBuffers.ColorWeight?)(new QuameVio.BubbleShooter.FlatBuffers.ColorWeight()).__assign(__p.__vector(o) + j * 8, __p.bb) : null; }
  public int ColorWeightsLength { get { int o = __p.__offset(16); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// When the vector is missing, any j reads as 0.
  /// </summary>
  public short StartingBubbles(int j) { int o = __p.__offset(18); return o != 0 ? __p.bb.GetShort(__p.__vector(o) + j * 2) : (short)0; }
  public int StartingBubblesLength { get { int o = __p.__offset(18); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// The stride of 28 must match ColorRandomizer's 28-byte layout and the element size given to
  /// StartColorRandomizersVector.
  /// </summary>
  public QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer? ColorRandomizers(int j) { int o = __p.__offset(20); return o != 0 ? (QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer?)(new QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer()).__assign(__p.__vector(o) + j * 28, __p.bb) : null; }
  public int ColorRandomizersLength { get { int o = __p.__offset(20); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// The star scores share the same default rule: 0 is not written and reads back as 0.
  /// </summary>
  public int StarScore1 { get { int o = __p.__offset(22); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int StarScore2 { get { int o = __p.__offset(24); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int StarScore3 { get { int o = __p.__offset(26); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public short TargetWinRate { get { int o = __p.__offset(28); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }

  /// <summary>
  /// The 13 is the field count. Each Add method's index i maps to vtable slot 4 + 2i, which the
  /// readers above use. For example, AddTargetWinRate uses index 12, so 4 + 24 = 28, matching
  /// TargetWinRate's __offset(28).
  /// </summary>
  public static void StartLevelData(FlatBufferBuilder builder) { builder.StartTable(13); }
  /// <summary>
  /// The strings, nested table and vectors must be built before StartLevelData, because the builder
  /// cannot build another object while a table is open.
  /// </summary>
  public static void AddSmurfData(FlatBufferBuilder builder, Offset<QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData> smurfDataOffset) { builder.AddOffset(0, smurfDataOffset.Value, 0); }
  public static void AddGameMode(FlatBufferBuilder builder, StringOffset gameModeOffset) { builder.AddOffset(1, gameModeOffset.Value, 0); }
  public static void AddVersion(FlatBufferBuilder builder, StringOffset versionOffset) { builder.AddOffset(2, versionOffset.Value, 0); }
  public static void AddRowCount(FlatBufferBuilder builder, short rowCount) { builder.AddShort(3, rowCount, 0); }
  public static void AddBubbles(FlatBufferBuilder builder, VectorOffset bubblesOffset) { builder.AddOffset(4, bubblesOffset.Value, 0); }
  /// <summary>
  /// Offsets are added from last to first because the builder writes back to front, which leaves
  /// data[0] first in the vector. An empty array gives a vector of length 0.
  /// </summary>
  public static VectorOffset CreateBubblesVector(FlatBufferBuilder builder, Offset<QuameVio.BubbleShooter.FlatBuffers.BubbleData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartBubblesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddBubbleCount(FlatBufferBuilder builder, short bubbleCount) { builder.AddShort(5, bubbleCount, 0); }
  public static void AddColorWeights(FlatBufferBuilder builder, VectorOffset colorWeightsOffset) { builder.AddOffset(6, colorWeightsOffset.Value, 0); }
  /// <summary>
  /// The struct vectors have no Create helper. The caller calls this method, writes each element
  /// with CreateColorWeight in reverse order, calls EndVector, and passes the result to
  /// AddColorWeights.
  /// </summary>
  public static void StartColorWeightsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(8, numElems, 4); }
  public static void AddStartingBubbles(FlatBufferBuilder builder, VectorOffset startingBubblesOffset) { builder.AddOffset(7, startingBubblesOffset.Value, 0); }
  /// <summary>
  /// Elements are 2-byte shorts with 2-byte alignment. Add them in reverse order before calling
  /// EndVector.
  /// </summary>
  public static void StartStartingBubblesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(2, numElems, 2); }
  public static void AddColorRandomizers(FlatBufferBuilder builder, VectorOffset colorRandomizersOffset) { builder.AddOffset(8, colorRandomizersOffset.Value, 0); }
  /// <summary>
  /// Elements are 28 bytes with 4-byte alignment, one ColorRandomizer.CreateColorRandomizer call
  /// each, written in reverse order.
  /// </summary>
  public static void StartColorRandomizersVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(28, numElems, 4); }
  public static void AddStarScore1(FlatBufferBuilder builder, int starScore1) { builder.AddInt(9, starScore1, 0); }
  public static void AddStarScore2(FlatBufferBuilder builder, int starScore2) { builder.AddInt(10, starScore2, 0); }
  public static void AddStarScore3(FlatBufferBuilder builder, int starScore3) { builder.AddInt(11, starScore3, 0); }
  public static void AddTargetWinRate(FlatBufferBuilder builder, short targetWinRate) { builder.AddShort(12, targetWinRate, 0); }
  /// <summary>
  /// EndTable writes the vtable. Pass the returned offset to the builder's Finish so that
  /// GetRootAsLevelData can find the root.
  /// </summary>
  public static Offset<QuameVio.BubbleShooter.FlatBuffers.LevelData> EndLevelData(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<QuameVio.BubbleShooter.FlatBuffers.LevelData>(o);
  }
};


}
