namespace QuameVio.Popups
{
    /// <summary>A popup the popup service can show: Open runs its intro and Close its outro.</summary>
    public interface IPopup
    {
        void Open();
        void Close();
    }

    /// <summary>
    /// Finds popups by name and keeps a queue of open ones, of which only the front one shows.
    /// </summary>
    public interface IPopupService
    {
        T GetPopup<T>(string popupName) where T : class, IPopup;
        void OpenAndGoToFrontOfQueue(IPopup popup);
        void ClosePopup(IPopup popup);
    }
}
