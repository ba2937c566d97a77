using System;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
  /// <summary>
  /// Receives the store's callbacks and raises them as events for PurchaseService. Purchases are
  /// left pending: PurchaseService confirms each one once the game has granted it.
  /// </summary>
  public class StoreListener : IStoreListener
  {
    public event Action InitializationFailed;
    public event Action<IStoreController, IExtensionProvider> InitializationSucceeded;
    public event Action<Product> PurchaseSuccess;
    public event Action<Product, PurchaseFailureReason> PurchaseFailed;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      InitializationSucceeded.Dispatch(controller, extensions);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      LogIt.Error(this, "Store initialization failed: " + error);
      InitializationFailed.Dispatch();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
      PurchaseSuccess.Dispatch(e.purchasedProduct);
      return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
      PurchaseFailed.Dispatch(product, reason);
    }
  }
}
