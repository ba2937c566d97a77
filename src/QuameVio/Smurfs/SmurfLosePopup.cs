/*
 * Shows the lose screen, adapting its layout to minimap levels or to a running streak event,
 * playing a lose sting and animating the streak progress. UpdateData must run before the intro:
 * OnIntroStart uses the values it stores to choose between the streak panel and the no-event
 * panel, and OnIntroEnd passes them to the streak animator.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;
using QuameVio.MinimapEvent;

namespace QuameVio.Smurfs
{
	public class SmurfLosePopup : ConfirmCancelPopup
	{
		#region PUBLIC_EXPOSED_VARIABLES
		[SerializeField]
		public Image[] m_heartSprites;

		[SerializeField]
		public AudioClip m_loseMusic;

		[SerializeField]
		private Text m_buttonText;

		[SerializeField]
		private GameObject m_closeButtonObject;

		[SerializeField]
		private GameObject m_noEventObject;

		[SerializeField]
		private GameObject m_streakEventObject;

		[SerializeField]
		private Animator m_streakAnimator;
		#endregion

		#region PRIVATE_VARIABLES

		private int m_heartCount = 0;
		private bool m_isStreakEventActive;
		private int m_previousStreakProgress;
		private int m_currentStreakProgress;
		#endregion

		#region LIFE_CYCLE
		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			bool isMiniMapLevel = BaseGameInitializer.GetLevelConfiguration<bool>("isMiniMapLevel", false);

			// On minimap levels, the replay button becomes back-to-map, and the close button and
			// streak panel are hidden.
			if( isMiniMapLevel )
			{
				m_streakEventObject.SetActive(false);
				m_noEventObject.SetActive(true);
				m_buttonText.text = Localization.GetText("MiniMap_BackToMap");
				m_closeButtonObject.SetActive(false);
			}
			else
			{
				// The streak panel appears only for an active event whose previous progress is
				// above zero.
				if (m_isStreakEventActive && m_previousStreakProgress > 0)
				{
					m_streakEventObject.SetActive(true);
					m_noEventObject.SetActive(false);
				}
				else
				{
					m_noEventObject.SetActive(true);
					m_streakEventObject.SetActive(false);
				}
				m_buttonText.text = Localization.GetText("replay_text");
				m_closeButtonObject.SetActive(true);
			}

			if (m_loseMusic != null)
			{
				// Played once as a sting, not looped.
				AudioClipConfiguration config = new AudioClipConfiguration()
				{
					loop = false,
					isSting = true
				};

				int reservedID;
				AudioManager.instance.PlaySoundEffect(m_loseMusic, config, out reservedID);
			}
		}
		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();
			// The From and To values and the Reset trigger are set only when the streak panel is
			// showing.
			if (m_streakEventObject.activeSelf)
			{
				m_streakAnimator.SetInteger("From", m_previousStreakProgress);
				m_streakAnimator.SetInteger("To", m_currentStreakProgress);
				m_streakAnimator.SetTrigger("Reset");
			}
		}
		#endregion
		#region PUBLIC_METHODS
		public int heartCount
		{
			set
			{
				m_heartCount = value;
				// For example, a count of 2 with five sprites tints indexes 0 and 1 white and 2 to
				// 4 black; a count above the array length tints them all white.
				for (int i = 0; i < m_heartSprites.Length; i++)
				{
					// turn target heart counts white, fade the rest
					m_heartSprites[i].color = (i < m_heartCount) ? Color.white : Color.black;
				}
			}
			get
			{
				return m_heartCount;
			}
		}
		public void UpdateData(bool isStreakEventActive, int previousStreakProgress, int currentStreakProgress)
		{
			m_isStreakEventActive = isStreakEventActive;

			m_previousStreakProgress = previousStreakProgress;
			m_currentStreakProgress = currentStreakProgress;
		}
		#endregion
	}
}
