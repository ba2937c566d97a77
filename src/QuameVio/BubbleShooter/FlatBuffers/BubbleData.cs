// Written in the FlatBuffers compiler's generated style from LevelData.fbs; keep the two in step.
namespace QuameVio.BubbleShooter.FlatBuffers
{
using global::Google.FlatBuffers;

/// <summary>
/// A view over one table inside a ByteBuffer: it holds only the buffer and a position, so copying
/// the struct copies the view, not the data.
/// </summary>
public struct BubbleData : IFlatbufferObject
{
  /// <summary>
  /// One placed bubble: its type, cell, colours and the per-type settings; absent fields read as 0, false or null.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  /// <summary>
  /// Points the view at the table that starts at position _i in _bb; a view must be assigned this
  /// way before any getter is read.
  /// </summary>
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  /// <summary>
  /// Returns the struct by value, so the caller gets a copy of the view positioned at the new
  /// table.
  /// </summary>
  public BubbleData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Each getter asks the table's vtable for its field's slot; field n is at vtable offset 4 + 2n,
  /// so BubbleType (field 0) is at 4 and Col (field 1) is at 6. A result of 0 means the field was
  /// not stored, and the getter returns the default.
  /// </summary>
  public short BubbleType { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short Col { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short Row { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short ColorMask { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short SecondaryColor { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  /// <summary>
  /// A bool is stored as one byte, and any nonzero byte reads as true.
  /// </summary>
  public bool IsRandomizable { get { int o = __p.__offset(14); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool SecondaryIsRandomizable { get { int o = __p.__offset(16); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public short RandomType { get { int o = __p.__offset(18); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short SecondaryRandomType { get { int o = __p.__offset(20); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public bool IsRandomComplement { get { int o = __p.__offset(22); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool SecondaryIsRandomComplement { get { int o = __p.__offset(24); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public short RandomComplimentMethod { get { int o = __p.__offset(26); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short SecondaryRandomComplimentMethod { get { int o = __p.__offset(28); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short WofLetter { get { int o = __p.__offset(30); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public bool WofWrongLetter { get { int o = __p.__offset(32); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public short WofRandomLetterIndex { get { int o = __p.__offset(34); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short Amount { get { int o = __p.__offset(36); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short State { get { int o = __p.__offset(38); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public bool IsOn { get { int o = __p.__offset(40); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public short Direction { get { int o = __p.__offset(42); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short Layer { get { int o = __p.__offset(44); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  public short Lives { get { int o = __p.__offset(46); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  /// <summary>
  /// Item is stored as an offset to a string (field 22, vtable offset 48), and it reads as null
  /// when absent.
  /// </summary>
  public string Item { get { int o = __p.__offset(48); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public short Radius { get { int o = __p.__offset(50); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }
  /// <summary>
  /// LillyPadOrientation is field 24 at offset 4 + 48 = 52, the last of the 25 slots.
  /// </summary>
  public short LillyPadOrientation { get { int o = __p.__offset(52); return o != 0 ? __p.bb.GetShort(o + __p.bb_pos) : (short)0; } }

  /// <summary>
  /// Opens a table with 25 field slots, one for each Add method's index 0 through 24; the index
  /// passed to each Add must match the getter's vtable offset.
  /// </summary>
  public static void StartBubbleData(FlatBufferBuilder builder) { builder.StartTable(25); }
  /// <summary>
  /// The third argument is the field's default, and by default the builder writes nothing when the
  /// value equals it; the reader then finds offset 0 and returns that same default.
  /// </summary>
  public static void AddBubbleType(FlatBufferBuilder builder, short bubbleType) { builder.AddShort(0, bubbleType, 0); }
  public static void AddCol(FlatBufferBuilder builder, short col) { builder.AddShort(1, col, 0); }
  public static void AddRow(FlatBufferBuilder builder, short row) { builder.AddShort(2, row, 0); }
  public static void AddColorMask(FlatBufferBuilder builder, short colorMask) { builder.AddShort(3, colorMask, 0); }
  public static void AddSecondaryColor(FlatBufferBuilder builder, short secondaryColor) { builder.AddShort(4, secondaryColor, 0); }
  public static void AddIsRandomizable(FlatBufferBuilder builder, bool isRandomizable) { builder.AddBool(5, isRandomizable, false); }
  public static void AddSecondaryIsRandomizable(FlatBufferBuilder builder, bool secondaryIsRandomizable) { builder.AddBool(6, secondaryIsRandomizable, false); }
  public static void AddRandomType(FlatBufferBuilder builder, short randomType) { builder.AddShort(7, randomType, 0); }
  public static void AddSecondaryRandomType(FlatBufferBuilder builder, short secondaryRandomType) { builder.AddShort(8, secondaryRandomType, 0); }
  public static void AddIsRandomComplement(FlatBufferBuilder builder, bool isRandomComplement) { builder.AddBool(9, isRandomComplement, false); }
  public static void AddSecondaryIsRandomComplement(FlatBufferBuilder builder, bool secondaryIsRandomComplement) { builder.AddBool(10, secondaryIsRandomComplement, false); }
  public static void AddRandomComplimentMethod(FlatBufferBuilder builder, short randomComplimentMethod) { builder.AddShort(11, randomComplimentMethod, 0); }
  public static void AddSecondaryRandomComplimentMethod(FlatBufferBuilder builder, short secondaryRandomComplimentMethod) { builder.AddShort(12, secondaryRandomComplimentMethod, 0); }
  public static void AddWofLetter(FlatBufferBuilder builder, short wofLetter) { builder.AddShort(13, wofLetter, 0); }
  public static void AddWofWrongLetter(FlatBufferBuilder builder, bool wofWrongLetter) { builder.AddBool(14, wofWrongLetter, false); }
  public static void AddWofRandomLetterIndex(FlatBufferBuilder builder, short wofRandomLetterIndex) { builder.AddShort(15, wofRandomLetterIndex, 0); }
  public static void AddAmount(FlatBufferBuilder builder, short amount) { builder.AddShort(16, amount, 0); }
  public static void AddState(FlatBufferBuilder builder, short state) { builder.AddShort(17, state, 0); }
  public static void AddIsOn(FlatBufferBuilder builder, bool isOn) { builder.AddBool(18, isOn, false); }
  public static void AddDirection(FlatBufferBuilder builder, short direction) { builder.AddShort(19, direction, 0); }
  public static void AddLayer(FlatBufferBuilder builder, short layer) { builder.AddShort(20, layer, 0); }
  public static void AddLives(FlatBufferBuilder builder, short lives) { builder.AddShort(21, lives, 0); }
  /// <summary>
  /// The string must already be built with the builder, before StartBubbleData, because no other
  /// object can be created while a table is open.
  /// </summary>
  public static void AddItem(FlatBufferBuilder builder, StringOffset itemOffset) { builder.AddOffset(22, itemOffset.Value, 0); }
  public static void AddRadius(FlatBufferBuilder builder, short radius) { builder.AddShort(23, radius, 0); }
  public static void AddLillyPadOrientation(FlatBufferBuilder builder, short lillyPadOrientation) { builder.AddShort(24, lillyPadOrientation, 0); }
  public static Offset<QuameVio.BubbleShooter.FlatBuffers.BubbleData> EndBubbleData(FlatBufferBuilder builder) {
    // EndTable writes the vtable and closes the table, and the offset it returns is what a parent
    // vector or table stores to refer to this bubble.
    int o = builder.EndTable();
    return new Offset<QuameVio.BubbleShooter.FlatBuffers.BubbleData>(o);
  }
};


}
