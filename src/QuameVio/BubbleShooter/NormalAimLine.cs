/*
 * Draws an aim path as a trail of pooled dots that drift from the start of the polyline toward its
 * end. Setting points rebuilds a cached list of segments, each with its start distance, along with
 * the total length. GetPoint uses that cache to turn a distance along the path into a world
 * position. Each LateUpdate first adds dots to keep the spacing at both ends and pools dots past
 * the end, then advances every dot by circleSpeed per second. All dots share one material
 * instance, so setting color tints them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// One straight piece of the path. It covers distances from startDistance, the path length
	/// before it, to startDistance + length.
	/// </summary>
	class LineSegment
	{
		public float startDistance;
		public float length;
		public Vector2 startPoint;
		public Vector2 endPoint;
		public Vector2 normalizedDirection;
	}

	public class NormalAimLine : MonoBehaviour
	{
		public GameObject circlePrefab;
		public Material circleMaterial;

		/// <summary>
		/// Copied from circleMaterial on first use, so tint changes affect this copy and not the
		/// shared asset.
		/// </summary>
		Material m_circleMaterialInstance;
		Material circleMaterialInstance
		{
			get
			{
				if( m_circleMaterialInstance == null )
				{
					m_circleMaterialInstance = new Material( circleMaterial );
				}
				return m_circleMaterialInstance;
			}
		}

		public Color color
		{
			get
			{
				return circleMaterialInstance.color;
			}
			set
			{
				circleMaterialInstance.color = value;
			}
		}

		[SerializeField]
		float m_length;
		public float length
		{
			get
			{
				return m_length;
			}
			private set
			{
				m_length = value;
			}
		}

		[SerializeField]
		Vector3[] m_points;
		public Vector3[] points
		{
			get
			{
				return m_points;
			}
			// Fewer than two points means there is no path: the cache is cleared once, and further
			// nulls are ignored. An array of a new length always rebuilds the cache. An array of
			// the same length rebuilds it only when one of its points differs from the stored one.
			set
			{
				if( value == null || value.Length < 2 )
				{
					if( m_points != null )
					{
						m_points = null;
						UpdateCaches();
					}
					return;
				}

				if( m_points == null || m_points.Length != value.Length )
				{
					m_points = value;
					UpdateCaches();
					return;
				}

				if( !m_points.SequenceEqual( value ) )
				{
					m_points = value;
					UpdateCaches();
				}
			}
		}

		[SerializeField]
		List<LineSegment> m_lineSegments;
		List<LineSegment> lineSegments
		{
			get
			{
				if( m_lineSegments == null )
				{
					m_lineSegments = new List<LineSegment>();
				}
				return m_lineSegments;
			}
		}

		/// <summary>
		/// Example: points (0,0), (0,3), (4,6) give segments of length 3 and 5, starting at
		/// distances 0 and 3, and a total length of 8. Only x and y count, because z is dropped by
		/// the Vector2 conversion.
		/// </summary>
		void UpdateCaches()
		{
			if( points != null )
			{
				lineSegments.Clear();

				float totalLength = 0;
				for( int i = 0; i < points.Length - 1; i++ )
				{
					var seg = new LineSegment();
					seg.startPoint = points[i];
					seg.endPoint = points[i + 1];
					var direction = seg.endPoint - seg.startPoint;
					seg.normalizedDirection = direction.normalized;
					seg.length = Vector2.Distance( seg.startPoint, seg.endPoint );
					seg.startDistance = totalLength;
					lineSegments.Add( seg );
					totalLength += seg.length;
				}
			}
			else
			{
				lineSegments.Clear();
			}

			var totalLengths = 0f;
			for( int lineSegmentIndex = 0; lineSegmentIndex < lineSegments.Count; lineSegmentIndex++ )
			{
				totalLengths += lineSegments[lineSegmentIndex].length;
			}
			length = totalLengths;
		}

		/// <summary>
		/// Finds the segment whose span holds the distance and walks along its direction. With the
		/// 3 and 5 example, distance 4 lands in the second segment, 1 unit past (0,3). A distance
		/// beyond length uses the last segment and extends past its end point. A negative distance
		/// is logged and mirrored to positive.
		/// </summary>
		Vector2 GetPoint( float distanceFromOrigin )
		{
			if( points == null || points.Length <= 0 )
			{
				LogIt.Error( this, "no points" );
				return Vector2.zero;
			}

			if( points.Length == 1 )
			{
				LogIt.Error( this, "Only one point" );
				return points[0];
			}

			if( distanceFromOrigin < 0 )
			{
				LogIt.Error( this, "(distanceFromOrigin < 0f)" );
				distanceFromOrigin = -distanceFromOrigin;
			}

			if( distanceFromOrigin >= 0 )
			{
				var lineSegmentIndex = -1;
				if( distanceFromOrigin > length )
				{
					lineSegmentIndex = lineSegments.Count - 1;
				}
				else
				{
					for( int i = 0; i < lineSegments.Count; i++ )
					{
						if( lineSegments[i] == null )
						{
							LogIt.Error( this, "null lineSegments[i]" );
							continue;
						}
						if( lineSegments[i].startDistance <= distanceFromOrigin && lineSegments[i].startDistance + lineSegments[i].length >= distanceFromOrigin )
						{
							lineSegmentIndex = i;
							break;
						}
					}
				}

				if( lineSegments == null || lineSegmentIndex < 0 || lineSegmentIndex >= lineSegments.Count || lineSegments[lineSegmentIndex] == null )
				{
					LogIt.Error( this, "Could not return lineSegments [lineSegmentIndex]" );
					return Vector2.zero;
				}
				var distanceMoved = distanceFromOrigin - lineSegments[lineSegmentIndex].startDistance;
				return lineSegments[lineSegmentIndex].startPoint + lineSegments[lineSegmentIndex].normalizedDirection * distanceMoved;
			}
			else
			{
				if( lineSegments == null || lineSegments.Count <= 0 || lineSegments[0] == null )
				{
					LogIt.Error( this, "Could not return lineSegments[0]" );
					return Vector2.zero;
				}
				var distanceMoved = Mathf.Abs( distanceFromOrigin - lineSegments[0].startDistance );
				return lineSegments[0].startPoint - lineSegments[0].normalizedDirection * distanceMoved;
			}
		}

		[SerializeField]
		List<AimLineCircle> m_aimLineCircles;
		List<AimLineCircle> aimLineCircles
		{
			get
			{
				if( m_aimLineCircles == null )
				{
					m_aimLineCircles = new List<AimLineCircle>();
				}
				return m_aimLineCircles;
			}
		}

		AimLineCircle firstCircle
		{
			get
			{
				return aimLineCircles.Count > 0 ? aimLineCircles[0] : null;
			}
		}

		AimLineCircle lastCircle
		{
			get
			{
				return aimLineCircles.Count > 0 ? aimLineCircles[aimLineCircles.Count - 1] : null;
			}
		}

		[SerializeField]
		float m_minScale = 0.85f;
		[SerializeField]
		float m_maxScale = 1.15f;

		/// <summary>
		/// Switching off clears the path and pools every dot at once. Switching on only lets
		/// LateUpdate run again, which refills dots from whatever points are set next.
		/// </summary>
		bool m_isOn = true;
		public bool isOn
		{
			get
			{
				return m_isOn;
			}
			set
			{
				var wasOn = m_isOn;
				m_isOn = value;
				if( wasOn != m_isOn && m_isOn == false )
				{
					points = null;
					AddRemoveCircles();
				}
			}
		}

		public float distanceBetweenCircles = 0.5f;
		public float circleSpeed = 1f;

		/// <summary>
		/// Adding and trimming run before the move, so a dot pushed past the end this frame is
		/// pooled only on the next frame.
		/// </summary>
		void LateUpdate()
		{
			if( isOn == false )
			{
				return;
			}

			AddRemoveCircles();
			MoveCircles();
		}

		void MoveCircles()
		{
			foreach( var circle in aimLineCircles )
			{
				circle.distanceFromOrigin += circleSpeed * Time.deltaTime;
				var pos = GetPoint( circle.distanceFromOrigin );
				circle.transform.position = pos;
			}
		}

		/// <summary>
		/// Dots stay sorted by distance from first to last, and the trim and front-fill steps rely
		/// on that order.
		/// </summary>
		void AddRemoveCircles()
		{
			if( points == null || points.Length == 0 )
			{
				foreach( var circle in aimLineCircles )
				{
					PoolManager.PoolObject( circle );
				}
				aimLineCircles.Clear();
				return;
			}

			if( aimLineCircles.Count == 0 )
			{
				// First fill: length 2.3 with spacing 0.5 gives (int)4.6 + 1 = 5 dots, at 0, 0.5,
				// 1, 1.5 and 2.
				var shouldHaveCircles = (int)( length / distanceBetweenCircles ) + 1;
				for( int i = 0; i < shouldHaveCircles; i++ )
				{
					var circle = GetCircle();
					circle.distanceFromOrigin = distanceBetweenCircles * i;

					aimLineCircles.Add( circle );
					var pos = GetPoint( circle.distanceFromOrigin );
					circle.transform.position = pos;
				}
				return;
			}

			// When the path grows, new dots start one spacing past the last dot's distance and step
			// by the spacing up to the new length.
			if( lastCircle.distanceFromOrigin + distanceBetweenCircles <= length )
			{
				var distanceInterval = lastCircle.distanceFromOrigin;
				var numberOfNewCircles = (int)( ( length - lastCircle.distanceFromOrigin ) / distanceBetweenCircles ) + 1;
				for( int i = 1; i < numberOfNewCircles; i++ )
				{
					var newCircle = GetCircle();
					newCircle.distanceFromOrigin = distanceInterval + distanceBetweenCircles * i;
					aimLineCircles.Add( newCircle );
					var pos = GetPoint( newCircle.distanceFromOrigin );
					newCircle.transform.position = pos;
				}
			}

			// Walks back from the end and pools dots beyond the length, stopping at the first dot
			// still inside it.
			for( int i = aimLineCircles.Count - 1; i >= 0; i-- )
			{
				var circle = aimLineCircles[i];
				if( circle.distanceFromOrigin > length )
				{
					aimLineCircles.RemoveAt( i );
					PoolManager.PoolObject( circle );
				}
				else
				{
					break;
				}
			}

			// A path shorter than every dot leaves none; the next frame fills it from the start.
			if( firstCircle == null )
			{
				return;
			}

			// Refills the start as dots drift forward. For example, with the first dot at 0.62 and
			// spacing 0.5, a new dot is added at 0.12.
			var minDistance = firstCircle.distanceFromOrigin - distanceBetweenCircles;
			while( minDistance >= 0f )
			{
				var newCircle = GetCircle();
				newCircle.distanceFromOrigin = minDistance;
				aimLineCircles.Insert( 0, newCircle );
				var pos = GetPoint( newCircle.distanceFromOrigin );
				newCircle.transform.position = pos;

				minDistance -= distanceBetweenCircles;
			}
		}

		/// <summary>
		/// Each dot gets the shared material, a random scale between m_minScale and m_maxScale, and
		/// a random spin.
		/// </summary>
		AimLineCircle GetCircle()
		{
			var instance = PoolManager.GetInstance( circlePrefab ).GetComponent<AimLineCircle>();
			instance.spriteRenderer.material = circleMaterialInstance;
			instance.transform.localScale = Vector3.one * Random.Range( m_minScale, m_maxScale );
			instance.transform.localRotation = Quaternion.Euler( 0, 0, Random.Range( 0, 360f ) );
			return instance;
		}
	}
}
