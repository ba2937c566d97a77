/*
 * A friend row in the send-lives list: UpdatePlayerInfo sets the friend's id and name, and each
 * toggle change raises ToggleEvent with the new state and that id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Smurfs
{
    /// <summary>A friend in the send-lives list; ticking it raises ToggleEvent with the friend's id.</summary>
    public class SendLivesItem : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_toggle;

        [SerializeField]
        private Text m_nameText;

        private string m_fbId;

        public event Action<bool, string> ToggleEvent;

        private void Awake()
        {
            m_toggle.onValueChanged.AddListener(HandleToggleChanged);
        }

        public void UpdatePlayerInfo(string fbId, string fbName)
        {
            m_fbId = fbId;
            m_nameText.text = fbName;
        }

        /// <summary>
        /// Setting isOn raises onValueChanged only when the value changes, so this also raises
        /// ToggleEvent unless the toggle is already on.
        /// </summary>
        public void ActivateItem()
        {
            m_toggle.isOn = true;
        }

        public void DisableItem()
        {
            m_toggle.isOn = false;
        }

        private void HandleToggleChanged(bool isOn)
        {
            if (ToggleEvent != null)
            {
                ToggleEvent(isOn, m_fbId);
            }
        }
    }
}
