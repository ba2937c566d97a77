using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A pooled component; subclasses override OnSpawn and OnDespawn to reset their state.
    /// </summary>
    public class BasePoolable : MonoBehaviour, IPoolable
    {
        public virtual void OnSpawn()
        {
        }

        public virtual void OnDespawn()
        {
        }
    }
}
