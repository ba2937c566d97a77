using System;
using QuameVio.Purchasing;
using UnityEngine;
using UnityEngine.UI;

namespace Pickle
{
    /// <summary>
    /// One coin pack in the store: shows the pack's coins and the store's price for its sku, and
    /// raises Clicked with the sku when pressed.
    /// </summary>
    public class MivilinPurchasingButton : MonoBehaviour
    {
        public event Action<string> Clicked;

        [SerializeField]
        private Button m_button;

        [SerializeField]
        private Text m_coinsText;

        [SerializeField]
        private Text m_priceText;

        public string Sku { get; set; }

        public bool Interactable
        {
            get { return m_button.interactable; }
            set { m_button.interactable = value; }
        }

        private void Awake()
        {
            m_button.onClick.AddListener(() => Clicked.Dispatch(Sku));
        }

        public void UpdateDisplay()
        {
            m_coinsText.text = GameConstants.GetCoinQuantityForIap(Sku).ToString("N0");
            m_priceText.text = PurchaseService.Instance.GetProductPrice(Sku) ?? string.Empty;
        }
    }
}
