// Stand-in for the Unity engine: asset and canvas types held by the scripts (no pixels, no sound).
namespace UnityEngine
{
    public class Sprite : Object
    {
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
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
