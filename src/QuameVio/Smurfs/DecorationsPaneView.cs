/*
 * Runs a shop pane that lists decorations by location tab, sorted stored first, then unlocked
 * first, then by localized name. RefreshView starts SetDisplayRoutine, which wires the buttons,
 * picks the starting location, sets each tab's lock state and badge, and invokes the chosen tab's
 * click. HandleTabButtonClickEvent then destroys the old grid and starts CreateDecorationViews,
 * which builds one item per frame, centers on a recently unlocked item if one exists and reports
 * PaneLoaded. While the store tutorial is pending, the build also creates a fake copy of the
 * HeartGateDecor item, which the FTUE methods lay over the real item for a guided free purchase.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.Frameworks.Localization;
using QuameVio.Smurfs.Collection;
using QuameVio.ToolTips;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace QuameVio.Smurfs
{
    public class DecorationsPaneView : BaseView<IDecorationsPaneViewModel>
    {
        /// <summary>
        /// Inspector-set record for one location tab. It is a struct, so copies held in fields and
        /// closures point at the same Unity objects, and activating a copy's activeTabObject
        /// changes the real tab.
        /// </summary>
        [Serializable]
        private struct LocationDecorationUIObject
        {
            public string locationId;
            public GameObject activeTabObject;
            public Button tabButton;
            public GameObject badgeObject;
            public Text badgeNumberText;
            public Animator lockAnimator;
            public RectTransform rectTransform;
        }

        private class DecorationsSorter : IComparer<DecorationsPaneViewModel.DecorationItemData>
        {
            /// <summary>
            /// Null entries sort after every non-null one. Once past the null checks, both sides
            /// are non-null.
            /// </summary>
            public int Compare(DecorationsPaneViewModel.DecorationItemData x, DecorationsPaneViewModel.DecorationItemData y)
            {
                // Sort by stored or not (stored first), then by unlocked or not (unlocked first)
                // Then sort by alphabetical order
                if (x == null && y == null)
                {
                    return 0;
                }
                
                if (x != null && y == null)
                {
                    return -1;
                }
                
                if (x == null)
                {
                    return 1;
                }
                
                if (x.isStored != y.isStored)
                {
                    return x.isStored ? -1 : 1;
                }
				
                if (x.isUnlocked != y.isUnlocked)
                {
                    return x.isUnlocked ? -1 : 1;
                }
                
                // Ties on both flags fall back to String.Compare on the localized names, which is
                // culture-sensitive, so two stored, unlocked items can change order when the
                // language changes.
                var xText = Localization.GetText(x.decorationData.nameLocalizationId);
                var yText = Localization.GetText(y.decorationData.nameLocalizationId);
                return String.Compare(xText, yText);
            }
        }

        [SerializeField]
        private CanvasGroup m_decorationsPaneCG;

        [SerializeField]
        private RectTransform m_gridParent;

        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private ScrollRect m_bottomScrollRect;
        [SerializeField]
        private ContentSizeFitter m_contentSizeFitter;
        [SerializeField]
        private Button m_infoButton;

        [SerializeField]
        private LocationDecorationUIObject[] m_locationDecorationUIObjects;

        [SerializeField]
        private DecorationDetailView m_decorationDetailView;

        [SerializeField]
        private NpcItemView m_npcItemView;

        [SerializeField]
        private Transform m_fakePinkHouseParent;

        [SerializeField]
        private Transform m_fakePinkHousePurchaseParent;

        [SerializeField]
        private Button m_fakePurchaseButtonParent;

        [SerializeField]
        private Button m_nextSubTabButton;

        [SerializeField]
        private Button m_previousSubTabButton;

        [SerializeField]
        private AudioClip m_purchaseSFX;

        [SerializeField]
        private GameObject m_ftueScrimObject;

        /// <summary>
        /// Set during the grid build to the unlocked item whose id matches the location's recently
        /// unlocked id. CenterOnLastUnlocked reads it and then clears it.
        /// </summary>
        private NpcItemView m_lastRecentlyUnlockedSmurf;
        private string m_currentSubTabLocation = string.Empty;
        /// <summary>
        /// These hold the real tutorial item in the grid and the fake copy laid over it. Both are
        /// set only when that item is built while the store tutorial is still pending.
        /// </summary>
        private NpcItemView m_pinkHouseForFTUE;
        private NpcItemView m_fakePinkHouseForFTUE;
        /// <summary>
        /// Every item view the grid has created, including the fake tutorial copy, so
        /// RemoveAllDecorations can destroy them all.
        /// </summary>
        private List<NpcItemView> decorationItems;
        private LocationDecorationUIObject m_currentLocationDecorationObject;
        private bool m_isLoadingDecorations;
        /// <summary>
        /// Reused by GetWorldCorners calls, which fill it with four corners in the order
        /// bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        private Vector3[] m_worldCornersCache = new Vector3[4];
        /// <summary>
        /// The real tutorial item's buy action. It is saved so ClearPurchaseFTUE2 can run the real
        /// purchase when the fake purchase button is clicked.
        /// </summary>
        private Action m_FTUEBuyAction;

        /// <summary>
        /// Index of the selected tab in m_locationDecorationUIObjects, used by the arrow buttons
        /// and by AdjustTabPositionIfOutsideViewport. It is kept alongside m_currentSubTabLocation,
        /// which holds the same tab's location id.
        /// </summary>
        private int m_currentSubTabIndex;

        #region Monobehaviours

        /// <summary>
        /// Turns the tutorial scrim off and, after one frame, deactivates the pane's GameObject.
        /// Deactivating the object also ends this coroutine, since coroutines stop when their
        /// GameObject goes inactive.
        /// </summary>
        private IEnumerator Start()
        {
            m_ftueScrimObject.SetActive(false);
            yield return null;
            this.gameObject.SetActive(false);
        }

        #endregion

        #region public functions
        /// <summary>
        /// Removes the info-button, arrow and CancelEvent handlers that SetDisplayRoutine adds, so
        /// the next refresh does not add them a second time. RemoveAllDecorations also stops every
        /// running coroutine, which cuts off a grid still being built or a pending scroll
        /// reactivation. The pane is hidden by alpha only; its GameObject stays active.
        /// </summary>
        public void HidePane()
        {
            RemoveAllDecorations();
            m_decorationsPaneCG.alpha = 0;
            if (m_infoButton)
            {
                m_infoButton.onClick.RemoveListener(ViewModel.InfoButtonClicked);
            }

            if (m_previousSubTabButton)
            {
                m_previousSubTabButton.onClick.RemoveListener(HandlePreviousSubTabButtonClick);
            }

            if (m_nextSubTabButton)
            {
                m_nextSubTabButton.onClick.RemoveListener(HandleNextSubTabButtonClick);
            }

            m_decorationDetailView.CancelEvent -= OnDecorationDetailViewCancelClicked;

            if (m_decorationDetailView.gameObject.activeSelf)
            {
                m_decorationDetailView.HideView();
            }

            // Restores the arrows in case the open detail view had disabled them.
            m_nextSubTabButton.interactable = true;
            m_previousSubTabButton.interactable = true;
        }

        /// <summary>
        /// Re-enables the arrows that buyButtonAction disables while the detail view is open.
        /// </summary>
        private void OnDecorationDetailViewCancelClicked()
        {
            m_nextSubTabButton.interactable = true;
            m_previousSubTabButton.interactable = true;
        }

        /// <summary>
        /// First tutorial step. It returns at once unless the fake tutorial item was built;
        /// otherwise it shows the scrim, attaches the caller's handler to the fake item and places
        /// it over the real item a frame later.
        /// </summary>
        public void SetupPurchaseFTUE1(UnityEngine.Events.UnityAction onClick)
        {
            if (!m_fakePinkHouseForFTUE)
            {
                return;
            }

            m_ftueScrimObject.SetActive(true);
            m_fakePinkHouseForFTUE.AddButtonEvent(onClick);
            StartCoroutine(DelaySetupPurchaseFtue1());
        }

        private IEnumerator DelaySetupPurchaseFtue1()
        {
            // Waits a frame before measuring and centering on the real item's position.
            yield return null;
            CenterOnItem(m_pinkHouseForFTUE.transform);
            var originalParent = m_fakePinkHouseParent.parent;
            // Parenting the fake holder to the real item and zeroing its anchored position puts it
            // on the real item's anchor point.
            m_fakePinkHouseParent.SetParent(m_pinkHouseForFTUE.transform);
            m_fakePinkHouseParent.gameObject.SetActive(true);
            m_fakePinkHouseParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // The fake item's click also runs ClearPurchaseFTUE1, which hides the overlay and
            // removes this handler again.
            m_fakePinkHouseForFTUE.AddButtonEvent(ClearPurchaseFTUE1);
            yield return null;
            // A frame later the holder returns to its own parent with worldPositionStays true, so
            // it keeps its place over the real item without being a child of it.
            m_fakePinkHouseParent.SetParent(originalParent, true);
        }

        public void ClearPurchaseFTUE1()
        {
            m_fakePinkHouseParent.gameObject.SetActive(false);
            m_fakePinkHouseForFTUE.RemoveButtonEvent(ClearPurchaseFTUE1);
        }

        /// <summary>
        /// Second tutorial step, for the purchase popup. It hides the scrim, shows the localized
        /// Free text as the price and shows the fake purchase button, adding the caller's handler
        /// before ClearPurchaseFTUE2.
        /// </summary>
        public void SetupPurchaseFTUE2(UnityEngine.Events.UnityAction onClick)
        {
            m_ftueScrimObject.SetActive(false);
            m_decorationDetailView.ForcePriceForFTUE(Localization.GetText("Free"));
            m_fakePinkHousePurchaseParent.gameObject.SetActive(true);
            m_fakePurchaseButtonParent.onClick.AddListener(onClick);
            m_fakePurchaseButtonParent.onClick.AddListener(ClearPurchaseFTUE2);
        }

        /// <summary>
        /// Runs the saved buy action, which shows the real item's place button, raises its quantity
        /// and calls BuyDecoration. It then closes the fake purchase overlay and the detail view
        /// and unhooks itself from the fake button.
        /// </summary>
        public void ClearPurchaseFTUE2()
        {
            m_FTUEBuyAction();
            m_fakePinkHousePurchaseParent.gameObject.SetActive(false);
            m_decorationDetailView.gameObject.SetActive(false);
            m_fakePurchaseButtonParent.onClick.RemoveListener(ClearPurchaseFTUE2);
        }

        #endregion

        #region private functions
        /// <summary>
        /// Stops all coroutines before destroying anything, so an unfinished CreateDecorationViews
        /// cannot keep adding items to the list being cleared. With a null or empty list it still
        /// stops the coroutines and then returns.
        /// </summary>
        private void RemoveAllDecorations()
        {
            StopAllCoroutines();
            if (decorationItems == null || decorationItems.Count <= 0)
            {
                return;
            }
            
            for (var i = 0; i < decorationItems.Count; i++)
            {
                Destroy(decorationItems[i].gameObject);
            }
            decorationItems.Clear();
        }

        /// <summary>
        /// Runs on every refresh. Until the store tutorial has been shown, the pane opens on
        /// villageLocation; otherwise it opens on the view model's current location, or on the
        /// first tab when that location is empty.
        /// </summary>
        private IEnumerator SetDisplayRoutine()
        {
            m_nextSubTabButton.interactable = true;
            m_previousSubTabButton.interactable = true;

            // Removing before adding keeps one handler each when a refresh comes before HidePane.
            if (m_infoButton)
            {
                m_infoButton.onClick.RemoveListener(ViewModel.InfoButtonClicked);
                m_infoButton.onClick.AddListener(ViewModel.InfoButtonClicked);
            }

            if (m_previousSubTabButton)
            {
                m_previousSubTabButton.onClick.RemoveListener(HandlePreviousSubTabButtonClick);
                m_previousSubTabButton.onClick.AddListener(HandlePreviousSubTabButtonClick);
            }

            if (m_nextSubTabButton)
            {
                m_nextSubTabButton.onClick.RemoveListener(HandleNextSubTabButtonClick);
                m_nextSubTabButton.onClick.AddListener(HandleNextSubTabButtonClick);
            }

            m_decorationDetailView.CancelEvent -= OnDecorationDetailViewCancelClicked;
            m_decorationDetailView.CancelEvent += OnDecorationDetailViewCancelClicked;

            m_decorationsPaneCG.alpha = 1;
            if (!ViewModel.IsStoreFTUEShown())
            {
                m_currentSubTabLocation = "villageLocation";
            }
            else
            {
                m_currentSubTabLocation = ViewModel.GetCurrentLocation();
            }

            for (var i = 0; i < m_locationDecorationUIObjects.Length; i++)
            {
                var tempLocationDecorationUiObject = m_locationDecorationUIObjects[i];
                // An empty location id takes the first tab, and any tab whose id matches later
                // becomes the current tab object.
                if (string.IsNullOrEmpty(m_currentSubTabLocation) && i == 0)
                {
                    m_currentSubTabLocation = tempLocationDecorationUiObject.locationId;
                    m_currentLocationDecorationObject = tempLocationDecorationUiObject;
                }

                if (!string.IsNullOrEmpty(m_currentSubTabLocation) && tempLocationDecorationUiObject.locationId == m_currentSubTabLocation)
                {
                    m_currentLocationDecorationObject = tempLocationDecorationUiObject;
                }

                var tempLocationData = CollectionLocationDatabase.Instance.GetLocationData(tempLocationDecorationUiObject.locationId);
                var isUnlocked = ViewModel.IsLocationUnlocked(tempLocationDecorationUiObject.locationId);
                // Copied into a per-iteration local because a for loop's index is one shared
                // variable; without the copy, every lambda would see the index's final value.
                var tabIndex = i;
                // The tab's handler from an earlier refresh goes first, so a click runs only this
                // refresh's one.
                tempLocationDecorationUiObject.tabButton.onClick.RemoveAllListeners();
                if (isUnlocked)
				{
					tempLocationDecorationUiObject.lockAnimator.SetBool("isLocked", false);
					tempLocationDecorationUiObject.lockAnimator.SetTrigger("Reset");
					tempLocationDecorationUiObject.tabButton.onClick.AddListener(
				        () =>
				        {
				            HandleTabButtonClickEvent(tabIndex, tempLocationDecorationUiObject);
				        });
				}
				else
				{
					tempLocationDecorationUiObject.lockAnimator.SetBool("isLocked", true);
					tempLocationDecorationUiObject.lockAnimator.SetTrigger("Reset");
					tempLocationDecorationUiObject.tabButton.onClick.AddListener(
						() =>
						{
							// A locked tab only shows a tooltip, and only when the location
							// database has data for it.
							if (tempLocationData.HasValue)
							{
								HandleLockedTabClickEvent(tempLocationData.Value, tempLocationDecorationUiObject.tabButton.transform);
							}
						});
				}

                // Every tab starts inactive. This also clears the selected tab's marker, so the
                // simulated click below gets past HandleTabButtonClickEvent's already-active check
                // and rebuilds the grid.
                tempLocationDecorationUiObject.activeTabObject.SetActive(false);
                if (tempLocationDecorationUiObject.locationId == m_currentSubTabLocation)
                {
                    // Simulates a click, running the listener added above. For an unlocked tab
                    // this selects it and starts the grid build.
                    tempLocationDecorationUiObject.tabButton.onClick.Invoke();
                }

                // A badge shows the unseen count only on an unlocked tab that is not selected. For
                // example, an unlocked tab with 3 unseen items reads 3, while the selected tab
                // with the same count hides its badge.
                if (tempLocationDecorationUiObject.badgeObject != null)
                {
                    if (isUnlocked)
                    {
                        var numOfUnseenNpcs = ViewModel.GetUnseenNpcCountForLocation(tempLocationDecorationUiObject.locationId);
                        if (numOfUnseenNpcs > 0
                            && m_currentSubTabLocation != tempLocationDecorationUiObject.locationId)
                        {
                            tempLocationDecorationUiObject.badgeObject.SetActive(true);
                            tempLocationDecorationUiObject.badgeNumberText.text = numOfUnseenNpcs.ToString();
                        }                          
                        else
                        { 
                            tempLocationDecorationUiObject.badgeObject.SetActive(false);
                        }                               
                    }
                    else
                    {
                        tempLocationDecorationUiObject.badgeObject.SetActive(false);
                    }
                }
            }

            yield return null;
        }

        /// <summary>
        /// Records the index first, even when the click is then ignored because that tab is already
        /// selected and marked active. Otherwise it moves the active marker, scrolls the tab strip
        /// to show the tab, destroys the old grid and starts a new build before notifying the view
        /// model.
        /// </summary>
        private void HandleTabButtonClickEvent(int tabIndex, LocationDecorationUIObject uiLocationDecorationUiObject)
        {
            m_currentSubTabIndex = tabIndex;
            if (m_currentLocationDecorationObject.locationId == uiLocationDecorationUiObject.locationId
                && m_currentLocationDecorationObject.activeTabObject.activeSelf)
            {
                return;
            }
            if (uiLocationDecorationUiObject.badgeObject != null)
            {
                uiLocationDecorationUiObject.badgeObject.SetActive(false);
            }

            m_currentLocationDecorationObject.activeTabObject.SetActive(false);
            m_currentLocationDecorationObject = uiLocationDecorationUiObject;
            m_currentSubTabLocation = uiLocationDecorationUiObject.locationId;
            uiLocationDecorationUiObject.activeTabObject.SetActive(true);

            AdjustTabPositionIfOutsideViewport();
            RemoveAllDecorations();
            StartCoroutine(CreateDecorationViews());
            ViewModel.HandleTabClickedEvent(m_currentSubTabLocation);
        }

        /// <summary>
        /// Scrolls the bottom tab strip sideways just enough to bring the selected tab inside the
        /// viewport; corners 0 and 3 are bottom-left and bottom-right. For example, a tab from x -5
        /// to -3 in a viewport from -4 to 4 gives diff -1, and moving the content by +1 puts the
        /// tab's left edge on the viewport's left edge.
        /// </summary>
        private void AdjustTabPositionIfOutsideViewport()
        {
            var rectCurrent = m_locationDecorationUIObjects[m_currentSubTabIndex].rectTransform;
            rectCurrent.GetWorldCorners(m_worldCornersCache);
            var tabMinX = m_worldCornersCache[0].x;
            var tabMaxX = m_worldCornersCache[3].x;

            // This call overwrites the cache, which is why the tab's edges were read out first.
            m_bottomScrollRect.viewport.GetWorldCorners(m_worldCornersCache);
            var contentMinX = m_worldCornersCache[0].x;
            var contentMaxX = m_worldCornersCache[3].x;

            var diff = 0f;
            if (tabMinX < contentMinX)
            {
                diff = (tabMinX - contentMinX);
            }
            else if (tabMaxX > contentMaxX)
            {
                diff = (tabMaxX - contentMaxX);
            }

            var rect = m_bottomScrollRect.content;
            rect.position -= Vector3.right * diff;
        }

        private void HandleLockedTabClickEvent(CollectionLocationData collectionLocationData, Transform positionOfButton)
        {
            // Fills the tooltip with the location's required level as its single field and opens
            // it 0.5 world units above the button.
            var toolTip = ToolTipService.instance.GetToolTip<ToolTipText>("DecorationTabLockedText");
            toolTip.toolTipText.fields = new[] { collectionLocationData.RequiredLevelNumber.ToString() };
            toolTip.toolTipText.id = "DecorationSubTabLocked_Text";
            ToolTipService.instance.OpenAt(toolTip, positionOfButton.position + new Vector3(0f, 0.5f, 0f));
        }

        /// <summary>
        /// Moves one tab to the right only if that tab exists and is unlocked. A locked neighbour
        /// is not skipped, so the arrow then does nothing; with 4 tabs and index 3 selected, index
        /// 4 is out of range and nothing happens.
        /// </summary>
        private void HandleNextSubTabButtonClick()
        {
            var desiredTabIndex = 0;
            desiredTabIndex = m_currentSubTabIndex;
            desiredTabIndex++;

            if (desiredTabIndex <= m_locationDecorationUIObjects.Length - 1)
            {
                var nextTabObject = m_locationDecorationUIObjects[desiredTabIndex];
                if (ViewModel.IsLocationUnlocked(nextTabObject.locationId))
                {
                    HandleTabButtonClickEvent(desiredTabIndex, nextTabObject);
                }           
            }
        }

        /// <summary>
        /// Works like the next-tab handler: index 0 has no previous tab, and a locked previous tab
        /// blocks the move.
        /// </summary>
        private void HandlePreviousSubTabButtonClick()
        {
            var desiredTabIndex = 0;
            desiredTabIndex = m_currentSubTabIndex;
            desiredTabIndex--;

            if (desiredTabIndex >= 0)
            {
                var nextTabObject = m_locationDecorationUIObjects[desiredTabIndex];
                if (ViewModel.IsLocationUnlocked(nextTabObject.locationId))
                {
                    HandleTabButtonClickEvent(desiredTabIndex, nextTabObject);
                }
            }
        }

        /// <summary>
        /// Sorts a copy, so the view model's own list keeps its order. List.Sort is not stable, so
        /// items equal on every key may come out in any order.
        /// </summary>
        private List<DecorationsPaneViewModel.DecorationItemData> GetSortedDecorationList(List<DecorationsPaneViewModel.DecorationItemData> unsortedList)
        {
            var sortedList = new List<DecorationsPaneViewModel.DecorationItemData>(unsortedList);
            sortedList.Sort(new DecorationsSorter());
            return sortedList;
        }

        /// <summary>
        /// Builds the grid for m_currentSubTabLocation one item per frame, so RemoveAllDecorations
        /// or HidePane can stop it part way. The recentering and PaneLoaded run only after every
        /// item has been built.
        /// </summary>
        private IEnumerator CreateDecorationViews()
        {
            //Reset scroll position
            var contentAnchoredPosition = scrollRect.content.anchoredPosition;
            contentAnchoredPosition.y = 0;
            scrollRect.content.anchoredPosition = contentAnchoredPosition;;

            decorationItems = new List<NpcItemView>();
            var locationDecorationsList = ViewModel.GetDecorationsForLocation(m_currentSubTabLocation);
            var sortedList = GetSortedDecorationList(locationDecorationsList);;
            var recentlyUnlockedId = ViewModel.GetRecentlyUnlockedId(m_currentSubTabLocation);
            // True while the store tutorial is still pending, the opposite of IsStoreFTUEShown.
            var isShowingStoreFtue = !ViewModel.IsStoreFTUEShown();
            for (var i = 0; i < sortedList.Count; i++)
            {
                if (sortedList[i] == null)
                {
                    LogIt.Error(this, "null sortedList[" + i + "]");
                    continue;
                }

                // Items with nothing stored that can neither be bought nor won from a rainbow
                // chest are left out of the grid.
                if (sortedList[i].quantityStored == 0 
                    && sortedList[i].decorationData.isRainbowChestable == false 
                    && sortedList[i].decorationData.isPurchaseable == false)
                {
                    continue;
                }
                var tempDecorationItemData = sortedList[i];
                // These locals are declared inside the loop, so each closure below captures its
                // own item view and data.
                var tempItemView = Instantiate(m_npcItemView, Vector3.zero, Quaternion.identity, m_gridParent);
                tempItemView.transform.localPosition = Vector3.zero;
                Action<Vector3, string> npcPlaceAction = (position, npcId) =>
                {
                    ViewModel.PlaceDecoration(position, npcId);
                };

                // Run by the detail view after a purchase. It shows the place button, raises the
                // shown quantity and passes the item's world position to BuyDecoration.
                Action buyActionFromDetailView = () =>
                {
                    if (m_infoButton)
                    {
                        m_infoButton.gameObject.SetActive(true);
                    }

                    tempItemView.ShowPlaceButton();
                    tempItemView.IncrementQuanity();
                    ViewModel.BuyDecoration(tempDecorationItemData, tempItemView.transform.position);

                    if (m_purchaseSFX)
                    {   
                        AudioManager.instance.PlaySoundEffect(m_purchaseSFX);
                    }
                };

                Action cancelActionFromDetailView = () =>
                {
                    if (m_infoButton)
                    {
                        m_infoButton.gameObject.SetActive(true);
                    }
                };

                Action<Vector3> showNotEnoughCurrency = pos =>
                {
                    ViewModel.ShowNotEnoughCurrency(pos);
                };
                // Opens the shared detail view with a new view model for this item and disables
                // the arrows. Cancel, HidePane or the next refresh re-enables them.
                Action buyButtonAction = () =>
                {
                    var decorationDetailViewModel = new DecorationDetailViewModel(tempDecorationItemData.decorationData
                                                                                    , tempDecorationItemData.npcItemPrice
                                                                                    , tempDecorationItemData.isQuestObject
                                                                                    , buyActionFromDetailView
                                                                                    , cancelActionFromDetailView
                                                                                    , showNotEnoughCurrency);
                    m_decorationDetailView.gameObject.SetActive(true);
                    m_decorationDetailView.ViewModel = decorationDetailViewModel;
                    m_nextSubTabButton.interactable = false;
                    m_previousSubTabButton.interactable = false;

                    if (m_infoButton)
                    {
                        m_infoButton.gameObject.SetActive(false);
                    }
                };
                // Only unlocked items are compared with the recently unlocked id. If several
                // match, the last one built wins.
                var isRecentlyUnlocked = false;
                if (sortedList[i].isUnlocked)
                {
                    isRecentlyUnlocked = recentlyUnlockedId == sortedList[i].decorationId;
                    if (isRecentlyUnlocked)
                    {
                        m_lastRecentlyUnlockedSmurf = tempItemView;
                    }
                }

                var tempItemViewModel = new NpcItemViewModel(sortedList[i].decorationData,
                                                             NpcType.DECORATION,
                                                             sortedList[i].npcItemPrice,
                                                             sortedList[i].isStored,
                                                             sortedList[i].isQuestObject,
                                                             sortedList[i].quantityStored,
                                                             sortedList[i].isUnlocked,
                                                             sortedList[i].isBuyable,
                                                             isRecentlyUnlocked,
                                                             sortedList[i].isSeenByPlayer,
                                                             npcPlaceAction,
                                                             buyButtonAction);
                tempItemView.ViewModel = tempItemViewModel;
                decorationItems.Add(tempItemView);
                // Yields after each item, so building the grid takes one frame per item.
                yield return null;

                //Add fake Heart Gate view with action before button is clicked
                const string ftueDecorId = "HeartGateDecor";
                if (sortedList[i].decorationId == ftueDecorId)
                {
                    // The fake copy goes into decorationItems, so it is destroyed with the grid.
                    // Its holder is moved 10000 units left until DelaySetupPurchaseFtue1 lays it
                    // over the real item.
                    if (isShowingStoreFtue)
                    {
                        m_FTUEBuyAction = buyActionFromDetailView;
                        m_pinkHouseForFTUE = tempItemView;
                        m_fakePinkHouseForFTUE = Instantiate(m_npcItemView, Vector3.zero, Quaternion.identity, m_fakePinkHouseParent);
                        m_fakePinkHouseForFTUE.SetFtuiItem();
                        m_fakePinkHouseForFTUE.transform.localPosition = Vector3.zero;
                        var tempItemViewModelPurchaseObject = new NpcItemViewModel(sortedList[i].decorationData,
                                                                       NpcType.DECORATION,
                                                                       sortedList[i].npcItemPrice,
                                                                       false,
                                                                       true,
                                                                       true,
                                                                       false,
                                                                       true,
                                                                       npcPlaceAction,
                                                                       buyButtonAction);
                        m_fakePinkHouseParent.gameObject.SetActive(true);
                        m_fakePinkHouseForFTUE.ViewModel = tempItemViewModelPurchaseObject;
                        decorationItems.Add(m_fakePinkHouseForFTUE);
                        m_fakePinkHouseParent.transform.position = Vector3.left * 10000f;
                        m_ftueScrimObject.SetActive(true);

                        //The original item gets the same view model as the fake one placed over it
                        tempItemView.ViewModel = tempItemViewModelPurchaseObject;

                        //Wait until the view properties are updated
                        yield return new WaitForEndOfFrame();
                    }
                }

                //Fix Scrollbar from setting active
                if (m_contentSizeFitter)
                {
                    // Disabling and re-enabling the fitter marks its layout for rebuild after each
                    // new item.
                    m_contentSizeFitter.enabled = false;
                    m_contentSizeFitter.enabled = true;
                }
            }

            // Runs after the loop, so it sees the last recently unlocked item the build found.
            CenterOnLastUnlocked();
            ViewModel.PaneLoaded();
        }

        /// <summary>
        /// Locks vertical scrolling, then takes one of two paths. With a recently unlocked item, it
        /// centers on it, plays its unlock sequence, clears the id so later visits do not repeat it
        /// and restores scrolling after 0.8 seconds; otherwise it restores scrolling at once.
        /// Either way the field is reset.
        /// </summary>
        private void CenterOnLastUnlocked()
        {
            DeactivateScrollView();

            if (m_lastRecentlyUnlockedSmurf != null)
            {
                CenterOnItem(m_lastRecentlyUnlockedSmurf.transform);
                m_lastRecentlyUnlockedSmurf.ShowUnlockSequence();
                ViewModel.ClearRecentlyUnlockedId(m_currentSubTabLocation);
                StartCoroutine(DelayScrollActivation());
            }
            else
            {
                ActiveScrollView();
            }
            m_lastRecentlyUnlockedSmurf = null;
        }

        private IEnumerator DelayScrollActivation()
        {
            yield return new WaitForSeconds(0.8f);
            ActiveScrollView();
        }

        private void ActiveScrollView()
        {
            if (scrollRect != null)
            {
                scrollRect.vertical = true;
            }
        }

        private void DeactivateScrollView()
        {
            if (scrollRect != null)
            {
                scrollRect.vertical = false;
            }
        }

        /// <summary>
        /// First shifts the content by the negative of the target's world y, which brings the
        /// target to world y 0. It then measures the content in the scroll rect's local space and
        /// pulls it back if that left a gap. For example, a content bottom at -200 against a view
        /// bottom at -300 gives yOffset 100 and moves the content down 100.
        /// </summary>
        private void CenterOnItem(Transform target)
        {
            var targetPos = target.position.y;
            var diff = -targetPos;
            scrollRect.content.position += Vector3.up * diff;

            //Now that target is at the top, see if we scroll too far and need to fix it
            var rt = scrollRect.GetComponent<RectTransform>();
            // Both bounds are in the scroll rect's local space: the view comes from its rect, and
            // the content from its world corners passed through worldToLocalMatrix.
            Bounds viewBounds = new Bounds(rt.rect.center, rt.rect.size);
            Vector3 contentMinPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 contentMaxPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Matrix4x4 viewToLocalMatrix = rt.worldToLocalMatrix;

            var worldCornersArray = new Vector3[4];
            scrollRect.content.GetWorldCorners(worldCornersArray);
            for (var i = 0; i < 4; i++)
            {
                Vector3 vCorner = viewToLocalMatrix.MultiplyPoint3x4(worldCornersArray[i]);
                contentMinPosition = Vector3.Min(vCorner, contentMinPosition);
                contentMaxPosition = Vector3.Max(vCorner, contentMaxPosition);
            }

            // Starting at the min corner with zero size and encapsulating the max corner gives the
            // content's exact box.
            Bounds ContentBounds = new Bounds(contentMinPosition, Vector3.zero);
            ContentBounds.Encapsulate(contentMaxPosition);

			if (ContentBounds.min.y > viewBounds.min.y)
			{
				var yOffset = ContentBounds.min.y - viewBounds.min.y;
				scrollRect.content.anchoredPosition -= Vector2.up * yOffset;
			}
			else
			{
				// Otherwise, a content top lower than the view top is raised by the difference.
				if (ContentBounds.max.y < viewBounds.max.y)
				{
					var yOffset = viewBounds.max.y - ContentBounds.max.y;
					scrollRect.content.anchoredPosition += Vector2.up * yOffset;
				}
			}
        }

        #endregion

        /// <summary>
        /// Each refresh runs the full display setup as a coroutine.
        /// </summary>
        protected override void RefreshView()
        {
            StartCoroutine(SetDisplayRoutine());
        }

        /// <summary>
        /// Any property change refreshes the whole pane; the key is not used.
        /// </summary>
        protected override void RefreshProperty(string key)
        {
            this.RefreshView();
        }
    }
}
