/*
 * Fills a confirm/cancel popup with one booster's icon and coin price, both taken from the
 * databases set in the inspector.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Smurfs
{
    /// <summary>Offers one booster for its coin price; attachPoint holds the watch-a-video button.</summary>
    public class BuyBoosterPopup : ConfirmCancelPopup
    {
        public Transform attachPoint;

        [SerializeField] private Image m_boosterImage;
        [SerializeField] private Text m_priceText;
        [SerializeField] private BoosterDatabase m_boosterDatabase;
        [SerializeField] private IconDatabase m_iconDatabase;

        /// <summary>
        /// The icon is found by the booster's name, so a missing sprite leaves the image with a
        /// null sprite. The price is read from the remote setting on each call.
        /// </summary>
        public void DisplayBooster(BoosterType boosterType)
        {
            m_boosterImage.sprite = m_iconDatabase.GetIcon(boosterType);
            m_priceText.text = m_boosterDatabase.GetCoinCost(boosterType).ToString();
        }
    }
}
