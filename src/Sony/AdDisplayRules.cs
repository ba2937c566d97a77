namespace Sony
{
    /// <summary>Where in the game a rewarded video is offered.</summary>
    public enum AdLocation
    {
        INGAMEBOOSTER,
        OUTOFHEARTS,
        PRELEVELBOOSTER,
        PRERANDOMBOOSTER,
        SECONDCHANCE,
        COLLECTIONCOINS
    }

    /// <summary>
    /// Which placements may offer a rewarded video, and the caps and waits between views: a shared
    /// daily cap and timer for all but coin collection, which has its own.
    /// </summary>
    public struct AdDisplayRules
    {
        public bool allowIngameBooster;
        public bool allowOutOfHearts;
        public bool allowPrelevelBooster;
        public bool allowSecondChance;
        public bool allowCollectionCoins;
        public bool useInGameBanners;
        public int minHrsSinceInstallToView;
        public int sharedViewsPerDay;
        public int sharedTimer;
        public int minimumLevel;
        public int collectionTimer;
        public int collectionMaxViews;
        public bool collectionResetsAtMidnight;
    }
}
