// Written in the FlatBuffers compiler's generated style from LevelData.fbs; keep the two in step.
namespace QuameVio.BubbleShooter.FlatBuffers
{
using global::Google.FlatBuffers;

/// <summary>
/// A table view like LevelData, reached through LevelData.SmurfData. Its fields are likewise
/// optional, found through the vtable, and read as null or 0 when missing.
/// </summary>
public struct SmurfLevelData : IFlatbufferObject
{
  /// <summary>
  /// The level's character settings: super type and colour, meter goals, location and the boss's counter-attacks.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public SmurfLevelData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// A missing string reads as null.
  /// </summary>
  public string SuperType { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public string SuperColor { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// Both counts are written only when non-zero; a missing count reads as 0.
  /// </summary>
  public int SuperBubblesRequired { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int FreezeBallsRequired { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public string Location { get { int o = __p.__offset(12); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// Counter-attacks are inline structs 26 bytes apart with no __indirect. The stride must match
  /// the element size of 26 in StartBossCounterAttacksVector.
  /// </summary>
  public QuameVio.BubbleShooter.FlatBuffers.BossCounterAttack? BossCounterAttacks(int j) { int o = __p.__offset(14); return o != 0 ? (QuameVio.BubbleShooter.FlatBuffers.BossCounterAttack?)(new QuameVio.BubbleShooter.FlatBuffers.BossCounterAttack()).__assign(__p.__vector(o) + j * 26, __p.bb) : null; }
  public int BossCounterAttacksLength { get { int o = __p.__offset(14); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// The strings and the counter-attack vector must be created before this call, since it opens the
  /// table itself. Fields are added from index 5 down to 0; the order does not change what readers
  /// see because the vtable records each field's position. An offset of 0, or a count of 0, equals
  /// its default and is not written, so that field reads back as null or 0.
  /// </summary>
  public static Offset<QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData> CreateSmurfLevelData(FlatBufferBuilder builder, StringOffset superTypeOffset, StringOffset superColorOffset, int superBubblesRequired, int freezeBallsRequired, StringOffset locationOffset, VectorOffset bossCounterAttacksOffset) {
    builder.StartTable(6);
    SmurfLevelData.AddBossCounterAttacks(builder, bossCounterAttacksOffset);
    SmurfLevelData.AddLocation(builder, locationOffset);
    SmurfLevelData.AddFreezeBallsRequired(builder, freezeBallsRequired);
    SmurfLevelData.AddSuperBubblesRequired(builder, superBubblesRequired);
    SmurfLevelData.AddSuperColor(builder, superColorOffset);
    SmurfLevelData.AddSuperType(builder, superTypeOffset);
    return SmurfLevelData.EndSmurfLevelData(builder);
  }

  /// <summary>
  /// The 6 is the field count. Index i maps to vtable slot 4 + 2i; for example, AddLocation uses
  /// index 4, so 4 + 8 = 12, which Location reads.
  /// </summary>
  public static void StartSmurfLevelData(FlatBufferBuilder builder) { builder.StartTable(6); }
  public static void AddSuperType(FlatBufferBuilder builder, StringOffset superTypeOffset) { builder.AddOffset(0, superTypeOffset.Value, 0); }
  public static void AddSuperColor(FlatBufferBuilder builder, StringOffset superColorOffset) { builder.AddOffset(1, superColorOffset.Value, 0); }
  public static void AddSuperBubblesRequired(FlatBufferBuilder builder, int superBubblesRequired) { builder.AddInt(2, superBubblesRequired, 0); }
  public static void AddFreezeBallsRequired(FlatBufferBuilder builder, int freezeBallsRequired) { builder.AddInt(3, freezeBallsRequired, 0); }
  public static void AddLocation(FlatBufferBuilder builder, StringOffset locationOffset) { builder.AddOffset(4, locationOffset.Value, 0); }
  public static void AddBossCounterAttacks(FlatBufferBuilder builder, VectorOffset bossCounterAttacksOffset) { builder.AddOffset(5, bossCounterAttacksOffset.Value, 0); }
  /// <summary>
  /// Elements are 26 bytes with 2-byte alignment. The caller writes them in reverse order, calls
  /// EndVector, and passes the result to AddBossCounterAttacks before the table is started.
  /// </summary>
  public static void StartBossCounterAttacksVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(26, numElems, 2); }
  /// <summary>
  /// The returned offset is what LevelData.AddSmurfData expects, so it must be built before
  /// StartLevelData.
  /// </summary>
  public static Offset<QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData> EndSmurfLevelData(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<QuameVio.BubbleShooter.FlatBuffers.SmurfLevelData>(o);
  }
};


}
