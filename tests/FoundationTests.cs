/*
 * These tests check the object pool and the text lookups. The pool tests count spawn and despawn
 * callbacks and check that an object not taken from the pool is destroyed. The localization tests
 * read a shipped text and show an unknown key returned as is.
 */
using QuameVio.Frameworks.Localization;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FoundationTests
{
    public FoundationTests()
    {
        EngineLoop.Reset();
    }

    /// <summary>
    /// Counts the pool's callbacks so the test can see each one fire.
    /// </summary>
    private class Pooled : MonoBehaviour, IPoolable
    {
        public int spawns;
        public int despawns;
        public void OnSpawn() { spawns++; }
        public void OnDespawn() { despawns++; }
    }

    [Fact]
    public void PoolReusesReturnedInstancesAndDestroysObjectsNotFromIt()
    {
        var prefab = new GameObject("prefab");
        prefab.AddComponent<Pooled>();
        var first = PoolManager.GetInstance(prefab);
        PoolManager.PoolObject(first.GetComponent<Pooled>());
        Assert.False(first.activeSelf);
        var second = PoolManager.GetInstance(prefab);
        Assert.Same(first, second);
        Assert.True(second.activeSelf);
        Assert.Equal(1, second.GetComponent<Pooled>().spawns);
        Assert.Equal(1, second.GetComponent<Pooled>().despawns);
        // The only pooled instance is in use, so a new one is made.
        Assert.NotSame(second, PoolManager.GetInstance(prefab));

        var loose = new GameObject("loose");
        PoolManager.PoolObject(loose);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(loose == null);
    }

    [Fact]
    public void LocalizationReadsShippedTextsAndFallsBackToKey()
    {
        Assert.Equal("Collect the chest", Localization.GetText("Collect_Chest_Text"));
        Assert.Equal("No_Such_Key", Localization.GetText("No_Such_Key"));
        // Thousands are grouped with commas.
        Assert.Equal("12,345", Localization.ConvertInt(12345));
    }
}
