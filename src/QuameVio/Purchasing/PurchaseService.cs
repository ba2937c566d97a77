/*
 * Wraps Unity IAP in one shared instance that sets up the store, runs purchases and hands
 * validated consumables back to the game for granting. InitService fills a ConfigurationBuilder
 * with consumable product ids and starts UnityPurchasing with a StoreListener whose events are
 * routed to the handlers here. PurchaseProduct runs a coroutine that starts the store purchase and
 * polls two fields, filled by the success and failure handlers, until a result arrives or the
 * timeout passes. It then waits on the IReceiptValidator and finally gives the caller a
 * fulfillment action. The in-memory SKU in progress links each store callback to the waiting
 * coroutine. A successful product that does not match it is validated on its own and parked in
 * UnfulfilledConsumables until the game calls FulfillUnfulfilled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
  /// <summary>
  /// Reached only through Instance; the private constructor stops other code from creating a second
  /// copy with its own store state.
  /// </summary>
  public class PurchaseService : IPurchaseService
  {
    /// <summary>
    /// Null until HandleInitializationSuccess stores it; InitService, PurchaseEnabled and
    /// GetProductData all treat null as "not initialized", and AddSKUs and the fulfillment action
    /// call it without a check.
    /// </summary>
    IStoreController StoreController;
    IExtensionProvider ExtensionProvider;
    
    /// <summary>
    /// Holds the first caller's result callback; InitService never replaces it once set.
    /// </summary>
    Action<bool> InitializationCallback;
    IGooglePlayConfiguration GooglePlayConfiguration;
    /// <summary>
    /// Created lazily and kept for the lifetime of the instance, so products added by a later
    /// InitService call land in the same builder.
    /// </summary>
    ConfigurationBuilder ConfigurationBuilder;
    UnityEngine.Purchasing.Extension.IPurchasingModule PurchasingModule;
    
    IReceiptValidator ReceiptValidator;
    private string m_skuInProgress;
    
    /// <summary>
    /// Hosts every coroutine started here; PurchaseProduct calls it without a null check, so
    /// InitService must have been given a runner first.
    /// </summary>
    BasePurchaseServiceInitializer CoroutineRunner;

    /// <summary>
    /// Validated products the game has not yet granted, each mapped to the action that completes
    /// it; running that action removes its own entry.
    /// </summary>
    readonly Dictionary<Product, Action> UnfulfilledConsumables = new Dictionary<Product, Action>();
    /// <summary>
    /// Created once; BindToStoreListener subscribes the handlers to its events.
    /// </summary>
    readonly StoreListener StoreListener = new StoreListener();
    
    /// <summary>
    /// -1 means InitService has not run yet; otherwise it holds the Time.time at which
    /// initialization began, and GetProductData uses it to report elapsed seconds.
    /// </summary>
    float InitializationTimeStart = -1f;
    /// <summary>
    /// One deadline shared by the store wait and the receipt validation wait. Example: if the store
    /// answers 60 s after the start, validation has only about 30 s left of the 90.
    /// </summary>
    float PurchaseStartTime;

    /// <summary>
    /// Interrupted-purchase validation measures this limit from its own start time rather than from
    /// PurchaseStartTime.
    /// </summary>
    public const float TimeoutSeconds = 90f;

    /// <summary>
    /// Holds the current attempt id in SecurePlayerPrefs; the id is written when a purchase starts
    /// and deleted when it ends through the failure exits or the fulfillment action.
    /// </summary>
    const string PlayerPrefsPurchaseAttemptIdKey = "PurchaseAttemptId";
    
    static readonly IPurchaseService MInstance = new PurchaseService();

    /// <summary>
    /// Only add and remove are public, so just this class can raise the event, which happens inside
    /// the fulfillment action after the store confirmation.
    /// </summary>
    public event Action<Product> ProductFulfilled
    {
      add { MProductFulfilledEvent += value; }
      remove { MProductFulfilledEvent -= value; }
    }

    event Action<Product> MProductFulfilledEvent;
    
    PurchaseService()
    {
      
    }

    /// <summary>
    /// IPurchaseService
    /// </summary>
    public static IPurchaseService Instance
    {
      get
      {
        return MInstance;
      }
    }

    /// <summary>
    /// Returns before the store answers; the outcome reaches initResultCallback later through
    /// HandleInitializationSuccess or HandleInitializationFailed. Once a StoreController exists,
    /// any further call reports false at once and changes nothing.
    /// </summary>
    public void InitService(string[] productIds, String androidPublicKey, IReceiptValidator validator, bool enableDebugLogging, Action<bool> initResultCallback, BasePurchaseServiceInitializer dontDestroyCoroutineRunner)
    {
      UnityEngine.Debug.Log("**** InitService on purchase service.  ProductIds.Length = " + productIds.Length);

      // A SKU still marked in progress when InitService runs is reported as an analytics event.
      string oldSku = SkuInProgress;
      if (!String.IsNullOrEmpty(oldSku))
      {
        Sony.Analytics.Basic_Event("Iap");
      }
      
      CoroutineRunner = dontDestroyCoroutineRunner;
      if (CoroutineRunner == null)
      {
        LogIt.Error(this, "Need a CoroutineRunner that does not get destroyed!");
      }

      if (productIds.Length > 0)
      {
        for (int i = 0; i < productIds.Length; i++)
        {
          Debug.Log("**** Product - " + productIds[i]);
        }
      }

      if (initResultCallback == null)
      {
        LogIt.Error(this, "null initResultCallback");
      }

      if (StoreController != null)
      {
        LogIt.Error(this, "Double Initialization");
        if (initResultCallback != null)
        {
          initResultCallback(false);
        }
        return;
      }

      // A second call made before the first one completes keeps the first callback, so the later
      // caller's callback is not stored and is not invoked by the dispatch.
      if (InitializationCallback != null)
      {
        LogIt.Error(this, "Double InitializationCallbacks not supported");
      }
      else if (initResultCallback != null)
      {
        InitializationCallback = initResultCallback;
      }

      // A null validator is accepted here. Later purchases then fail validation with
      // MissingVaildator, and interrupted purchases are logged and dropped.
      ReceiptValidator = validator;
      if (ReceiptValidator == null)
      {
        Debug.LogWarning("PurchaseService: Null ReceiptValidator. Payments won't be verified!");
      }

      BindToStoreListener();

      if (PurchasingModule == null)
      {
        PurchasingModule = UnityEngine.Purchasing.StandardPurchasingModule.Instance();
      }
      
      // Must run before ConfigurationBuilder.Instance uses the module, so the fake store UI mode
      // is already chosen when the builder is created.
      SetDebugUiMode(PurchasingModule, enableDebugLogging);

      if (ConfigurationBuilder == null)
      {
        ConfigurationBuilder = ConfigurationBuilder.Instance(PurchasingModule);
      }

      // If no Google Play configuration comes back, the public key is skipped and only an error is
      // logged.
      GooglePlayConfiguration = ConfigurationBuilder.Configure<IGooglePlayConfiguration>();
      if (GooglePlayConfiguration == null)
      {
        LogIt.Error(this, "Received null GooglePlayConfiguration");
      }
      else
      {
        GooglePlayConfiguration.SetPublicKey(androidPublicKey);
      }

      AddProductIds(ConfigurationBuilder, productIds);
      
      // Recorded just before Initialize so a lookup made during the wait can report how long
      // initialization has been running.
      InitializationTimeStart = Time.time;
      UnityPurchasing.Initialize(StoreListener, ConfigurationBuilder);
    }

    /// <summary>
    /// Registers more consumable SKUs after initialization, skipping null or empty entries. It
    /// needs StoreController to be set, and the fetch result is only logged.
    /// </summary>
    public void AddSKUs(List<string> skus)
    {
      if (skus == null || skus.Count == 0)
      {
        LogIt.Error(this, "No skus to add.");
        return;
      }

      // Collecting into a set lets ProductDefinition's own equality drop repeated SKUs before the
      // fetch.
      HashSet<ProductDefinition> newProducts = new HashSet<ProductDefinition>();
      for (int i = 0; i < skus.Count; i++)
      {
        string sku = skus[i];
        if (String.IsNullOrEmpty(sku))
        {
          LogIt.Error(this, "AddSkus encountered a null or empty sku.");
          continue;
        }
        
        ProductDefinition productDefined = new ProductDefinition(sku, ProductType.Consumable);
        newProducts.Add(productDefined);
      }

      StoreController.FetchAdditionalProducts(newProducts, OnProductsFetchedSuccess, OnProductsFetchedFailed);
    }

    void OnProductsFetchedFailed(InitializationFailureReason errorReason)
    {
      LogIt.Error(this, "Unable to fetch new skus. Received " + errorReason);
    }

    void OnProductsFetchedSuccess()
    {
      Debug.Log("PurchaseService: Successfully ran AddSKUs");
    }
    
    /// <summary>
    /// Each removal before its add keeps one subscription per handler, so a repeated InitService
    /// call does not make the handlers run twice for one event.
    /// </summary>
    void BindToStoreListener()
    {
      StoreListener.InitializationFailed -= HandleInitializationFailed;
      StoreListener.InitializationFailed += HandleInitializationFailed;
      StoreListener.InitializationSucceeded -= HandleInitializationSuccess;
      StoreListener.InitializationSucceeded += HandleInitializationSuccess;

      StoreListener.PurchaseSuccess -= HandlePurchaseSuccess;
      StoreListener.PurchaseSuccess += HandlePurchaseSuccess;

      StoreListener.PurchaseFailed -= HandlePurchaseFailure;
      StoreListener.PurchaseFailed += HandlePurchaseFailure;
    }
    
    /// <summary>
    /// Accepts only a failure for the SKU now in progress and parks it for the polling loop in
    /// PurchaseThroughStoreControllerRoutine. Failures with missing data, no SKU in progress or
    /// another SKU are logged and dropped.
    /// </summary>
    void HandlePurchaseFailure(Product failed, PurchaseFailureReason reason)
    {
      if (failed == null || failed.definition == null || String.IsNullOrEmpty(failed.definition.id))
      {
      LogIt.Error(this, "HandlePurchaseFailure is missing product data");
        return;
      }

      if (String.IsNullOrEmpty(SkuInProgress))
      {
      LogIt.Error(this, "Unexpected missing SkuInProgress");
        return;
      }

      if (failed.definition.id != SkuInProgress)
      {
      LogIt.Error(this, "Unexpected failed purchase and SkuInProgress mismatch");
        return;
      }
      
      KeyValuePair<Product, PurchaseFailureReason> failedPurchaseThatNeedsToBeProcessed = new KeyValuePair<Product, PurchaseFailureReason>(failed, reason);
      _failedPurchaseThatNeedsToBeProcessed = failedPurchaseThatNeedsToBeProcessed;
    }
    
    /// <summary>
    /// A success for the current SKU is handed to the waiting purchase coroutine through a field.
    /// Any other success, including one that arrives while no purchase is in progress, is treated
    /// as an interrupted purchase and validated separately.
    /// </summary>
    void HandlePurchaseSuccess(Product p)
    {
      if (p == null || p.definition == null || String.IsNullOrEmpty(p.definition.id))
      {
         LogIt.Error(this, "HandlePurchaseSuccess received a null p");
        return;
      }
      
      Debug.Log("Product Success for " + p.definition.id + " transaction " + p.transactionID + " . Still need to fulfill!");

      if (!String.IsNullOrEmpty(SkuInProgress) && SkuInProgress == p.definition.id)
      {
        _successfulPurchaseThatNeedsToBeValidated = p;
        return;
      }
      
      Debug.Log("Candidate for an interrupted IAP. Sku: " + p.definition.id);
      if (CoroutineRunner == null)
      {
        LogIt.Error(this, "No CoroutineRunner to validate interrupted sku " + p.definition.id);
        return;
      }
      CoroutineRunner.StartCoroutine(ValidateInterruptedPurchaseRoutine(p));
    }

    /// <summary>
    /// Validates a product that arrived outside a running purchase. On success it stores a
    /// fulfillment action with no attempt id in UnfulfilledConsumables; on a missing validator, an
    /// exception, a timeout or a rejection it only logs, and the product is not queued.
    /// </summary>
    private IEnumerator ValidateInterruptedPurchaseRoutine(Product p)
    {
      if (ReceiptValidator == null)
      {
        LogIt.Error(this, "null ReceiptValidator. Not queuing interrupted sku " + p.definition.id);
        yield break;
      }

      bool success = false;
      bool validationFinished = false;
      float validationStartTime = Time.time;
      try
      {
        ReceiptValidator.Validate(p, delegate(bool succ, Product prod)
        {
          // The result counts only if the validator reports success for the same product it was
          // given.
          success = succ && prod != null && prod.Equals(p);
          validationFinished = true;
        });
      }
      catch (Exception validatorException)
      {
        LogIt.Error(this, "ReceiptValidator gave us " + validatorException + ": " + validatorException.Message);
        yield break;
      }

      // Polls once per frame with its own clock. Example: validation started at t = 100 is given
      // up once Time.time passes 190.
      while (!validationFinished && Time.time <= validationStartTime + TimeoutSeconds)
      {
        yield return null;
      }

      if (!validationFinished)
      {
        ReceiptValidator.CancelRequest();
        LogIt.Error(this, "Validation timed out for interrupted sku " + p.definition.id);
        yield break;
      }

      if (!success)
      {
        LogIt.Error(this, "Failed validation for interrupted sku " + p.definition.id);
        yield break;
      }

      // The indexer overwrites an existing entry for the same product instead of throwing, so a
      // repeated delivery leaves a single action.
      UnfulfilledConsumables[p] = CreateFulfillmentAction(p, null);
    }
    
    /// <summary>
    /// Returns a closure that runs only when the game invokes it. It logs the step, drops the
    /// product from UnfulfilledConsumables, confirms the pending purchase with the store, raises
    /// ProductFulfilled, and, for the purchase in progress, clears the saved attempt id and
    /// SkuInProgress.
    /// </summary>
    Action CreateFulfillmentAction(Product p, string purchaseAttemptId)
    {
      // Only the purchase in progress owns SkuInProgress and the saved attempt id; an interrupted
      // product (created without an attempt id) leaves them to that purchase.
      bool ownsPurchaseInProgress = purchaseAttemptId != null;
      Action result = delegate
      {
        // The check uses SkuInProgress at the time the action runs, not when it was created. An
        // interrupted purchase fulfilled while nothing is in progress therefore logs here and is
        // reported under "UnknownAttemptId".
        if (p.definition.id != SkuInProgress)
        {
          LogIt.Error(this, "How are we fulfilling sku " + p.definition.id + " which does not match SkuInProgress " + SkuInProgress);
          purchaseAttemptId = "UnknownAttemptId";        
        }

        Sony.Analytics.IAP_STEP(purchaseAttemptId, p.definition.id, IapStep.GameHasFulfilled);

        if (UnfulfilledConsumables.ContainsKey(p))
        {
          UnfulfilledConsumables.Remove(p);
        }

        Debug.Log("Confirming fulfillment of sku: " + p.definition.id);
        // The confirmation comes before the event is raised, so an exception thrown by a listener
        // cannot keep the store purchase from being confirmed.
        StoreController.ConfirmPendingPurchase(p);
        if (MProductFulfilledEvent == null)
        {
          if (!Application.isEditor)
          {
            LogIt.Error(this, "Nothing is listening to ProductFulfilled from PurchaseService " + GetHashCode() + " . We should report purchases!");
          }
        }
        else
        {
          // Listener exceptions are caught so that the final analytics step and the clearing of
          // the in-progress state still run.
          try
          {
            MProductFulfilledEvent(p);
          }
          catch (Exception fulfilledEventException)
          {
            LogIt.Error(this, "Received fulfilledEventException " + fulfilledEventException + ": " + fulfilledEventException.Message);
          }
        }

        Sony.Analytics.IAP_STEP(purchaseAttemptId, p.definition.id, IapStep.FulfillmentReportedToUnityIap);
      
        if (ownsPurchaseInProgress)
        {
          SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
          // Clearing this lets PurchaseProductRoutine accept the next purchase request.
          SkuInProgress = null;
        }
      };

      return result;
    }

    /// <summary>
    /// Waits for the receipt validator and reports through validationCallback. Every path except a
    /// null callback calls it exactly once, with null as the error only when validation succeeds.
    /// </summary>
    IEnumerator ValidatePurchaseRoutine(Product p, Action<bool, Product, IapError?> validationCallback)
    {
      if (validationCallback == null)
      {
        LogIt.Error(this, "null validationCallback");
        yield break;
      }
      
      if (p == null || p.definition == null || String.IsNullOrEmpty(p.definition.id))
      {
        LogIt.Error(this, "Missing product information for validation");
        validationCallback(false, p, IapError.InvalidSku);
        yield break;
      }
      
      Debug.Log("PurchaseService: Starting to validate " + p.definition.id);
      
      if (ReceiptValidator == null)
      {
        LogIt.Error(this, "null ReceiptValidator. Failing validation!");
        validationCallback(false, p, IapError.MissingVaildator);
        yield break;
      }

      bool success = false;
      bool validationFinished = false;
      // A product mismatch is only logged; the success flag is still taken from the validator as
      // reported.
      Action<bool, Product> validationResultCallback = delegate(bool succ, Product prod)
      {
        success = succ;
        if (!prod.Equals(p))
        {
          LogIt.Error(this, "Validation had a mismatched product error.");
        }
        validationFinished = true;
      };

      try
      {
        ReceiptValidator.Validate(p, validationResultCallback);
        Debug.Log("Validated " + p.definition.id + " transaction " + p.transactionID);
      }
      catch (Exception validatorException)
      {
        LogIt.Error(this, "ReceiptValidator gave us " + validatorException + ": " + validatorException.Message);
        validationCallback(false, p, IapError.ValidatorException);
        yield break;
      }
      
      // Uses the purchase deadline, not a fresh one, so validation gets only the time the store
      // step left.
      while (!validationFinished && Time.time <= PurchaseStartTime + TimeoutSeconds)
      {
        yield return null;
      }

      // CancelRequest is sent only when the validator never answered; an answered rejection needs
      // no cancel and is reported as failed validation, not as a timeout.
      if (!validationFinished || !success)
      {
        if (!validationFinished)
        {
          ReceiptValidator.CancelRequest();
        }
        validationCallback(false, p, validationFinished ? IapError.FailedValidation : IapError.TimeOut);
        yield break;
      }

      validationCallback(true, p, null);
    }


    /// <summary>
    /// Returns a copy, so a caller can loop over it while FulfillUnfulfilled removes entries from
    /// the dictionary.
    /// </summary>
    public List<Product> GetUnfulfilledProducts()
    {
      return new List<Product>(UnfulfilledConsumables.Keys);
    }
    
    /// <summary>
    /// Runs and removes the stored action for a product the game has now granted. All exceptions
    /// are caught and logged, so a failing action does not reach the caller.
    /// </summary>
    public void FulfillUnfulfilled(Product p)
    {
      string sku = p != null && p.definition != null ? p.definition.id : string.Empty;
      Debug.Log("FulfillUnfulfilled(" + sku + ")");
      try
      {
        if (p == null)
        {
          LogIt.Error(this, "null p");
          return;
        }
        
        Action fulfillingAction;
        if (UnfulfilledConsumables.TryGetValue(p, out fulfillingAction))
        {
          if (fulfillingAction == null)
          {
            LogIt.Error(this, "null fulfillingAction");
          }
          else
          {
            fulfillingAction();
            Debug.Log("Not an error! Just ran fulfillingAction for " + sku + ". This should complete this IAP!");
          }

          // The entry is removed even when its action was null. When the action has already
          // removed it, this Remove simply finds nothing.
          UnfulfilledConsumables.Remove(p);
        }
        else
        {
          string sku2 = p.definition != null ? p.definition.id : "null";
          LogIt.Error(this, "Can't find unfulfilled product for sku " + sku2);
        }
      }
      catch (Exception fulfilUnfulfilledException)
      {
        LogIt.Error(this, "FulfillUnfulfilled received " + fulfilUnfulfilledException + ": " + fulfilUnfulfilledException.Message);
      }
    }

    /// <summary>
    /// Stores the controller only while none is held, so a later success leaves the first
    /// controller in place; the extension provider is replaced each time. Exceptions are caught,
    /// and one thrown before the dispatch means the init callback is not called.
    /// </summary>
    void HandleInitializationSuccess(IStoreController storeController, IExtensionProvider extensionProvider)
    {
      try
      {
        if (StoreController != null)
        {
          LogIt.Error(this, "Double HandleInitializationSuccess! StoreController is not null yet we received a new storeController " + storeController + ". StoreController.Equals(storeController) returns " + StoreController.Equals(storeController));
        }

        if (StoreController == null || (storeController != null && StoreController == null))
        {
          StoreController = storeController;
        }

        ExtensionProvider = extensionProvider;
        IAppleExtensions processor = ExtensionProvider.GetExtension<IAppleExtensions>();
        // This is just testing that it instantiates.
        if (StoreController == null)
        {
          LogIt.Error(this, "Received null storeController");
          DispatchInitializationCallback(false);
        } 
        else
        {
          Debug.Log("PurchaseService.HandleInitializationSuccess");
          DispatchInitializationCallback(true);
        }
      }
      catch (Exception successException)
      {
        LogIt.Error(this, "HandleInitializationSuccess got " + successException + ": " + successException.Message);
      }
    }
    
    void HandleInitializationFailed()
    {
      Debug.LogWarning("PurchaseService: Initialization failed for bundle id " + Application.identifier);
      DispatchInitializationCallback(false);    
    }

    /// <summary>
    /// Exceptions from the caller's callback are caught and logged so they do not escape into the
    /// store's initialization callback.
    /// </summary>
    void DispatchInitializationCallback(bool success)
    {
      try
      {
        if (InitializationCallback == null)
        {
          LogIt.Error(this, "Initialized but no one is listening");
        }
        else
        {
          InitializationCallback(success);
        }
      }
      catch (Exception initCallbackException)
      {
        LogIt.Error(this, "DispatchInitializationCallback got " + initCallbackException + ": " + initCallbackException.Message);
      }
    }


    /// <summary>
    /// Only a StandardPurchasingModule has a fake store UI mode: DeveloperUser when debug logging
    /// is on, StandardUser otherwise. Any other module is left as it is.
    /// </summary>
    void SetDebugUiMode(UnityEngine.Purchasing.Extension.IPurchasingModule purchasingModule, bool enableDebugLogging)
    {
      var asStandardPurchasing = purchasingModule as StandardPurchasingModule;
      if (asStandardPurchasing == null)
      {
        LogIt.Error(this, "Did not recieve a StandardPurchasingModule");
        return;
      }

      FakeStoreUIMode uiMode = enableDebugLogging ? FakeStoreUIMode.DeveloperUser : FakeStoreUIMode.StandardUser;
      asStandardPurchasing.useFakeStoreUIMode = uiMode;
    }

    /// <summary>
    /// Adds each id as a consumable, skipping null or empty ids. Ids already in the builder are
    /// also skipped, including repeats within the same array, because earlier additions are already
    /// in the builder's products. Example: ["gems", "gems"] adds "gems" once and logs "Double
    /// adding gems".
    /// </summary>
    void AddProductIds(ConfigurationBuilder configurationBuilder, string[] productIds)
    {
      try
      {
        if (configurationBuilder == null)
        {
          LogIt.Error(this, "Cannot add products to a null configurationBuilder");
          return;
        }

        if (productIds == null || productIds.Length == 0)
        {
          LogIt.Error(this, "No products to add to configurationBuilder");
          return;
        }

        for (int i = 0; i < productIds.Length; i++)
        {
          string sku = productIds[i];
          if (String.IsNullOrEmpty(sku))
          {
            LogIt.Error(this, "Received a null or empty sku");
            continue;
          }

          bool alreadyAdded = false;
          foreach (ProductDefinition existingProductDefinition in configurationBuilder.products)
          {
            if (existingProductDefinition.id == sku)
            {
              LogIt.Error(this, "Double adding " + sku);
              alreadyAdded = true;
              break;
            }
          }

          if (!alreadyAdded)
          {
            configurationBuilder.AddProduct(sku, ProductType.Consumable);
          }
        }
      }
      catch (Exception addException)
      {
        LogIt.Error(this, "AddProductIds got " + addException + ": " + addException.Message);
      }
    }


    /// <summary>
    /// True only when a controller exists and it lists at least one product; network reachability
    /// only changes how the false result is logged.
    /// </summary>
    public bool PurchaseEnabled()
    {
      if (StoreController == null)
      {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
          LogIt.Warn(this, "PurchaseEnabled is false because of a null StoreController.");
        }
        else
        {
          Debug.LogWarning("**** PurchaseEnabled() false because null StoreController or internet not reachable.");
        }
        return false;
      }

      Product[] allProducts = StoreController != null && StoreController.products != null ? StoreController.products.all : null;
      if (allProducts == null || allProducts.Length == 0)
      {
        LogIt.Error(this, "missing products");
        Debug.LogWarning("**** PurchaseEnabled() false because no products.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// The lookup logs its own errors as well, so a missing SKU can produce two log lines.
    /// </summary>
    public bool HasProductDataFor(string sku)
    {
      Product product = GetProductData(sku);
      if (product == null)
      {
        LogIt.Error(this, "Cannot find product data for " + sku);
      }

      return product != null;
    }
    
    /// <summary>
    /// Returns the store's localized price text, or null for an empty SKU, missing data or any
    /// exception.
    /// </summary>
    public string GetProductPrice(string sku)
    {
      try
      {
        if (String.IsNullOrEmpty(sku))
        {
          LogIt.Error(this, "Cannot get price of a null or empty sku");
          return null;
        }

        Product product = GetProductData(sku);
        if (product == null || product.metadata == null)
        {
          LogIt.Error(this, "Cannot find product data for sku " + sku + ". Time.frameCount: " + Time.frameCount);
          return null;
        }

        return product.metadata.localizedPriceString;
      }
      catch (Exception priceException)
      {
        LogIt.Error(this, "GetProductPrice received " + priceException + ": " + priceException.Message);
      }

      return null;
    }
    
    /// <summary>
    /// Returns null rather than throwing for an empty SKU, a missing controller or product list, an
    /// unknown id or an exception; callers need only check for null.
    /// </summary>
    Product GetProductData(string sku)
    {
      try
      {
        if (String.IsNullOrEmpty(sku))
        {
          LogIt.Error(this, "null or empty itemId");
          return null;          
        }
        
        if (StoreController == null)
        {
          if (InitializationTimeStart < 0)
          {
            LogIt.Error(this, "No product data because we have not started initialization");
          }
          else
          {
            float secondsWeveBeenTryingToInitialize = Time.time - InitializationTimeStart;
            LogIt.Error(this, "No product data because we have not initialized. Started initialization " + secondsWeveBeenTryingToInitialize + " seconds ago.");
          }

          return null;
        }

        if (StoreController.products == null)
        {
          LogIt.Error(this, "missing product data");
          return null;
        }

        Product product = StoreController.products.WithID(sku);
        return product;
      }
      catch (Exception getProductDataException)
      {
        LogIt.Error(this, "GetProductData recieved " + getProductDataException + ": " + getProductDataException.Message);
      }

      return null;
    }
    
    /// <summary>
    /// The result arrives later as resultCallback(sku, product, success, fulfill). The fulfill
    /// action is non-null only after the purchase and validation both succeed, and the store
    /// confirmation waits until the game invokes it.
    /// </summary>
    public void PurchaseProduct(string sku, Action<string, Product, bool, Action> resultCallback)
    {
      CoroutineRunner.StartCoroutine(PurchaseProductRoutine(sku, resultCallback));
    }

    /// <summary>
    /// Starts the store purchase and polls once per frame for the result slots filled by the store
    /// handlers, checking success before failure. It empties the slot it uses, and after the
    /// deadline it reports a timeout with a null product.
    /// </summary>
    IEnumerator PurchaseThroughStoreControllerRoutine(string sku, Action<bool, Product, IapError?> resultCallback)
    {
      if (resultCallback == null)
      {
        LogIt.Error(this, "null resultCallback");
        yield break;
      }

      Sony.Analytics.Basic_Event("SkuIapAttempt");

      SecurePlayerPrefs.SetString("SkuIapInProgress", sku);
      Debug.Log("Initiating Purchase");
      StoreController.InitiatePurchase(sku);
      while (Time.time < PurchaseStartTime + TimeoutSeconds)
      {
        if (_successfulPurchaseThatNeedsToBeValidated != null)
        {
          Product p = _successfulPurchaseThatNeedsToBeValidated;
          _successfulPurchaseThatNeedsToBeValidated = null;
          Sony.Analytics.Basic_Event("SkuIapSuccess");
          resultCallback(true, p, null);
          Debug.Log("Got IAP successful result");
          yield break;
        }
        else if (_failedPurchaseThatNeedsToBeProcessed.Key != null)
        {
          Product p = _failedPurchaseThatNeedsToBeProcessed.Key;
          PurchaseFailureReason reason = _failedPurchaseThatNeedsToBeProcessed.Value;
          Sony.Analytics.Basic_Event("SkuIapFailure" + reason);
          // The default pair has a null Key, which is the "no failure waiting" marker tested by
          // the loop.
          _failedPurchaseThatNeedsToBeProcessed = default(KeyValuePair<Product, PurchaseFailureReason>);
          resultCallback(false, p, reason.ToIapError());
          Debug.Log("Got IAP failed result");
          yield break;
        }

        yield return null;
      }

      LogIt.Error(this, "Purchase timed out!");
      Sony.Analytics.Basic_Event("SkuIapTimeout");
      resultCallback(false, null, IapError.TimeOut);
    }

    /// <summary>
    /// The setter logs when an empty value clears nothing or a new SKU replaces an existing one,
    /// but it assigns the value in either case.
    /// </summary>
    string SkuInProgress
    {
      get
      {
        return m_skuInProgress;
      }
      set
      {
        if (String.IsNullOrEmpty(value))
        {
          if (String.IsNullOrEmpty(m_skuInProgress))
          {
            LogIt.Error(this, "Why are we attempting to clear SkuInProgress when there is no sku already in progress?");
          }
          m_skuInProgress = value;
        }
        else
        {
          if (!String.IsNullOrEmpty(m_skuInProgress))
          {
            LogIt.Error(this, "Why are we overwriting existing SkuInProgress " + m_skuInProgress + " with " + value + "?");
          }

          m_skuInProgress = value;
        }
      }
    }

    /// <summary>
    /// Hand-off slots between the store event handlers and the polling loop; only one is needed
    /// because SkuInProgress allows a single purchase at a time.
    /// </summary>
    private Product _successfulPurchaseThatNeedsToBeValidated;
    private KeyValuePair<Product, PurchaseFailureReason> _failedPurchaseThatNeedsToBeProcessed;

    /// <summary>
    /// Runs one purchase attempt end to end under a new GUID attempt id used by every analytics
    /// step. It checks the callback, the in-progress SKU, the SKU and the product data, then waits
    /// for the store purchase, checks the SKU, validates the receipt and hands over the fulfillment
    /// action.
    /// </summary>
    IEnumerator PurchaseProductRoutine(string sku, Action<string, Product, bool, Action> resultCallback)
    {
      Guid guid = Guid.NewGuid();
      string purchaseAttemptId = guid.ToString();
      
      // A key left from an earlier attempt is only logged and then overwritten with the new id.
      if (SecurePlayerPrefs.HasKey(PlayerPrefsPurchaseAttemptIdKey))
      {
        LogIt.Error(this, "Already had an incomplete purchase going?");
      }
      
      SecurePlayerPrefs.SetString(PlayerPrefsPurchaseAttemptIdKey, purchaseAttemptId);
      Sony.Analytics.IAP_STEP(purchaseAttemptId, sku, IapStep.IapRequested);
      
      if (resultCallback == null)
      {
        LogIt.Error(this, "null resultCallback");
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.SendingToUnityIap, IapError.MissingCallback);
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      if (!PurchaseEnabled())
      {
        LogIt.Error(this, "Purchasing not enabled.");
        resultCallback(sku, null, false, null);
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.SendingToUnityIap, IapError.PurchasingUnavailable);
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      // Only one purchase may run at a time; the in-progress SKU is cleared by the fulfillment
      // action or by the failure exits below.
      if (!String.IsNullOrEmpty(SkuInProgress))
      {
        LogIt.Error(this, "Already attempting to purchase. Cannot start another purchase.");
        resultCallback(sku, null, false, null);
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.SendingToUnityIap, IapError.SimultaneousIaps);
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      if (String.IsNullOrEmpty(sku))
      {
        LogIt.Error(this, "null or empty sku");
        resultCallback(sku, null, false, null);
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.SendingToUnityIap, IapError.SkuNotProvided);
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      if (!HasProductDataFor(sku))
      {
        LogIt.Error(this, "Product " + sku + " doesn't exist or was not loaded on initialization");
        resultCallback(sku, null, false, null);
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.SendingToUnityIap, IapError.MissingProductData);
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      // Must be set before the store call, because the store handlers compare incoming products
      // against it to tell this purchase apart from an interrupted one.
      SkuInProgress = sku;
      PurchaseStartTime = Time.time;
      
      bool purchaseWasSuccessful = false;
      Product p = null;
      IapError? error = null;
      // The delegate writes into these locals, and yielding on StartCoroutine suspends this
      // routine until the nested routine has finished, so the values are ready below.
      Action<bool, Product, IapError?> purchaseCallback = delegate(bool succ, Product prod, IapError? err) { purchaseWasSuccessful = succ; p = prod; error = err; };
      Sony.Analytics.IAP_STEP(purchaseAttemptId, sku, IapStep.SendingToUnityIap);
      yield return CoroutineRunner.StartCoroutine(PurchaseThroughStoreControllerRoutine(sku, purchaseCallback));

      // Covers a store failure or timeout as well as a success that carries unusable product data;
      // an error missing from the nested routine is reported as Unknown.
      if (!purchaseWasSuccessful || p == null || p.definition == null || String.IsNullOrEmpty(p.definition.id))
      {
        IapError theError = IapError.Unknown;
        if (error.HasValue)
        {
          theError = error.Value;
        }
        else
        {
          LogIt.Error(this, "Failed but we have no error.");
          error = IapError.Unknown;
        }

        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.UnityIapSuccess, theError);
        if (resultCallback != null)
        {
          try
          {
            resultCallback(sku, p, false, null);
          }
          catch (Exception resultCallbackException)
          {
            LogIt.Error(this, "resultCallbackException " + resultCallbackException + ": " + resultCallbackException.Message);
          }
        }
        SkuInProgress = null;
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      // Analytics exceptions are swallowed so that a reporting problem cannot stop a paid purchase
      // from reaching validation.
      try
      {
        Sony.Analytics.Iap_Event(p);
      }
      catch
      {
        LogIt.Error(this, "Iap_Event");
      }

      if (p.definition.id != SkuInProgress)
      {
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.UnityIapSuccess, IapError.SkuMismatch);
        LogIt.Error(this, "Mismatched resultCallback product. Got " + p.definition.id + " but expected " + SkuInProgress);
        try
        {
          resultCallback(sku, p, false, null);
        }
        catch (Exception skuMismatchException)
        {
          LogIt.Error(this, "Received skuMismatch " + skuMismatchException + ": " + skuMismatchException.Message);
        }
        SkuInProgress = null;
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        yield break;
      }

      Sony.Analytics.IAP_STEP(purchaseAttemptId, sku, IapStep.UnityIapSuccess);

      bool validationWasSuccessful = false;
      Product validatedProduct = null;
      IapError? validationError = null;
      Action<bool, Product, IapError?> validationCallback = delegate(bool succ, Product prod, IapError? err) { validationWasSuccessful = succ; validatedProduct = prod; validationError = err; };
      Sony.Analytics.IAP_STEP(purchaseAttemptId, sku, IapStep.SendingToValidate);
      // Validation shares the deadline set at PurchaseStartTime, so a slow store answer shortens
      // the time left for the validator.
      yield return CoroutineRunner.StartCoroutine(ValidatePurchaseRoutine(p, validationCallback));
      // Validation counts only when the validated product still matches the SKU in progress; any
      // error from the validator routine replaces the default FailedValidation in analytics.
      if (!validationWasSuccessful || validatedProduct == null || validatedProduct.definition == null || validatedProduct.definition.id != SkuInProgress)
      {
        resultCallback(sku, p, false, null);
        IapError validationFailureReason = IapError.FailedValidation;
        if (validationError.HasValue)
        {
          validationFailureReason = validationError.Value;
        }
        Sony.Analytics.IAP_FAILED(purchaseAttemptId, sku, IapStep.TellGameToFulfill, validationFailureReason);
        SkuInProgress = null;
        SecurePlayerPrefs.DeleteKey(PlayerPrefsPurchaseAttemptIdKey);
        string validatedSku = validatedProduct != null && validatedProduct.definition != null ? validatedProduct.definition.id : "null";
        LogIt.Error(this, "failed validation callback. validationWasSuccessful: " + validationWasSuccessful + ", validatedProduct.definition.id: " + validatedSku);
        yield break;
      }
      
      // On success the game gets the action from CreateFulfillmentAction. Calling it after
      // granting the item confirms the purchase and frees the service for the next purchase.
      Sony.Analytics.IAP_STEP(purchaseAttemptId, sku, IapStep.TellGameToFulfill);
      resultCallback(sku, p, true, CreateFulfillmentAction(p, purchaseAttemptId));
    }
  }
}
