// Stand-in for the push-messaging service that tells other players of a gift: it keeps each
// message it is given in Outbox; nothing leaves this machine.
using System.Collections.Generic;

namespace Messaging
{
    public class Message
    {
        public string To;
        public string Type;
        public string From;
    }

    public static class MessagingService
    {
        public static readonly List<Message> Outbox = new List<Message>();

        /// <summary>Queues the message; false when it has no recipient.</summary>
        public static bool Send(string to, string type, string from)
        {
            if (string.IsNullOrEmpty(to))
                return false;
            Outbox.Add(new Message { To = to, Type = type, From = from });
            return true;
        }
    }
}
