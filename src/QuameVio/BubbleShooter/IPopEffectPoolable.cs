using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A pooled pop effect that can fly to a target and says when it got there.
    /// </summary>
    public interface IPopEffectPoolable
    {
        event Action EffectReachedTarget;

        /// <summary>Starts the flight to target; null skips the flight.</summary>
        void InitTarget(Transform target);
    }
}
