/*
 * Keeps every board bubble that can react to visibility in one of two sets, on screen or off
 * screen, and tells it when it crosses the camera's top or bottom edge. The board's add and remove
 * events feed the sets. New bubbles go into the on-screen set without being checked, and
 * LateUpdate re-tests both sets each frame, calling the exit or enter handler and moving the
 * bubble to the other set. Visibility is judged only vertically, against world-space screen edges
 * that are computed once and shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class BoardOnScreenDetector : MonoBehaviour
	{
		public Board board;

		HashSet<IHandleOnOffScreen> m_bubblesOnScreen;
		HashSet<IHandleOnOffScreen> bubblesOnScreen
		{
			get
			{
				if( m_bubblesOnScreen == null )
				{
					m_bubblesOnScreen = new HashSet<IHandleOnOffScreen>();
				}
				return m_bubblesOnScreen;
			}
		}

		HashSet<IHandleOnOffScreen> m_bubblesOffScreen;
		HashSet<IHandleOnOffScreen> bubblesOffScreen
		{
			get
			{
				if( m_bubblesOffScreen == null )
				{
					m_bubblesOffScreen = new HashSet<IHandleOnOffScreen>();
				}
				return m_bubblesOffScreen;
			}
		}

		/// <summary>
		/// Subscribes in Awake and unsubscribes in OnDestroy, so board must be assigned before
		/// Awake runs.
		/// </summary>
		void Awake()
		{
			board.BubbleAddedEvent += OnBubbleAdded;
			board.BubbleRemovedEvent += OnBubbleRemoved;
		}

		/// <summary>
		/// A bubble that leaves the board while counted as off screen first gets
		/// HandleOnScreenEnter, which undoes its off-screen state. It is then dropped from
		/// whichever set holds it.
		/// </summary>
		void OnBubbleRemoved( IBubble bubble )
		{
			var handleOnOffScreen = bubble as IHandleOnOffScreen;
			if( handleOnOffScreen == null )
			{
				return;
			}

			if( bubblesOffScreen.Contains( handleOnOffScreen ) )
			{
				handleOnOffScreen.HandleOnScreenEnter();
				bubblesOffScreen.Remove( handleOnOffScreen );
			}

			if( bubblesOnScreen.Contains( handleOnOffScreen ) )
			{
				bubblesOnScreen.Remove( handleOnOffScreen );
			}
		}

		/// <summary>
		/// Bubbles that do not implement IHandleOnOffScreen are ignored. New bubbles are assumed
		/// visible, and the next LateUpdate calls HandleOnScreenExit if they are not.
		/// </summary>
		void OnBubbleAdded( IBubble bubble )
		{
			var handleOnOffScreen = bubble as IHandleOnOffScreen;
			if( handleOnOffScreen == null )
			{
				return;
			}

			bubblesOnScreen.Add( handleOnOffScreen );
		}

		void OnDestroy()
		{
			board.BubbleAddedEvent -= OnBubbleAdded;
			board.BubbleRemovedEvent -= OnBubbleRemoved;
		}

		void LateUpdate()
		{
			// Changes are gathered in these lists and applied after both loops, because a HashSet
			// cannot be modified while it is being enumerated.
			var handlersThatExitedScreen = new List<IHandleOnOffScreen>();
			var handlersThatEnteredScreen = new List<IHandleOnOffScreen>();

			foreach( var handler in bubblesOnScreen )
			{
				if( IsOnScreen( handler ) == false )
				{
					handler.HandleOnScreenExit();
					handlersThatExitedScreen.Add( handler );
				}
			}

			foreach( var handler in bubblesOffScreen )
			{
				if( IsOnScreen( handler ) )
				{
					handler.HandleOnScreenEnter();
					handlersThatEnteredScreen.Add( handler );
				}
			}

			foreach( var exitHandler in handlersThatExitedScreen )
			{
				bubblesOffScreen.Add( exitHandler );
				bubblesOnScreen.Remove( exitHandler );
			}
			foreach( var enterHandler in handlersThatEnteredScreen )
			{
				bubblesOnScreen.Add( enterHandler );
				bubblesOffScreen.Remove( enterHandler );
			}
		}

		/// <summary>
		/// The screen edges are cached in static fields on first use, from whatever Camera.main is
		/// at that moment, and are never recomputed.
		/// </summary>
		static float? m_topOfScreen = null;
		static float topOfScreen
		{
			get
			{
				if( m_topOfScreen == null )
				{
					m_topOfScreen = Camera.main.ScreenToWorldPoint( Vector3.up * Screen.height ).y;
				}
				return m_topOfScreen.Value;
			}
		}

		static float? m_bottomOfScreen = null;
		static float bottomOfScreen
		{
			get
			{
				if( m_bottomOfScreen == null )
				{
					m_bottomOfScreen = Camera.main.ScreenToWorldPoint( Vector3.zero * Screen.height ).y;
				}
				return m_bottomOfScreen.Value;
			}
		}

		/// <summary>
		/// A bubble counts as visible while its OnScreenRadius band overlaps the span between the
		/// edges. For example, with top 5 and radius 0.5, a bubble at y 5.4 is on screen because
		/// 4.9 &lt; 5. A handler that is not an IBubble is always off screen.
		/// </summary>
		public static bool IsOnScreen( IHandleOnOffScreen handler )
		{
			var bubble = handler as IBubble;
			return ( bubble != null && bubble.gameObject.transform.position.y - bubble.OnScreenRadius < topOfScreen && bubble.gameObject.transform.position.y + bubble.OnScreenRadius > bottomOfScreen );
		}
	}
}
