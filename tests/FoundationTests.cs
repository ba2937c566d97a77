using System.Collections;
using System.Collections.Generic;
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

    private class Pooled : MonoBehaviour, IPoolable
    {
        public int spawns;
        public int despawns;
        public void OnSpawn() { spawns++; }
        public void OnDespawn() { despawns++; }
    }

    private class Recorder : MonoBehaviour
    {
        public readonly List<string> calls = new List<string>();
        private void Awake() { calls.Add("Awake"); }
        private void OnEnable() { calls.Add("OnEnable"); }
        private void Start() { calls.Add("Start"); StartCoroutine(Outer()); }
        private void Update() { calls.Add("Update"); }
        private void OnDisable() { calls.Add("OnDisable"); }
        private void OnDestroy() { calls.Add("OnDestroy"); }

        private IEnumerator Outer()
        {
            yield return Inner();
            calls.Add("inner done at " + Time.frameCount);
            yield return new WaitForSeconds(0.5f);
            calls.Add("waited at " + Time.frameCount);
        }

        private IEnumerator Inner()
        {
            yield return null;
            yield return new WaitForEndOfFrame();
        }
    }

    [Fact]
    public void PoolReusesReturnedInstanceAndTellsItsComponents()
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
        Assert.NotSame(second, PoolManager.GetInstance(prefab));
    }

    [Fact]
    public void ObjectNotFromThePoolIsDestroyed()
    {
        var loose = new GameObject("loose");
        PoolManager.PoolObject(loose);
        Assert.True(loose == null);
    }

    [Fact]
    public void FrameLoopRunsLifecycleAndNestedCoroutines()
    {
        var go = new GameObject("recorder");
        var recorder = go.AddComponent<Recorder>();
        EngineLoop.Run(3);
        EngineLoop.RunFor(0.5f);
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, recorder.calls.GetRange(0, 4));
        Assert.Contains("inner done at 2", recorder.calls);
        Assert.Contains(recorder.calls, c => c.StartsWith("waited at "));
        Object.Destroy(go);
        Assert.Equal(new[] { "OnDisable", "OnDestroy" }, recorder.calls.GetRange(recorder.calls.Count - 2, 2));
    }

    [Fact]
    public void InstantiatePointsReferencesAtTheCopies()
    {
        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        var holder = root.AddComponent<Holder>();
        holder.target = child;
        var copy = Object.Instantiate(root);
        Assert.NotSame(child, copy.GetComponent<Holder>().target);
        Assert.Same(copy.transform.GetChild(0).gameObject, copy.GetComponent<Holder>().target);
    }

    private class Holder : MonoBehaviour
    {
        public GameObject target;
    }

    [Fact]
    public void LocalizationReadsShippedTextsAndFallsBackToKey()
    {
        Assert.Equal("Free", Localization.GetText("Free"));
        Assert.Equal("No_Such_Key", Localization.GetText("No_Such_Key"));
        Assert.Equal("12,345", Localization.ConvertInt(12345));
    }

    [Fact]
    public void AudioEffectPlaysForItsClipLength()
    {
        var audio = new GameObject("audio").AddComponent<AudioManager>();
        var clip = new AudioClip { length = 0.5f };
        Assert.True(AudioManager.instance.PlaySoundEffect(clip, out int id));
        Assert.True(audio.IsSoundEffectPlaying(id));
        EngineLoop.RunFor(0.6f);
        Assert.False(audio.IsSoundEffectPlaying(id));
    }
}
