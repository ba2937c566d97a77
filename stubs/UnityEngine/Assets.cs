// Stand-in for the Unity engine: asset and canvas types held by the scripts (no pixels, no sound).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    /// <summary>A data asset of the project.</summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>Assets under the project's Resources folders; the host adds them by path.</summary>
    public static class Resources
    {
        private static readonly System.Collections.Generic.Dictionary<string, Object> s_assets = new System.Collections.Generic.Dictionary<string, Object>();

        public static void Add(string path, Object asset)
        {
            s_assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            return s_assets.TryGetValue(path, out asset) ? asset as T : null;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds; the host sets it.</summary>
        public float length;
    }

    /// <summary>A file imported as an asset: its raw bytes.</summary>
    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; private set; }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
