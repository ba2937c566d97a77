namespace QuameVio.Smurfs
{
    public enum BoosterType
    {
        None,
        MoreBubbles,
        QueueExtend,
        RainbowBubble,
        SuperFill,
        VerticalZap,
        HorizontalZap,
        ColorClear,
        StarShower,
        CoinsSingle,
        InvalidBooster
    }

    public enum InfinityLevelDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    /// <summary>Where coins came from or went, as the analytics report names it.</summary>
    public enum CoinEffector
    {
        IGNORE,
        BELOW_1000,
        BUYCOINS,
        BUYEXTRABUBBLES,
        BUYEXTRASWAP,
        BUYVERTICALZAP,
        BUYHORIZONTALZAP,
        BUYRAINBOWBUBBLE,
        BUYSUPERFILL,
        BUYCOLORCLEAR,
        BUYSTARSHOWER
    }

    /// <summary>Where Smurfberries came from or went.</summary>
    public enum BerryEffector
    {
        IGNORE,
        ONETIMECHANGE,
        DECORPURCHASE
    }

    /// <summary>What happened to a pinned quest.</summary>
    public enum PinnedQuestEffector
    {
        PROGRESS
    }

    /// <summary>What the player did in the coin store.</summary>
    public enum StoreEffectorEnum
    {
        OPEN,
        ATTEMPT
    }

    public class MissionProgress
    {
    }

    /// <summary>Where the player's characters stand on the placemat.</summary>
    public struct PlacematPlayerData
    {
        public string[] npcs;
    }

    /// <summary>Running totals of the current level, read when the level's stats are reported.</summary>
    public static class UserLevelStats
    {
        public static int currencySpentSoft;
        public static bool boostersPurchased_extraBubbles;
        public static bool boostersPurchased_starShower;
        public static int boostersPurchased_verticalZap;
        public static int boostersPurchased_horizontalZap;
        public static int boostersPurchased_rainbowBubble;
        public static int boostersPurchased_superfill;
        public static int boostersPurchased_colorClear;
    }
}
