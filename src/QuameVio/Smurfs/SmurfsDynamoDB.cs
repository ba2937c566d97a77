using System;
using System.Collections;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CloudStore;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// Keeps players in the cloud table SmurfsPlayers, keyed by playerId; a player can also be
    /// found by facebookId. The answers come back through the callbacks on a later frame.
    /// </summary>
    public class SmurfsDynamoDB : MonoBehaviour
    {
        public static SmurfsDynamoDB Instance;

        private static readonly JsonSerializerOptions LeaderboardJson = new JsonSerializerOptions { IncludeFields = true };

        private CloudTable players;

        private CloudTable challengeScores;

        private void Awake()
        {
            Instance = this;
            players = new CloudTable("SmurfsPlayers");
            challengeScores = new CloudTable("SmurfsChallengeScores");
        }

        /// <summary>
        /// Answers (isSuccessful, notFound, isCorrupted, playerData); a failed request is tried
        /// once more when retry is set.
        /// </summary>
        public void LoadPlayerById(Action<bool, bool, bool, SmurfsPlayerData> callback, string id, bool isFacebookId, bool retry)
        {
            Task<string> request = isFacebookId ? players.FindItemAsync("facebookId", id) : players.GetItemAsync(id);
            StartCoroutine(WhenDone(request, () =>
            {
                if (request.IsFaulted)
                {
                    LogIt.Error(this, "Loading player " + id + " failed: " + request.Exception.InnerException.Message);
                    if (retry)
                    {
                        LoadPlayerById(callback, id, isFacebookId, false);
                    }
                    else
                    {
                        callback(false, false, false, null);
                    }
                    return;
                }
                if (request.Result == null)
                {
                    callback(false, true, false, null);
                    return;
                }
                SmurfsPlayerData playerData;
                try
                {
                    playerData = SmurfsSaveService.FromJson(request.Result);
                }
                catch (JsonException e)
                {
                    LogIt.Error(this, "Player " + id + " is corrupted: " + e.Message);
                    callback(false, false, true, null);
                    return;
                }
                callback(true, false, false, playerData);
            }));
        }

        public void SavePlayer(Action<bool> callback, SmurfsPlayerData playerData)
        {
            Task request = players.PutItemAsync(playerData.playerId, SmurfsSaveService.ToJson(playerData));
            StartCoroutine(WhenDone(request, () =>
            {
                if (request.IsFaulted)
                {
                    LogIt.Error(this, "Saving player " + playerData.playerId + " failed: " + request.Exception.InnerException.Message);
                }
                callback(!request.IsFaulted);
            }));
        }

        /// <summary>
        /// Answers (isSuccessful, the player's entry) with the player's rank among the challenge's
        /// scores: one more than the number of higher scores. A player without a score has no rank.
        /// </summary>
        public void GetChallengeRankForPlayer(string challengeId, string playerId, Action<bool, LeaderboardData> callback)
        {
            Task<string[]> request = challengeScores.QueryItemsAsync("challengeId", challengeId);
            StartCoroutine(WhenDone(request, () =>
            {
                if (request.IsFaulted)
                {
                    LogIt.Error(this, "Ranking challenge " + challengeId + " failed: " + request.Exception.InnerException.Message);
                    callback(false, null);
                    return;
                }
                var entries = request.Result.Select(json => JsonSerializer.Deserialize<LeaderboardData>(json, LeaderboardJson)).ToList();
                var entry = entries.Find(e => e.playerId == playerId);
                if (entry != null)
                {
                    entry.playerRank = 1 + entries.Count(e => e.playerScore > entry.playerScore);
                }
                callback(entry != null, entry);
            }));
        }

        private static IEnumerator WhenDone(Task request, Action done)
        {
            // Answers never come back in the frame that asked, however fast the request was.
            yield return null;
            yield return new WaitUntil(() => request.IsCompleted);
            done();
        }
    }
}
