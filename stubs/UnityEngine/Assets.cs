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
