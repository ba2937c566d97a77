/*
 * Pooled dot of the aim line, holding its sprite renderer and its distance along the path.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class AimLineCircle : BasePoolable
	{
		public SpriteRenderer spriteRenderer;

		float m_distanceFromOrigin;
		public float distanceFromOrigin
		{
			get
			{
				return m_distanceFromOrigin;
			}
			set
			{
				m_distanceFromOrigin = value;
			}
		}
	}
}
