// Written in the FlatBuffers compiler's generated style from LevelData.fbs; keep the two in step.
namespace QuameVio.BubbleShooter.FlatBuffers
{
using global::Google.FlatBuffers;

public struct ColorWeight : IFlatbufferObject
{
  /// <summary>
  /// An 8-byte struct: the colour at offset 0, two pad bytes, the float weight at offset 4.
  /// </summary>
  private Struct __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Struct(_i, _bb); }
  public ColorWeight __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public short Color { get { return __p.bb.GetShort(__p.bb_pos + 0); } }
  public float Weight { get { return __p.bb.GetFloat(__p.bb_pos + 4); } }

  public static Offset<QuameVio.BubbleShooter.FlatBuffers.ColorWeight> CreateColorWeight(FlatBufferBuilder builder, short Color, float Weight) {
    builder.Prep(4, 8);
    builder.PutFloat(Weight);
    builder.Pad(2);
    builder.PutShort(Color);
    return new Offset<QuameVio.BubbleShooter.FlatBuffers.ColorWeight>(builder.Offset);
  }
};


}
