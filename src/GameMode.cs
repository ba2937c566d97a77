/// <summary>
/// A level's goal; level data stores the name as text (GameMode.ToString()).
/// </summary>
public enum GameMode
{
    PopBubbles,
    RescueSmurf,
    BossOnly,
    BossWithNpc
}
