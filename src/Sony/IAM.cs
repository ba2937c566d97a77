using System;
using System.Collections.Generic;

namespace Sony
{
    public enum IAMState
    {
        NONE,
        REQUESTED,
        DISPLAYED
    }

    /// <summary>
    /// In-app messages: a request names the game event that may trigger one, and the message
    /// service shows it through SwrveMessageListener; lastRequestor is the event of the message
    /// being requested or shown.
    /// </summary>
    public static class IAM
    {
        public static IAMState InAppMessageStatus;
        public static string lastRequestor;

        public static void Request(string eventName, Dictionary<string, string> payload, Action onShown, Action onNotShown)
        {
            lastRequestor = eventName;
            InAppMessageStatus = IAMState.REQUESTED;
            SonyLog.Log("IAM", "Requested in-app message for " + eventName);
        }

        public static void Dismiss()
        {
            InAppMessageStatus = IAMState.NONE;
            lastRequestor = null;
        }
    }

    /// <summary>Keeps the game's own input off while an in-app message is shown.</summary>
    public static class IAMBlocker
    {
        public static bool IsBlocking { get; private set; }

        public static void Enable()
        {
            IsBlocking = true;
        }

        public static void Disable()
        {
            IsBlocking = false;
        }
    }

    /// <summary>
    /// Links into the game from messages and pushes; savedDeeplink waits until the game can open it.
    /// </summary>
    public static class Deeplinks
    {
        public static string savedDeeplink;

        public static void Process(string deeplink)
        {
            SonyLog.Log("Deeplinks", "Opening " + deeplink);
            savedDeeplink = deeplink;
        }
    }
}
