namespace QuameVio.ExampleProject
{
    /// <summary>
    /// The hearts in play; isUnlimitedHeartsActive is on while an unlimited-hearts event or
    /// booster runs, and hearts are not spent then.
    /// </summary>
    public class HeartService : UnityEngine.MonoBehaviour
    {
        public bool isUnlimitedHeartsActive;
    }
}
