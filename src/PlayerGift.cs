/// <summary>
/// Record of a gift to the player: its description, code, gift type and amount.
/// </summary>
public class PlayerGift
{
    public string description;
    public string code;
    public PlayerGiftType type;
    public int amount;
}

/// <summary>What a gift holds.</summary>
public enum PlayerGiftType
{
    Coins,
    Smurfberries,
    Hearts,
    Booster
}
