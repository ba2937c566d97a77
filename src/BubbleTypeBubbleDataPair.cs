using System.Collections.Generic;

/// <summary>
/// One bubble of a level: its type number and its settings, keyed by name ("col", "row",
/// "colorMask", ...).
/// </summary>
public class BubbleTypeBubbleDataPair
{
    public int bubbleType;
    public Dictionary<string, object> bubbleData;
}
