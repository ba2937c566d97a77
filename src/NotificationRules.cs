/// <summary>
/// Per-category notification toggles, all on by default; LocalNotifications checks
/// allow4hrRetention and allowHeartsRefilled by these names before scheduling those pushes.
/// </summary>
public class NotificationRules {
    #region CRM
    public bool allow4hrRetention = true;
    public bool allowHeartsRefilled = true;
    public bool allowCoinsReady = true;
    public bool allowCoinBagReady = true;
    #endregion

    #region UGC
    public bool allowPassedFriend = true;
    public bool allowSendHearts = true;
    public bool allowUnlockedSmurf = true;
    public bool allowHeartsRequested = true;
    public bool allowLteStarted = true;
    public bool allowNewFriendPlaying = true;
    #endregion
}
