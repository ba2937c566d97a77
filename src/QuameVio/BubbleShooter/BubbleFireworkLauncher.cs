/*
 * Runs the end-of-level show. It empties the bubble queue, generates the given number of bubbles
 * one after another, flings each upward with a physics body and a random sideways push and spin,
 * and pops each after a random delay. Init must supply the board and the queue first. Listeners
 * get start and end events around the launching, plus per-bubble launch and pop events. The
 * sequence waits until every launched bubble has popped, then stops the sound and clears the
 * per-bubble subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class BubbleFireworkLauncher : MonoBehaviour 
	{
		public BubbleQueue bubbleQueue { get; private set; }
		public IBoard board { get; private set; }

		public event Action BubbleFireworkStartEvent;
		public event Action BubbleFireworkEndEvent;
		public event Action<IBubble> BubbleLaunchedEvent;
		public event Action<IBubble> BubblePopEndedEvent;

		public int bubbleCount { get; private set; }
		bool m_isPlaying;
		/// <summary>
		/// Each assignment also drives the optional VFX animator's bool, so the effect follows
		/// isPlaying.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				return m_isPlaying;
			}
			private set
			{
				m_isPlaying = value;
				if( vfxAnimator )
				{
					vfxAnimator.SetBool( vfxOnParameter, m_isPlaying );
				}
			}
		}

		public void Init( IBoard board, BubbleQueue bubbleQueue )
		{
			this.board = board;
			this.bubbleQueue = bubbleQueue;
		}

		public float verticalForce = 800f;
		public float minHorizontalForce = -150f;
		public float maxHorizontalForce = 150f;

		public float minPopDelay = 4f;
		public float maxPopDelay = 4f;

		[SerializeField]
		float maxTimeLaunching = 1.5f;

		public float minTorque;
		public float maxTorque;

		[SerializeField]
		Animator vfxAnimator;
		[SerializeField]
		string vfxOnParameter;

		[SerializeField]
		AudioClip bubbleFireSfx;

		/// <summary>
		/// The given count is what gets launched; it does not depend on the queue cleared just
		/// before.
		/// </summary>
		public void StartBubbleFireworks( int bubbleCount )
		{
			bubbleQueue.ClearQueue();
			this.bubbleCount = bubbleCount;
			StartCoroutine( BubbleFireworksSequence() );
		}

		IEnumerator BubbleFireworksSequence()
		{
			isPlaying = true;
			if( BubbleFireworkStartEvent != null )
			{
				BubbleFireworkStartEvent();
			}

			launchedBubbleCount = 0;
			poppedBubbleCount = 0;

			if( bubbleCount > 0 )
			{
				// The gap between launches is at most 0.1 s, and the launch window is at most 0.1
				// s per bubble. With 30 bubbles and a 1.5 s window, the gap is 0.05 s. With 5
				// bubbles, the gap is 0.1 s and the window 0.5 s. The window is kept for this run
				// only, so the next run starts from the field's value again.
				var interval = Mathf.Min( 0.1f, maxTimeLaunching / bubbleCount );
				var launchWindow = Mathf.Min( 0.1f * bubbleCount, maxTimeLaunching );

				var audioId = 0;
				var audioPlaying = bubbleFireSfx && AudioManager.instance.PlaySoundEffect( bubbleFireSfx, out audioId );

				time = 0f;

				while( bubbleCount > 0 )
				{
					IBubble bubble;
					bubbleQueue.GenerateNewBubble( board.levelBubbleColors, out bubble );
					// Counted down even when no bubble was generated, so the loop still ends.
					bubbleCount--;
					if( bubble != null )
					{
						bubble.gameObject.layer = 10;

						bubble.gameObject.transform.position = bubbleQueue.bubbleFireworkSpawnPoint.position;
						bubble.gameObject.transform.localScale = Vector3.one;

						var baseBubble = bubble as BaseBubble;
						if( baseBubble != null )
						{
							baseBubble.popSfx = null;
						}

						// The body is added at launch and removed again in SchedulePop just before
						// the pop.
						var rigid = bubble.gameObject.AddComponent<Rigidbody2D>();
						if( rigid == null )
						{
							continue;
						}
						rigid.isKinematic = false;
						rigid.AddForce( Vector2.up * verticalForce + Vector2.right * UnityEngine.Random.Range( minHorizontalForce, maxHorizontalForce ) );
					
						var torque = UnityEngine.Random.Range( minTorque, maxTorque );
						rigid.AddTorque( torque );

						var popDelay = UnityEngine.Random.Range( minPopDelay, maxPopDelay );
						StartCoroutine( SchedulePop( bubble, popDelay ) );

						launchedBubbleCount++;
						if( BubbleLaunchedEvent != null )
						{
							BubbleLaunchedEvent( bubble );
						}
					}
					yield return StartCoroutine( Timer( interval ) );
					// The end event can fire here while bubbles are still being launched, once the
					// summed timer time reaches the window. Resetting isPlaying keeps it from
					// firing a second time below.
					if( isPlaying && time >= launchWindow )
					{
						isPlaying = false;
						if( BubbleFireworkEndEvent != null )
						{
							BubbleFireworkEndEvent();
						}
					}
				}

				// Waits frame by frame until every launched bubble has reported the end of its
				// pop.
				while( launchedBubbleCount != poppedBubbleCount )
				{
					yield return null;
				}

				if( audioPlaying )
				{
					AudioManager.instance.StopSoundEffect( audioId );
				}
			}

			if( isPlaying )
			{
				isPlaying = false;
				if( BubbleFireworkEndEvent != null )
				{
					BubbleFireworkEndEvent();
				}
			}

			// Per-bubble listeners are dropped after each run and must subscribe again for the
			// next one.
			BubbleLaunchedEvent = null;
			BubblePopEndedEvent = null;
		}

		/// <summary>
		/// Waits at least delay seconds of frame time, then adds the time that actually elapsed to
		/// the shared time field. Pop timers add to that field as well.
		/// </summary>
		IEnumerator Timer( float delay )
		{
			var elapsedTime = 0f;
			while( elapsedTime < delay )
			{
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			time += elapsedTime;
		}

		IEnumerator SchedulePop( IBubble bubble, float delay )
		{
			yield return StartCoroutine( Timer( delay ) );

			// Subscribes before calling Pop, so a pop that ends at once is still counted.
			bubble.PopEndEvent += OnBubblePopped;

			var rigidbody2d = bubble.gameObject.GetComponent<Rigidbody2D>();
			Destroy( rigidbody2d );
			bubble.Pop();
		}

		int launchedBubbleCount;
		int poppedBubbleCount;
		void OnBubblePopped( IBubble bubble )
		{
			bubble.PopEndEvent -= OnBubblePopped;
			poppedBubbleCount++;
			if( BubblePopEndedEvent != null )
			{
				BubblePopEndedEvent( bubble );
			}
		}

		float time = 0;
		/// <summary>
		/// Only logs an error when launching has not used up bubbleCount; it changes no state.
		/// </summary>
		internal void Finish()
		{
			if( bubbleCount != 0 )
			{
				LogIt.Error( "BubbleFireworkLauncher", "Finish had a non zero bubbleCount." );
				return;
			}
		}
	}
}
