namespace QuameVio.Frameworks.ChallengeMode
{
    /// <summary>A timed challenge; its players are ranked by their scores in it.</summary>
    public class ChallengeData
    {
        public string ID;
    }
}
