// Stand-in for the Facebook SDK: the signed-in player's friends are the ones the host gives it,
// and an app request is kept in SentRequests and answered at once; nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public interface IAppRequestResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
        string Error { get; }
    }

    public class AppRequestResult : IAppRequestResult
    {
        public string RequestID { get; internal set; }
        public IEnumerable<string> To { get; internal set; }
        public string Error { get; internal set; }
        public string Message { get; internal set; }
        public string Data { get; internal set; }
    }

    public static class FB
    {
        /// <summary>The player's friends, id to name.</summary>
        public static readonly Dictionary<string, string> Friends = new Dictionary<string, string>();

        public static readonly List<AppRequestResult> SentRequests = new List<AppRequestResult>();

        /// <summary>Sends a request to friends of the player; any other id makes it fail.</summary>
        public static void AppRequest(string message, IEnumerable<string> to, string data, Action<IAppRequestResult> callback)
        {
            var recipients = to.ToList();
            var strangers = recipients.Where(id => !Friends.ContainsKey(id)).ToList();
            var result = new AppRequestResult { To = recipients, Message = message, Data = data };
            if (recipients.Count == 0 || strangers.Count > 0)
                result.Error = "Not friends: " + string.Join(", ", strangers);
            else
            {
                result.RequestID = (SentRequests.Count + 1).ToString();
                SentRequests.Add(result);
            }
            callback(result);
        }
    }
}
