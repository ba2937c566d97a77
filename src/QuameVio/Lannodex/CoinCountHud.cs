/*
 * Shows the player's coin total and relays shop-button clicks. Init seeds the count and hooks the
 * button, HandleNewCoinCount updates the number later, and ShopButtonClickAction forwards each
 * click to listeners. OnDestroy removes the button listener again.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    [RequireComponent(typeof(UITextInteger))]
    public class CoinCountHud : MonoBehaviour
    {
        [SerializeField]
        private UITextInteger m_countText;

        [SerializeField]
        private Button m_shopButton;

        [SerializeField]
        private Animator m_collectAnim;

        [SerializeField]
        private string m_collectAnimName = "Hit";

        [SerializeField]
        private Animator m_coinCountBounceAnimator;

        [SerializeField]
        private Transform coinIconTransform;

        public event Action ShopButtonClickAction;

        public void Init(int initialAmount)
        {
            // Setting both the amount and the initial value makes the counter show initialAmount
            // from its first frame.
            m_countText.amount = initialAmount;
            m_countText.SetInitialValue(initialAmount);
            Bind();
        }

        public void PlayCoinCollectAnim()
        {
            // Both animators need the named triggers, and the bounce trigger name is fixed as
            // "Bounce".
            m_collectAnim.SetTrigger (m_collectAnimName);
            m_coinCountBounceAnimator.SetTrigger ("Bounce");
        }

        private void Bind()
        {
            // The shop button is optional: without one, no listener is added and
            // ShopButtonClickAction never fires.
            if (m_shopButton)
            {
                m_shopButton.onClick.AddListener(HandleCoinShopButtonClicked);
            }
        }

        private void Unbind()
        {
            if (m_shopButton)
            {
                m_shopButton.onClick.RemoveListener(HandleCoinShopButtonClicked);
            }
        }

        void OnDestroy()
        {
            Unbind();
        }

        void HandleCoinShopButtonClicked()
        {
            if(ShopButtonClickAction != null)
            {
                ShopButtonClickAction();
            }
        }

        public void HandleNewCoinCount(int newCount)
        {
            m_countText.amount = newCount;
        }

        public Transform GetIconTransform()
        {
            return coinIconTransform;
        }
    }
}
