using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
  /// <summary>
  /// The purchase service as the game reaches it through PurchaseService.Instance.
  /// </summary>
  public interface IPurchaseService
  {
    void InitService(string[] productIds, String androidPublicKey, IReceiptValidator validator, bool enableDebugLogging, Action<bool> initResultCallback, BasePurchaseServiceInitializer dontDestroyCoroutineRunner);
    bool PurchaseEnabled();
    bool HasProductDataFor(string sku);
    string GetProductPrice(string sku);
    void PurchaseProduct(string sku, Action<string, Product, bool, Action> resultCallback);
    List<Product> GetUnfulfilledProducts();
    void FulfillUnfulfilled(Product p);
  }

  /// <summary>
  /// Checks a purchased product's receipt and answers (valid, product); CancelRequest drops the
  /// answer of a check still running.
  /// </summary>
  public interface IReceiptValidator
  {
    void Validate(Product p, Action<bool, Product> callback);
    void CancelRequest();
  }
}
