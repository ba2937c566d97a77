/*
 * Holds inspector-assigned references for a debug popup: a player id label, status text, an id
 * input field, a toggle and a submit button. It also declares two loading-state fields. Warning
 * 0649 is suppressed because the inspector sets these fields.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Smurfs
{
    using Windowing;
    using Popups;

    public class CopyPlayerDataDebugPopup : ClosePopup
    {
#pragma warning disable 0649

        [SerializeField]
        private Text m_myPlayerIdText;

        [SerializeField]
        private Text m_statusText;

        [SerializeField]
        private InputField m_playerIdInputField;

        [SerializeField]
        private Toggle m_isFacebookIdToggle;

        [SerializeField]
        private Button m_submitButton;
#pragma warning restore 0649

        private bool m_isLoading;

        private string m_playerIdLoading;
    }
}
