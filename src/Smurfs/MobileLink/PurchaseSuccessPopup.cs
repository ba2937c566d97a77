/*
 * A popup that ClosePopup can close, showing the bought product's icon and count; callers set
 * productIcon and quantity, and quantity can only be set.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace Smurfs.MobileLink
{
    /// <summary>Shows what was just bought and how many.</summary>
    public class PurchaseSuccessPopup : ClosePopup
    {
        [SerializeField] private Image m_productImage;
        [SerializeField] private Text m_quantityText;

        public Sprite productIcon
        {
            get { return m_productImage.sprite; }
            set { m_productImage.sprite = value; }
        }

        public int quantity
        {
            // A quantity of 5 shows as x5.
            set { m_quantityText.text = "x" + value; }
        }
    }
}
