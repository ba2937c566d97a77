/*
 * Displays one decoration offer from an IDecorationDetailViewModel. A refresh activates the object
 * and fills in the name, the price and the decoration graphic. The buy button either buys and
 * hides, or asks the model to show the not-enough-currency prompt at the button's position. Cancel
 * notifies the model, hides the view and raises CancelEvent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using QuameVio.Frameworks.Localization;
using QuameVio.Windowing;

namespace QuameVio.Smurfs
{
    public class DecorationDetailView : BaseView<IDecorationDetailViewModel>
    {
        [SerializeField]
        private Transform m_npcPlacement;

        [SerializeField]
        private Text m_npcName;

        [SerializeField]
        private Text m_npcPrice;

        [SerializeField]
        private Button m_buyButton;

        [SerializeField]
        private Button m_cancelButton;

        public event Action CancelEvent;

        private CollectionNpcGraphicLoader m_loader;

        private CollectNpcGraphicController m_npcGraphicController;

        private void Start()
        {
            // The view starts hidden, and the first refresh activates it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Listeners are added on enable and removed on disable, so they exist only while the view
        /// is active and never stack up.
        /// </summary>
        private void OnEnable()
        {
            if (m_buyButton)
            {
                m_buyButton.onClick.AddListener(HandleBuyButtonClick);
            }

            if (m_cancelButton)
            {
                m_cancelButton.onClick.AddListener(HandleCancelButtonClick);
            }
        }

        private void OnDisable()
        {
            if (m_buyButton)
            {
                m_buyButton.onClick.RemoveListener(HandleBuyButtonClick);
            }

            if (m_cancelButton)
            {
                m_cancelButton.onClick.RemoveListener(HandleCancelButtonClick);
            }
        }

        private void HandleCancelButtonClick()
        {
            ViewModel.CancelButtonClick();

            HideView();

            if (CancelEvent != null)
            {
                CancelEvent();
            }
        }

        private void HandleBuyButtonClick()
        {
            if (ViewModel.CanUserPurchase())
            {
                ViewModel.BuyButtonClick();

                HideView();
            }
            else
            {
                ViewModel.ShowNotEnoughCurrency(m_buyButton.transform.position);
            }
        }

        public void HideView()
        {
            // Spawned graphics are removed before deactivating, so the next refresh starts from an
            // empty placement.
            DestroyExistingDecoration();

            gameObject.SetActive(false);
        }

        private void DestroyExistingDecoration()
        {
            // Every child goes, since a destroy only takes effect at the end of the frame and
            // several refreshes in one frame each add a decoration.
            for (var i = m_npcPlacement.childCount - 1; i >= 0; i--)
            {
                var decorationObj = m_npcPlacement.GetChild(i);

                if (decorationObj != null)
                {
                    GameObject.Destroy(decorationObj.gameObject);
                }
            }
        }

        /// <summary>
        /// Only the text changes. RefreshView writes the model's price synchronously, so call this
        /// after the refresh for the forced value to stay.
        /// </summary>
        public void ForcePriceForFTUE(string forcedValue)
        {
            m_npcPrice.text = forcedValue;
        }

        private IEnumerator SetDisplayRoutine()
        {
            if (m_npcName)
            {
                m_npcName.text = Localization.GetText(ViewModel.NpcData.nameLocalizationId);
            }

            if (m_npcPrice)
            {
                m_npcPrice.text = Localization.ConvertInt(ViewModel.NpcPrice);
            }

            DestroyExistingDecoration();

            // Each refresh creates a new loader that replaces the previous one. The graphic is
            // parented under m_npcPlacement.
            m_loader = new CollectionNpcGraphicLoader(CoroutineRunner.Instance);
            m_loader.GetGraphicInstance(ViewModel.NpcData.id, HandleNpcLoadedCallback, m_npcPlacement);

            yield return null;
        }

        private void HandleNpcLoadedCallback(CollectNpcGraphicController obj)
        {
        }

        protected override void RefreshView()
        {
            // Activation has to come first, because Unity cannot start a coroutine on an inactive
            // object.
            gameObject.SetActive(true);

            StartCoroutine(SetDisplayRoutine());
        }

        protected override void RefreshProperty(string key)
        {
            // Any property change triggers a full refresh, and the key is ignored.
            RefreshView();
        }
    }
}
