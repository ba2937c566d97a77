// Stand-in for the rewarded-video ad service: no ads are fetched or shown. The host says whether
// a video is available and whether the viewer watches it to the end; the service answers with
// that and counts what it played.
using System;
using UnityEngine;

namespace QuameVio.Services
{
    public class AdService : MonoBehaviour
    {
        public bool videoAvailable = true;
        public bool viewerWatchesToEnd = true;
        public bool consentGiven;
        public int videosPlayed;

        public bool IsInitialized { get; private set; }

        private void Awake()
        {
            IsInitialized = true;
        }

        public void RequestVideo(Enum placement, Action<bool> onVideoLoaded)
        {
            onVideoLoaded(videoAvailable);
        }

        public void PlayVideo(Enum placement, Action<bool> onVideoFinished)
        {
            videosPlayed++;
            onVideoFinished(viewerWatchesToEnd);
        }

        public void ShowGdprConsentDialog(Action onConsentPopupFailed, Action<bool> onConsentPopupCompleted)
        {
            onConsentPopupCompleted(consentGiven);
        }
    }
}
