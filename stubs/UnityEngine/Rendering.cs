// Stand-in for the Unity engine: renderers, materials and cameras as plain state; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    /// <summary>Draws nothing; keeps the text it is given.</summary>
    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>Emits nothing; plays for duration seconds of game time from Play.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        private float m_stopTime = float.NegativeInfinity;

        public bool isPlaying
        {
            get { return Time.time < m_stopTime; }
        }

        public void Play(bool withChildren = true)
        {
            m_stopTime = Time.time + duration;
            if (withChildren)
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this)
                        child.m_stopTime = m_stopTime;
        }
    }

    /// <summary>An orthographic camera looking down the z axis.</summary>
    public class Camera : Behaviour
    {
        /// <summary>Half the view's height in world units.</summary>
        public float orthographicSize = 5f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            return transform.position + new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth,
                (position.y / Screen.height * 2f - 1f) * orthographicSize, position.z);
        }

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
    }
}
