/*
 * Shows how many bubbles are left in a BubbleQueue, or an infinity symbol with blank text when the
 * queue is unlimited. While enabled, the label follows the queue's change event, and each new
 * count is also passed to an optional animator integer.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class BubbleCounterLabel : MonoBehaviour 
	{
		[SerializeField]
		BubbleQueue bubbleQueue;

		[SerializeField]
		TextMesh textMesh;

		[SerializeField]
		GameObject infinitySymbol;

		int m_bubbleCount;
		public int bubbleCount
		{
			get
			{
				return m_bubbleCount;
			}
			set
			{
				m_bubbleCount = value;
				textMesh.text = string.Empty + m_bubbleCount;
				if( bubbleCountAnimator )
				{
					bubbleCountAnimator.SetInteger( countParameter, m_bubbleCount );
				}
			}
		}

		/// <summary>
		/// Replaces the serialized TextMesh with the first one found in the children. In infinite
		/// mode the count is never set, and later change events are ignored.
		/// </summary>
		void Start()
		{
			textMesh = GetComponentInChildren<TextMesh>();
			textMesh.text = string.Empty + bubbleQueue.bubbleCount;
			if( bubbleQueue.isBubbleInfinite )
			{
				textMesh.text = string.Empty;
				infinitySymbol.SetActive( true );
			}
			else
			{
				bubbleCount = bubbleQueue.bubbleCount;
			}
		}


		/// <summary>
		/// OnEnable runs before Start, so the subscription is already in place when the first count
		/// is shown.
		/// </summary>
		void OnEnable()
		{
			if( bubbleQueue )
			{
				bubbleQueue.BubbleCountChangeEvent += OnBubbleCountChanged;
			}
		}

		void OnDisable()
		{
			if( bubbleQueue )
			{
				bubbleQueue.BubbleCountChangeEvent -= OnBubbleCountChanged;
			}
		}

		void OnBubbleCountChanged( int newAmount, bool hasBeenLow )
		{
			if( bubbleQueue.isBubbleInfinite )
			{
				return;
			}

			bubbleCount = newAmount;
		}

		[SerializeField]
		Animator bubbleCountAnimator;
		[SerializeField]
		string countParameter;
	}
}
