using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The pooled particles of a pop. Given a target, the effect flies to it over flightTime
    /// and raises EffectReachedTarget; its listeners are dropped when it goes back to the pool.
    /// </summary>
    public class PopEffectPoolable : BasePoolable, IPopEffectPoolable
    {
        public float flightTime = 0.5f;

        public event Action EffectReachedTarget;

        public void InitTarget(Transform target)
        {
            if (target != null)
            {
                StartCoroutine(FlyTo(target));
            }
        }

        private IEnumerator FlyTo(Transform target)
        {
            Vector3 start = transform.position;
            for (float elapsed = 0f; elapsed < flightTime; elapsed += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(start, target.position, elapsed / flightTime);
                yield return null;
            }
            transform.position = target.position;
            if (EffectReachedTarget != null)
            {
                EffectReachedTarget();
            }
        }

        public override void OnDespawn()
        {
            EffectReachedTarget = null;
        }
    }
}
