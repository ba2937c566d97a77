/*
 * Shows the player's rank when a challenge ends. OnIntroStart requests the rank for the active
 * challenge and the id given to InitPopup, and covers the popup with a loading screen. A
 * successful reply stores and displays the rank. A failed reply raises RankNotFoundEvent and
 * leaves the loading screen up.
 */
using QuameVio.Frameworks.ChallengeMode;
using System;

namespace QuameVio.Smurfs
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ChallengeEndPopup : BubbleShooter.ClosePopup
    {
        public event Action RankNotFoundEvent;

        [SerializeField]
        private Text m_playerRankText;

        [SerializeField]
        private GameObject m_loadingScreen;

        private string m_playerId;

        /// <summary>
        /// Call this before the intro starts, because OnIntroStart reads this id for the rank
        /// request.
        /// </summary>
        public void InitPopup(string playerId)
        {
            m_playerId = playerId;
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();

            if (ActiveChallengeData.challengeData != null)
            {
                SmurfsDynamoDB.Instance.GetChallengeRankForPlayer(ActiveChallengeData.challengeData.ID, m_playerId, HandleRankReceived);
            }

            m_loadingScreen.SetActive(true);
        }

        private void HandleRankReceived(bool success, LeaderboardData leaderboardData)
        {
            if (success)
            {
                ActiveChallengeData.playerRank = leaderboardData.playerRank;

                // Non-positive ranks are stored and shown as 0, so -1 becomes 0.
                if (ActiveChallengeData.playerRank <= 0)
                {
                    ActiveChallengeData.playerRank = 0;
                }

                m_playerRankText.text = ActiveChallengeData.playerRank.ToString();
                m_loadingScreen.SetActive(false);
            }
            else if (RankNotFoundEvent != null)
            {
                RankNotFoundEvent();
            }
        }
    }
}
