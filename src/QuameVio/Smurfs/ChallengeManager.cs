namespace QuameVio.Smurfs
{
    /// <summary>The running challenge; timeRemaining is null when there is none.</summary>
    public static class ActiveChallengeData
    {
        public static System.TimeSpan? timeRemaining;
        public static Frameworks.ChallengeMode.ChallengeData challengeData;
        public static int playerRank;
    }

    public static class ChallengeManager
    {
        public static bool challengeIsInProgress
        {
            get { return ActiveChallengeData.timeRemaining > System.TimeSpan.Zero; }
        }
    }
}
