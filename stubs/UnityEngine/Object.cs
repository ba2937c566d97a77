// Stand-in for the Unity engine: UnityEngine.Object. Plain managed objects; a destroyed object
// compares equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_name;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID()
        {
            // The runtime hash is used, and two live objects can share it; Unity gives each object
            // its own instance ID.
            return RuntimeHelpers.GetHashCode(this);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o == null);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && m_destroyed);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object CloneRaw()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // worldPositionStays is ignored, so the clone always keeps its local position,
            // rotation and scale under the parent; in Unity, true keeps the clone's world
            // placement instead.
            return (T)Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent);
            var t = Cloner.TransformOf(clone);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null);
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            EngineLoop.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.Destroy(obj, 0f);
        }

        /// <summary>
        /// The body is empty, so the object is not moved anywhere; Unity moves it to a scene that
        /// survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T goT)
                    found.Add(goT);
                foreach (var c in go.m_components)
                    if (c is T cT)
                        found.Add(cT);
            }
            return found.ToArray();
        }
    }

    /// <summary>Copies objects for Instantiate: a GameObject with its children and components,
    /// references inside the copied hierarchy pointing at the copies, as the engine does.</summary>
    internal static class Cloner
    {
        public static Transform TransformOf(Object o)
        {
            if (o is GameObject go) return go.transform;
            if (o is Component c) return c.transform;
            return null;
        }

        public static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original is GameObject g ? g : (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = original.CloneRaw();
                copy.m_destroyed = false;
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            var root = CloneTree(sourceGo, map, created);
            foreach (var go in created)
                foreach (var c in go.m_components)
                    Remap(c, map);
            root.name = sourceGo.name + "(Clone)";
            root.transform.SetParent(parent, false);
            foreach (var go in created)
                EngineLoop.Register(go);
            EngineLoop.Activate(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> created)
        {
            var go = (GameObject)src.CloneRaw();
            go.m_destroyed = false;
            go.m_components = new List<Component>();
            map[src] = go;
            created.Add(go);
            foreach (var c in src.m_components)
            {
                // MemberwiseClone copies every field as it stands, private and non-serialized ones
                // included; Unity's Instantiate copies only serialized data into the clone.
                var nc = (Component)c.CloneRaw();
                nc.m_gameObject = go;
                nc.ResetForClone();
                go.m_components.Add(nc);
                map[c] = nc;
            }
            var t = go.transform;
            t.m_parent = null;
            foreach (var child in src.transform.m_children)
            {
                var childGo = CloneTree(child.gameObject, map, created);
                childGo.transform.m_parent = t;
                t.m_children.Add(childGo.transform);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] FieldsOf(Type type)
        {
            if (s_fields.TryGetValue(type, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                 && t != typeof(Transform); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return s_fields[type] = list.ToArray();
        }

        private static void Remap(Component c, Dictionary<object, object> map)
        {
            foreach (var f in FieldsOf(c.GetType()))
            {
                if (f.IsInitOnly && f.FieldType.IsValueType)
                    continue;
                var value = f.GetValue(c);
                if (value == null)
                    continue;
                if (value is Delegate)
                    f.SetValue(c, null);
                else if (value is Events.UnityEventBase)
                    f.SetValue(c, Activator.CreateInstance(value.GetType()));
                else
                    f.SetValue(c, RemapValue(value, map));
            }
        }

        private static object RemapValue(object value, Dictionary<object, object> map)
        {
            if (value is Object && map.TryGetValue(value, out var mapped))
                return mapped;
            if (value is Array array && !array.GetType().GetElementType().IsPrimitive)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    if (copy.GetValue(i) is object o)
                        copy.SetValue(RemapValue(o, map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var o in list)
                    copy.Add(o == null ? null : RemapValue(o, map));
                return copy;
            }
            return value;
        }
    }
}
