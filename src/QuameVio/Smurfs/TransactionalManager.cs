using System;
using System.Collections.Generic;
using System.Linq;
using Messaging;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>Tells other players, through the messaging service, what this player did for them.</summary>
    public class TransactionalManager : MonoBehaviour
    {
        public enum NotificationType
        {
            HeartSent
        }

        public static TransactionalManager instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>One message per recipient, from the player's Facebook id; the callback gets whether all went.</summary>
        public void SendNotifications(NotificationType type, List<string> recipientIds, Action<bool> callback)
        {
            var from = SmurfsSaveService.Instance.playerData.facebookId;
            var sent = recipientIds.Select(to => MessagingService.Send(to, type.ToString(), from)).ToList();
            if (callback != null)
            {
                callback(sent.All(ok => ok));
            }
        }
    }
}
