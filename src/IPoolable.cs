using UnityEngine;

/// <summary>
/// A component that PoolManager tells when its object is handed out again (OnSpawn) and when it
/// goes back to the pool (OnDespawn).
/// </summary>
public interface IPoolable
{
    GameObject gameObject { get; }

    void OnSpawn();

    void OnDespawn();
}
