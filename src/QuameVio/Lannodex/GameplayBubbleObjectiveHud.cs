/*
 * Tracks how many target bubbles remain in the pop-bubbles mode. Setup accepts only a
 * LannodexBubbleShooter and hides the objective display in any other mode; otherwise it counts the
 * tracked bubbles on the board and shows that count. RefreshBubbleQuantity recounts the whole
 * board on demand. CheckWinState, hooked to the win event, logs an error if a win happens while
 * the count is still above zero.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class GameplayBubbleObjectiveHud : MonoBehaviour
	{
        [SerializeField]
        private SingleBubbleObjectiveHud m_objectiveHud;

		private bool isShown = false;
		public int TotalTrackedBubbles { get; private set; }

		private LannodexBubbleShooter lannodexShooter;
		/// <summary>
		/// Buffer passed by ref to the board on every count and kept between counts.
		/// </summary>
		private IBubble[] tempArray;

		public void Setup(BubbleShooter.BubbleShooter bubbleShooter)
		{
			lannodexShooter = bubbleShooter as LannodexBubbleShooter;

			if (lannodexShooter == null)
			{
				var type = bubbleShooter == null ? "null" : bubbleShooter.GetType().ToString();
				Debug.LogError("LannodexGameplayHud expected to receive a LannodexBubbleShooter but instead received " + type);
			}
			else if (lannodexShooter.levelData.GameMode != GameMode.PopBubbles.ToString())
			{
				Hide();
			}
			else
			{
				lannodexShooter.WinEventStart += CheckWinState;

				int trackedQuantity = GetTrackedBubbleQuantity(lannodexShooter.Board);
				TotalTrackedBubbles = trackedQuantity;
				m_objectiveHud.quantityLeft = trackedQuantity;
				Show();
			}
		}

		private void Show()
		{
			isShown = true;
			m_objectiveHud.gameObject.SetActive(true);
		}

		private void Hide()
		{
			isShown = false;
			m_objectiveHud.gameObject.SetActive(false);
		}

		public void RefreshBubbleQuantity ()
		{
			// Needs a successful Setup first, because lannodexShooter is null otherwise.
			m_objectiveHud.quantityLeft = GetTrackedBubbleQuantity(lannodexShooter.Board);
		}

		private int GetTrackedBubbleQuantity(IBoard board)
		{
			int trackedQuantity = 0;
			var cellCount = board.GetAllCellsNonAlloc(ref tempArray);

			// Both bounds are checked, so a returned count larger than the buffer cannot index
			// past its end.
			for (int i = 0; i < tempArray.Length && i < cellCount; ++i)
			{
				if (IsTrackedBubble(tempArray[i]))
				{
					trackedQuantity++;
				}
			}

			return trackedQuantity;
		}

		private bool IsTrackedBubble(IBubble bubble)
		{
			// A fixed set of type codes counts as tracked; the only other tracked bubble is a
			// GhostBubble that is invisible.
			if (bubble.bubbleType == 1 ||
				bubble.bubbleType == 87 ||
				bubble.bubbleType == 92 ||
				bubble.bubbleType == 100 ||
				bubble.bubbleType == 95 ||
				bubble.bubbleType == 97)
			{
				return true;
			}
			else
			{
				var ghostBubble = bubble as GhostBubble;
				return ghostBubble != null && ghostBubble.IsInvisible;
			}
		}

		private void CheckWinState()
		{
			if (m_objectiveHud.quantityLeft > 0)
			{
				SonyLog.Error (this, "Game won with " + m_objectiveHud.quantityLeft + " remaining. Level " + lannodexShooter.levelIndex);
			}
		}
	}
}
