/*
 * Runs the coin store. It picks a button grid from a cohort constant, assigns store SKUs to six
 * purchasing buttons, and starts a PurchaseService purchase when one is clicked. The purchase
 * callback only queues the result and records successful ones in the purchase history. Update then
 * drains the queue one entry per frame: it grants coins and bundle rewards, saves, and raises
 * PurchaseSuccessful or PurchaseFailed. isInTransaction and currentlyPurchasingSku are the shared
 * state, and a coroutine clears the transaction after a timeout.
 */
namespace QuameVio.Smurfs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Pickle;
    using Popups;
    using Windowing;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Purchasing;
    using Purchasing;

    public class CoinStorePopup : BubbleShooter.ClosePopup
    {
        public event Action<string> PurchaseSuccessful;

        public event Action<string, string> PurchaseFailed;

        /// <summary>
        /// Carries one callback result from HandlePurchaseResult to ProcessPurchaseResultQueue.
        /// RunAfterFulfilling is invoked only after a successful grant and save.
        /// </summary>
        public struct PurchaseResultContainer
        {
            public string Sku;
            public Product Product;
            public bool WasSuccessful;
            public Action RunAfterFulfilling;
        }

        [SerializeField]
        private Transform m_header;

        [SerializeField]
        private Transform m_background;

        [SerializeField]
        private Transform[] m_buttonGrids;

        private bool m_isInTransaction;

        /// <summary>
        /// Has exactly six slots. UpdateStoreLayout fills them from the active grid, and every loop
        /// below indexes all six, so the grid must supply six purchasing buttons.
        /// </summary>
        private MivilinPurchasingButton[] m_buttons = new MivilinPurchasingButton[6];

        /// <summary>
        /// Stays null until the first purchase result arrives, and HandlePurchaseResult creates it
        /// then.
        /// </summary>
        public Queue<PurchaseResultContainer> purchaseResultQueue;

        /// <summary>
        /// Holds the SKU of the purchase in flight. It is set on click and cleared when a result is
        /// processed or the timeout settles it.
        /// </summary>
        private string currentlyPurchasingSku;

        public bool isInTransaction
        {
            get
            {
                return m_isInTransaction;
            }

            // Every assignment, false to false included, re-applies the loading indicator and
            // button interactivity. Exceptions are only logged, so the field can already hold the
            // new value when a UI step fails.
            private set
            {
                try
                {
                    m_isInTransaction = value;
                    if (m_isInTransaction)
                    {
                        NewPopupService.Instance.LoadingIndicatorVisible = true;

                        DisableAllButtons();
                    }
                    else
                    {
                        NewPopupService.Instance.LoadingIndicatorVisible = false;

                        EnableAllButtons();
                    }
                }
                catch (Exception e)
                {
                    LogIt.Error(this, "set isInTransaction received " + e + ": " + e.Message);
                }
            }
        }

        #region Unity Methods

        private void Start()
        {
            // Layout must run before SKU assignment, because SetSegmentedProductIdsForButtons
            // writes into the m_buttons slots that UpdateStoreLayout fills.
            UpdateStoreLayout();

            try
            {
                SetSegmentedProductIdsForButtons();

                // Ensure it is Large to make the loading spinner big.
                Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
            }
            catch (Exception e)
            {
                LogIt.Error(this, "Start received " + e + ": " + e.Message);
            }
        }

        #endregion

        #region Start Methods

        private void UpdateStoreLayout()
        {
            // If this method was registered as a ConstantsLoadedEvent handler, removing it here
            // keeps it from running again. Removing a handler that was never added does nothing.
            GameConstants.ConstantsLoadedEvent -= UpdateStoreLayout;

            var assignment = GameConstants.GetString("COINSTORE_LAYOUT_COHORT");

            // Disable all children of parent
            for (var x = 0; x < m_buttonGrids.Length; x++)
            {
                m_buttonGrids[x].gameObject.SetActive(false);
            }

            Transform currentGrid;

            // Cohort A and any unrecognised value use the first grid, a header at y 665 and a
            // background at scale 1. Cohort B uses the second grid, a header at y 700 and a
            // background stretched to 1.05 vertically.
            if (assignment == "A")
            {
                currentGrid = m_buttonGrids[0];
                m_header.localPosition = new Vector3(0, 665, 0);
                m_background.localScale = new Vector3(1, 1.0f);
            }
            else if (assignment == "B")
            {
                currentGrid = m_buttonGrids[1];
                m_header.localPosition = new Vector3(0, 700, 0);
                m_background.localScale = new Vector3(1, 1.05f);
            }
            else
            {
                // Default includes out of range/null
                currentGrid = m_buttonGrids[0];
                m_header.localPosition = new Vector3(0, 665, 0);
                m_background.localScale = new Vector3(1, 1.0f);
            }

            // Enable the grid required
            currentGrid.gameObject.SetActive(true);

            var gridChildCount = currentGrid.childCount;

            int buttonCount = 0;

            // Children are taken in child order, and only those with a MivilinPurchasingButton.
            // Other children are skipped without using a slot.
            for (var i = 0; i < gridChildCount; i++)
            {
                var purchasingButton = currentGrid.GetChild(i).GetComponent<MivilinPurchasingButton>();

                if (purchasingButton != null)
                {
                    m_buttons[buttonCount] = purchasingButton;
                    buttonCount++;
                }
            }

            // Cohort A rotates the first three slots left, so children P, Q, R end up as Q, R, P.
            // The unrecognised-cohort fallback shows the same grid without this rotation.
            if (assignment == "A")
            {
                var swapLeft = m_buttons[0];
                m_buttons[0] = m_buttons[1];
                m_buttons[1] = m_buttons[2];
                m_buttons[2] = swapLeft;
            }
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();

            // Buttons are refreshed but stay hidden during the intro animation, and OnIntroEnd
            // shows them.
            for (var i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].UpdateDisplay();

                m_buttons[i].gameObject.SetActive(false);
            }
        }

        protected override void OnIntroEnd()
        {
            try
            {
                for (var i = 0; i < m_buttons.Length; i++)
                {
                    m_buttons[i].UpdateDisplay();

                    m_buttons[i].gameObject.SetActive(true);

                    // Removing the handler before adding it keeps a single subscription when the
                    // intro plays more than once.
                    m_buttons[i].Clicked -= HandleButtonClick;
                    m_buttons[i].Clicked += HandleButtonClick;
                }

                // This only logs. The buttons stay enabled, and HandleButtonClick rejects a click
                // while purchasing is unavailable.
                CheckAndReportIfIapNotReady();

                base.OnIntroEnd();
            }
            catch (Exception e)
            {
                LogIt.Error(this, "OnIntroEnd received " + e + ": " + e.Message);
            }
        }

        private void CheckAndReportIfIapNotReady()
        {
            try
            {
                if (!PurchaseService.Instance.PurchaseEnabled())
                {
                    LogIt.Error(this, "Purchasing not ready.");
                }
            }
            catch (Exception e)
            {
                LogIt.Error(this, "CheckAndReportIfIapNotReady received " + e + ": " + e.Message);
            }
        }

        #endregion

        protected override void OnOutroStart()
        {
            try
            {
                if (isInTransaction)
                {
                    LogIt.Warn(this, "OnOutroStart while isInTransaction");
                }

                // Clearing the flag hides the loading indicator even if a purchase is still
                // pending. After the buttons are unsubscribed, clicks on the closing popup do
                // nothing.
                isInTransaction = false;
                for (int i = 0; i < m_buttons.Length; i++)
                {
                    m_buttons[i].Clicked -= HandleButtonClick;

                    m_buttons[i].gameObject.SetActive(false);
                }

                base.OnOutroStart();
            }
            catch (Exception e)
            {
                LogIt.Error(this, "OnOutroStart received " + e + ": " + e.Message);
            }
        }

        protected override void OnCloseClicked()
        {
            // Closing is refused while a purchase is pending, so the player waits for a result or
            // the 180-second timeout.
            if (isInTransaction)
            {
                LogIt.Warn("CoinStorePopup", "Trying to close before transaction has finished");
                return;
            }

            base.OnCloseClicked();
        }

        #region Purchase Handling

        private void SetSegmentedProductIdsForButtons()
        {
            try
            {
                // A value of 1 maps button i to coin pack i. Any other value reverses the order,
                // so button 0 gets pack 5 and button 5 gets pack 0. CoinpackInfos therefore needs
                // at least six entries.
                var sortOrder = GameConstants.GetInt("STORE_PRICES_ASCENDING");

                var sortAscending = sortOrder == 1;

                for (int i = 0; i < 6; i++)
                {
                    var emulatedBundleId = i;

                    if (!sortAscending)
                    {
                        emulatedBundleId = 5 - i;
                    }

                    // The SKU is a fixed prefix plus the chosen pack's suffix.
                    m_buttons[i].Sku = "com.example.bubblestore." + GameConstants.CoinpackInfos[emulatedBundleId].skuSuffix;
                }
            }
            catch (Exception e)
            {
                LogIt.Error(this, "SetSegmentedProductIdsForButtons received " + e + ": " + e.Message);
            }
        }

        private void EnableAllButtons()
        {
            try
            {
                for (int i = 0; i < m_buttons.Length; i++)
                {
                    m_buttons[i].Interactable = true;
                }
            }
            catch (Exception e)
            {
                LogIt.Error(this, "EnableAllButtons received " + e + ": " + e.Message);
            }
        }

        private void DisableAllButtons()
        {
            try
            {
                for (int i = 0; i < m_buttons.Length; i++)
                {
                    m_buttons[i].Interactable = false;
                }
            }
            catch (Exception e)
            {
                LogIt.Error(this, "DisableAllButtons received " + e + ": " + e.Message);
            }
        }

        private void HandleButtonClick(string sku)
        {
            try
            {
                // A click while a purchase is pending is only logged, so one purchase runs at a
                // time.
                if (!isInTransaction)
                {
                    var pm = PurchaseService.Instance;

                    if (!pm.PurchaseEnabled())
                    {
                        // unauthorized user, the developer should disable buying properly
                        // and should not reach this code.
                        LogIt.Error(this, "Purchase attempted when not enabled. Need to handle this error. Should display an error here.");
                    }
                    else if (pm.HasProductDataFor(sku))
                    {
                        Sony.Analytics.Store_Event(StoreEffectorEnum.ATTEMPT, sku, GameConstants.GetCoinQuantityForIap(sku));

                        // The flag is set before the coroutine starts, because
                        // WaitForPurchaseResult loops only while it is true and would otherwise
                        // end at once.
                        isInTransaction = true;
                        StartCoroutine(WaitForPurchaseResult());

                        if (!string.IsNullOrEmpty(currentlyPurchasingSku))
                        {
                            LogIt.Error(this, "previously existing currentlyPurchasingSku");
                        }

                        // This is set before PurchaseProduct, because both the purchase callback
                        // and the timeout read it.
                        currentlyPurchasingSku = sku;
                        pm.PurchaseProduct(sku, HandlePurchaseResult);
                    }
                    else
                    {
                        LogIt.Error(this, "Cannot find product data for " + sku);
                    }
                }
                else
                {
                    LogIt.Error(this, "Why are we trying to double purchase?");
                }
            }
            catch (Exception e)
            {
                LogIt.Error(this, "HandleButtonClick received " + e + ": " + e.Message);
            }
        }

        private IEnumerator WaitForPurchaseResult()
        {
            // elapsedTime adds up scaled frame times after each yield, so the limit is 180 seconds
            // of game time while this popup keeps running the coroutine.
            var elapsedTime = 0f;
            while (isInTransaction)
            {
                yield return null;

                elapsedTime += Time.deltaTime;

                if (elapsedTime > 180f)
                {
                    LogIt.Error(this, "ERROR: WaitForPurchaseResult timeout!");
                    isInTransaction = false;

                    // A nonzero IAP_TIMEOUT_OKAY treats a timeout as success, and
                    // PurchaseSuccessful fires immediately. If the store still lists an
                    // unfulfilled product with this SKU, a success result is also queued whose
                    // follow-up action fulfils that product.
                    var iapTimeoutOkay = GameConstants.GetInt("IAP_TIMEOUT_OKAY") != 0;

                    if (iapTimeoutOkay)
                    {
                        DispatchPurchaseSuccessful(currentlyPurchasingSku);

                        var unfulfilled = PurchaseService.Instance.GetUnfulfilledProducts();

                        if (unfulfilled == null)
                        {
                            LogIt.Error(this, "null unfulfilled");
                        }
                        else
                        {
                            for (int i = 0; i < unfulfilled.Count; i++)
                            {
                                if (unfulfilled[i].definition.id == currentlyPurchasingSku)
                                {
                                    Sony.Analytics.Basic_Event("iap_verification_ignored");

                                    // ProcessPurchaseResultQueue runs this action after the coins
                                    // are granted and the save is done.
                                    var action = new Action(() =>
                                        {
                                            PurchaseService.Instance.FulfillUnfulfilled(unfulfilled[i]);
                                        });

                                    HandlePurchaseResult(currentlyPurchasingSku, unfulfilled[i], true, action);

                                    currentlyPurchasingSku = null;
                                    yield break;
                                }
                            }
                        }

                        // This is reached when no unfulfilled product matches. The loop then ends
                        // because the flag is already false.
                        LogIt.Error(this, "Cannot find product and timed out");
                    }
                    else
                    {
                        // Without that setting, the timeout is reported as a failure with the
                        // error "Timeout".
                        DispatchPurchaseFailed(currentlyPurchasingSku, "Timeout");

                        Sony.Analytics.Basic_Event("iap_verification_timeout");

                        currentlyPurchasingSku = null;
                        yield break;
                    }
                }
            }
        }

        /// <summary>
        /// Purchase callback. It only queues the result, and ProcessPurchaseResultQueue, called
        /// from Update, does the granting. A successful result is also added to the purchase
        /// history and saved here, before any coins are granted.
        /// </summary>
        private void HandlePurchaseResult(string sku, Product p, bool wasSuccessful, Action runAfterFulfilling)
        {
            if (purchaseResultQueue == null)
            {
                purchaseResultQueue = new Queue<PurchaseResultContainer>();
            }

            var container = new PurchaseResultContainer();

            container.Sku = sku;
            container.Product = p;
            container.WasSuccessful = wasSuccessful;
            container.RunAfterFulfilling = runAfterFulfilling;

            purchaseResultQueue.Enqueue(container);

            if (container.WasSuccessful == true)
            {
                var quantityBoughtSingle = 0;
                var rewards = Sony.Analytics.GetRewardDataForIAP(p.definition.id);

                // If several CoinsSingle boosters appear, the last one's quantity is recorded. If
                // none appears, 0 is recorded.
                if (rewards.boosters.Count > 0)
                {
                    for (int i = 0; i < rewards.boosters.Count; i++)
                    {
                        if (rewards.boosters[i].booster == BoosterType.CoinsSingle)
                        {
                            quantityBoughtSingle = rewards.boosters[i].quantity;
                        }
                    }
                }

                // The timestamp is UTC, and the price is the store's localized price cast to
                // float.
                SmurfsSaveService.Instance.playerData.iapPurchaseHistory.Add(new IapPurchaseInfo(DateTime.UtcNow, p.definition.id, (float)p.metadata.localizedPrice, quantityBoughtSingle));
                SmurfsSaveService.Instance.Save(true);
            }
        }

        /// <summary>
        /// Handles at most one queued result per call, so two results queued together take two
        /// frames to process.
        /// </summary>
        private void ProcessPurchaseResultQueue()
        {
            if (purchaseResultQueue == null || purchaseResultQueue.Count <= 0)
            {
                return;
            }

            var container = purchaseResultQueue.Dequeue();

            var p = container.Product;
            var sku = container.Sku;
            var wasSuccessful = container.WasSuccessful;
            var runAfterFulfilling = container.RunAfterFulfilling;

            try
            {
                // A missing product ends the transaction with the failure "nullProduct".
                if (p == null)
                {
                    LogIt.Error(this, "null product. Expected " + currentlyPurchasingSku);

                    DispatchPurchaseFailed(sku, "nullProduct");

                    isInTransaction = false;

                    currentlyPurchasingSku = null;

                    return;
                }

                if (wasSuccessful)
                {
                    // A success that arrives after the timeout cleared the flag is still granted,
                    // and is only logged.
                    if (!isInTransaction)
                    {
                        LogIt.Error(this, "Received success response after timeout");
                    }

                    isInTransaction = false;

                    // The coin amount comes from the game's constant for the SKU, not from the
                    // product. Zero or a negative amount fails with "coinQuantity <= 0" and grants
                    // nothing.
                    var quantity = GameConstants.GetCoinQuantityForIap(sku);

                    if (quantity <= 0)
                    {
                        LogIt.Error(this, "Received coinQuantity " + quantity + " for sku " + sku);

                        DispatchPurchaseFailed(sku, "coinQuantity <= 0");

                        isInTransaction = false;

                        currentlyPurchasingSku = null;

                        return;
                    }

                    SmurfInventory.AddCoins(quantity, CoinEffector.BUYCOINS);

                    // When the SKU maps to bundle data, its bundle reward is granted in addition
                    // to the coins.
                    var iapBundle = IAPBundleManager.GetIapBundleData(sku);

                    if (iapBundle != null)
                    {
                        var data = iapBundle.Value;

                        RewardSystem.UpdateInventory(data.BundleReward, RewardSequenceType.IAP);
                    }

                    var saveService = SmurfsSaveService.Instance;

                    if (saveService == null)
                    {
                        LogIt.Error(this, "Unable to get SaveService");
                    }
                    else
                    {
                        // PurchaseSuccessful uses the product's id, and it and runAfterFulfilling
                        // run only after the save. Both are skipped when no save service is
                        // available.
                        saveService.Save(true);

                        DispatchPurchaseSuccessful(p.definition.id);
                        runAfterFulfilling();
                    }
                }
                else
                {
                    // A failure is dispatched only while the transaction is still open, so a
                    // failure arriving after the timeout is not reported a second time.
                    if (isInTransaction)
                    {
                        isInTransaction = false;

                        DispatchPurchaseFailed(p.definition.id, "Error");
                    }
                    else if (!string.IsNullOrEmpty(currentlyPurchasingSku))
                    {
                        LogIt.Error(this, "isInTransation is null so currentlyPurchasingSku is expected to be null");
                    }
                }

                // Every path that reaches this point leaves no purchase in flight and re-enables
                // the buttons.
                currentlyPurchasingSku = null;
                isInTransaction = false;
            }
            catch (Exception e)
            {
                LogIt.Error(this, "HandlePurchaseResult received " + e + ": " + e.Message);
            }
        }

        #endregion

        #region Update

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();

            // Draining the queue here moves coin grants and purchase events into the frame loop
            // instead of running them inside the store callback.
            ProcessPurchaseResultQueue();
        }

        #endregion

        #region Dispatch Event Functions

        /// <summary>
        /// Both dispatchers skip the event when it has no subscribers.
        /// </summary>
        private void DispatchPurchaseSuccessful(string sku)
        {
            if (PurchaseSuccessful != null)
            {
                PurchaseSuccessful(sku);
            }
        }

        private void DispatchPurchaseFailed(string sku, string error)
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed(sku, error);
            }
        }

        #endregion
    }
}
