// Stand-in for the Unity engine: GameObject, a named holder of components with an active flag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            EngineLoop.Register(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed)
                    return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            var before = Descendants().ToDictionary(g => g, g => g.activeInHierarchy);
            m_activeSelf = value;
            foreach (var pair in before)
            {
                bool now = pair.Key.activeInHierarchy;
                if (now && !pair.Value)
                    EngineLoop.Activate(pair.Key, false);
                else if (!now && pair.Value)
                    EngineLoop.Deactivate(pair.Key);
            }
        }

        internal IEnumerable<GameObject> Descendants()
        {
            yield return this;
            foreach (var child in transform.m_children.ToArray())
                foreach (var g in child.gameObject.Descendants())
                    yield return g;
        }

        private void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1 })
                    if (needed != null && GetComponent(needed) == null)
                        AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform newTransform)
            {
                var old = transform;
                if (old.GetType() == type)
                    return old;
                newTransform.m_gameObject = this;
                newTransform.TakeOver(old);
                m_components[0] = newTransform;
                return newTransform;
            }
            Attach(c);
            if (activeInHierarchy)
                EngineLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.m_components.OfType<T>());
            foreach (var child in go.transform.m_children)
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public bool CompareTag(string value)
        {
            // Any string is compared plainly, so a tag that was never defined simply gives false;
            // Unity reports an error when CompareTag is given a tag that is not defined.
            return tag == value;
        }

        public static GameObject Find(string name)
        {
            // Only an exact name match is tried; Unity's GameObject.Find also accepts a path
            // through the hierarchy, with '/' between names.
            return EngineLoop.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
    }
}
