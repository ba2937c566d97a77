/*
 * Holds the current aim path and the loaded bubble's colour, and each frame pushes both, plus the
 * dot speed, into a NormalAimLine that draws the dots. Callers set the colour with SetColorMask
 * and the path with SetWorldSpacePoints or Clear. The tint is looked up in a table built from the
 * serialized colour pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	[Serializable]
	public class ColorUnityColorPair
	{
		public BubbleColorMask m_colorMask;
		public Color m_unityColor;
	}

	public class AimLine : MonoBehaviour
	{

		[SerializeField]
		ColorUnityColorPair[] m_colorPairsArray;
		Dictionary<int, ColorUnityColorPair> m_colorPairsDict;
		protected Dictionary<int, ColorUnityColorPair> colorPairsDict
		{
			get
			{
				// Built once from the serialized array and keyed by the mask's integer value. Two
				// entries with the same mask make Dictionary.Add throw.
				if( m_colorPairsDict == null )
				{
					m_colorPairsDict = new Dictionary<int, ColorUnityColorPair>();
					foreach( var pair in m_colorPairsArray )
					{
						m_colorPairsDict.Add( (int)pair.m_colorMask, pair );
					}
				}
				return m_colorPairsDict;
			}
		}

		public NormalAimLine normalAimLine;

		protected Vector3[] points;

		public float normalAimLineSpeed = 3f;

		protected BubbleColorMask currentBubbleColorMask;

		bool m_isNormal;
		public virtual bool isNormal
		{
			get
			{
				return m_isNormal;
			}
			set
			{
				m_isNormal = value;
			}
		}

		public IBubble bubbleBeingHit;

		public virtual bool isDisabled { get; set; }

		public virtual void SetColorMask( BubbleColorMask targetColor )
		{
			currentBubbleColorMask = targetColor;
		}

		protected virtual void Awake()
		{
			points = new Vector3[0];
		}

		protected virtual void Update()
		{
			// Skips the frame when there is no main camera, leaving the drawn line as it was.
			if( Camera.main == null )
			{
				return;
			}

			normalAimLine.circleSpeed = normalAimLineSpeed;

			// Every mask that can be passed to SetColorMask needs a pair in the array, or this
			// lookup throws.
			var pair = colorPairsDict[(int)currentBubbleColorMask];
			normalAimLine.color = pair.m_unityColor;
			normalAimLine.points = points;
		}

		/// <summary>
		/// Each Vector2 becomes a Vector3 with z set to 0. The new path reaches the drawn line on
		/// the next Update.
		/// </summary>
		public virtual void SetWorldSpacePoints( Vector2[] points )
		{
			var newPoints = new List<Vector3>();
			foreach( var p in points )
			{
				newPoints.Add( p );
			}
			this.points = newPoints.ToArray();
		}

		public virtual void Clear()
		{
			points = new Vector3[0];
		}
	}
}
