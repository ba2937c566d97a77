// Written in the FlatBuffers compiler's generated style from LevelData.fbs; keep the two in step.
namespace QuameVio.BubbleShooter.FlatBuffers
{
using global::Google.FlatBuffers;

/// <summary>
/// A value-type view holding only a buffer position. Each property reads straight from the buffer's
/// bytes, so the view sees whatever the buffer holds at that position.
/// </summary>
public struct ColorRandomizer : IFlatbufferObject
{
  /// <summary>
  /// A 28-byte struct: two shorts (random type, random method), then six int colour weights.
  /// </summary>
  private Struct __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Struct(_i, _bb); }
  /// <summary>
  /// In a struct, returning this gives a copy, so callers keep the returned value rather than rely
  /// on the original being rebound.
  /// </summary>
  public ColorRandomizer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// The offsets are fixed from the struct's start: the shorts sit at 0 and 2, then six 4-byte
  /// weights at 4 through 24, ending at byte 28.
  /// </summary>
  public short RandomType { get { return __p.bb.GetShort(__p.bb_pos + 0); } }
  public short RandomMethod { get { return __p.bb.GetShort(__p.bb_pos + 2); } }
  public int BlueRandomWeight { get { return __p.bb.GetInt(__p.bb_pos + 4); } }
  public int RedRandomWeight { get { return __p.bb.GetInt(__p.bb_pos + 8); } }
  public int GreenRandomWeight { get { return __p.bb.GetInt(__p.bb_pos + 12); } }
  public int YellowRandomWeight { get { return __p.bb.GetInt(__p.bb_pos + 16); } }
  public int PurpleRandomWeight { get { return __p.bb.GetInt(__p.bb_pos + 20); } }
  public int TealRandomWeight { get { return __p.bb.GetInt(__p.bb_pos + 24); } }

  /// <summary>
  /// The builder writes back to front, so the fields are put in reverse: Teal goes first and ends
  /// at offset 24, and RandomType goes last and lands at offset 0. Prep(4, 28) aligns to 4 bytes
  /// and reserves the 28. It is meant to be called inline while a LevelData colour randomizer
  /// vector is open.
  /// </summary>
  public static Offset<QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer> CreateColorRandomizer(FlatBufferBuilder builder, short RandomType, short RandomMethod, int BlueRandomWeight, int RedRandomWeight, int GreenRandomWeight, int YellowRandomWeight, int PurpleRandomWeight, int TealRandomWeight) {
    builder.Prep(4, 28);
    builder.PutInt(TealRandomWeight);
    builder.PutInt(PurpleRandomWeight);
    builder.PutInt(YellowRandomWeight);
    builder.PutInt(GreenRandomWeight);
    builder.PutInt(RedRandomWeight);
    builder.PutInt(BlueRandomWeight);
    builder.PutShort(RandomMethod);
    builder.PutShort(RandomType);
    return new Offset<QuameVio.BubbleShooter.FlatBuffers.ColorRandomizer>(builder.Offset);
  }
};


}
