/*
 * Opens the coin store popup at the front of the popup queue, finding it by name among the popup
 * service's children.
 */
using QuameVio.BubbleShooter;
using QuameVio.Popups;
using QuameVio.Smurfs;

namespace QuameVio.ServiceProxies
{
    /// <summary>Takes the player to the coin store when coins are short.</summary>
    public class CoinStoreFlowController
    {
        public void StartFlow(IconDatabase iconDatabase)
        {
            Popup coinStore = NewPopupService.Instance.GetPopup<Popup>("CoinStorePopup");
            // GetPopup gives null when no child has that name or the child lacks a Popup, and then
            // the flow logs and stops.
            if (coinStore == null)
            {
                LogIt.Error(this, "No CoinStorePopup");
                return;
            }
            NewPopupService.Instance.OpenAndGoToFrontOfQueue(coinStore);
        }
    }
}
