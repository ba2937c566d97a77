using System;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A popup: Open shows it and runs the intro (OnIntroStart, then OnIntroEnd), Close runs the
    /// outro (OnOutroStart, then OnOutroEnd) and hides it.
    /// </summary>
    public class Popup : MonoBehaviour, IPopup
    {
        public event Action<IPopup> IntroStartEvent;

        public void Open()
        {
            gameObject.SetActive(true);
            OnIntroStart();
            OnIntroEnd();
        }

        public void Close()
        {
            OnOutroStart();
            OnOutroEnd();
            gameObject.SetActive(false);
        }

        protected virtual void OnIntroStart()
        {
            if (IntroStartEvent != null)
            {
                IntroStartEvent(this);
            }
        }

        protected virtual void OnIntroEnd()
        {
        }

        protected virtual void OnOutroStart()
        {
        }

        protected virtual void OnOutroEnd()
        {
        }

        /// <summary>Per-frame hook for popups that poll, such as the coin store's purchase results.</summary>
        protected virtual void Update()
        {
        }

        /// <summary>The device's back button closes the popup.</summary>
        protected virtual void OnBackButton()
        {
            NewPopupService.Instance.ClosePopup(this);
        }
    }

    /// <summary>A popup with a close button; a click raises CloseEvent for whoever opened it.</summary>
    public class ClosePopup : Popup
    {
        public event Action CloseEvent;

        [SerializeField] protected Button m_closeButton;

        protected virtual void OnEnable()
        {
            m_closeButton.onClick.AddListener(OnCloseClicked);
        }

        protected virtual void OnDisable()
        {
            m_closeButton.onClick.RemoveListener(OnCloseClicked);
        }

        protected virtual void OnCloseClicked()
        {
            DispatchCloseEvent();
        }

        protected override void OnBackButton()
        {
            OnCloseClicked();
        }

        protected void DispatchCloseEvent()
        {
            if (CloseEvent != null)
            {
                CloseEvent();
            }
        }

        public void ToggleCloseButton(bool isOn)
        {
            m_closeButton.gameObject.SetActive(isOn);
        }
    }

    /// <summary>A popup asking yes or no; closing it counts as no.</summary>
    public class ConfirmCancelPopup : ClosePopup
    {
        public event Action ConfirmEvent;
        public event Action CancelEvent;

        [SerializeField] protected Button m_confirmButton;
        [SerializeField] protected Button m_cancelButton;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_confirmButton.onClick.AddListener(DispatchConfirmEvent);
            m_cancelButton.onClick.AddListener(DispatchCancelEvent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_confirmButton.onClick.RemoveListener(DispatchConfirmEvent);
            m_cancelButton.onClick.RemoveListener(DispatchCancelEvent);
        }

        protected override void OnCloseClicked()
        {
            DispatchCancelEvent();
            base.OnCloseClicked();
        }

        private void DispatchConfirmEvent()
        {
            if (ConfirmEvent != null)
            {
                ConfirmEvent();
            }
        }

        private void DispatchCancelEvent()
        {
            if (CancelEvent != null)
            {
                CancelEvent();
            }
        }
    }
}
