using System;
using Sony;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The watch-a-video button, attached to a popup while that popup offers a rewarded video; a
    /// press plays the video and onVideoFinished tells whether it was watched to the end.
    /// </summary>
    public class RewardedVideoAttachment : MonoBehaviour
    {
        public event Action<bool> onVideoFinished;

        [SerializeField] private Button m_button;

        private Transform m_home;
        private AdLocation m_placement;
        private string m_reward;

        private void Awake()
        {
            m_home = transform.parent;
            m_button.onClick.AddListener(HandleButtonClick);
        }

        public void Attach(Transform attachPoint, AdLocation placement, string reward)
        {
            m_placement = placement;
            m_reward = reward;
            transform.SetParent(attachPoint, false);
            m_button.gameObject.SetActive(true);
        }

        public void Detach()
        {
            transform.SetParent(m_home, false);
            m_button.gameObject.SetActive(false);
        }

        private void HandleButtonClick()
        {
            Advertising.PlayRewardedVideo(m_placement, m_reward, HandleVideoFinished);
        }

        private void HandleVideoFinished(bool didWatch)
        {
            onVideoFinished.Dispatch(didWatch);
        }
    }
}
