using System;
using System.Collections.Generic;
using Facebook.Unity;
using QuameVio.Frameworks.Localization;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The player's Facebook side: friends, and lives sent to them as app requests. A friend can
    /// be sent one life a day; the time of the last one is kept in PlayerPrefs.
    /// </summary>
    public class FbService : MonoBehaviour
    {
        public static FbService instance;

        private static readonly TimeSpan LifeInterval = TimeSpan.FromDays(1);

        /// <summary>Friend id to display name.</summary>
        public Dictionary<string, string> Friends
        {
            get { return FB.Friends; }
        }

        private void Awake()
        {
            instance = this;
        }

        private static string LifeSentKey(string friendId)
        {
            return "LifeSentTime_" + friendId;
        }

        public bool CanSendLifeToFriend(string friendId)
        {
            long sentTicks;
            return !long.TryParse(PlayerPrefs.GetString(LifeSentKey(friendId), ""), out sentTicks)
                || DateTime.UtcNow - new DateTime(sentTicks, DateTimeKind.Utc) >= LifeInterval;
        }

        /// <summary>Sends one request to all the friends; once it succeeds, each of them waits a day for the next life.</summary>
        public void SendHeartsToListOfFriends(List<string> friendIds, Action<IAppRequestResult> callback)
        {
            FB.AppRequest(Localization.GetText("SendLife_Message"), friendIds, "life", result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    foreach (var friendId in result.To)
                    {
                        PlayerPrefs.SetString(LifeSentKey(friendId), DateTime.UtcNow.Ticks.ToString());
                    }
                    PlayerPrefs.Save();
                }
                else
                {
                    LogIt.Error(this, "Sending lives failed: " + result.Error);
                }
                callback(result);
            });
        }
    }
}
