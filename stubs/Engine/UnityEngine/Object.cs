// Stand-in for UnityEngine's Object and ScriptableObject, with Instantiate/Destroy (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool eDestroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.eDestroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);

        public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) EngineLoop.QueueDestroy(obj); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineLoop.live)
                if (go.activeInHierarchy && go.GetComponent<T>() is T found) return found;
            return null;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object this marks the whole root as kept, whereas Unity only warns that
            // DontDestroyOnLoad works on root objects and leaves the object alone.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.eKeep = true;
        }

        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A non-GameObject original, such as a ScriptableObject, is copied shallowly here,
                // so its lists, arrays and nested class instances are shared with the original;
                // Unity's Instantiate makes a full serialized copy.
                var copy = (T)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.Attach(parent);
            if (place) { t.position = position; t.rotation = rotation; }
            else if (parent == null) t.localPosition = src.transform.position;
            EngineLoop.RefreshTree(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType()) { tag = src.tag, layer = src.layer };
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            for (int i = 1; i < src.eComponents.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(src.eComponents[i].GetType(), true);
                c.gameObject = go;
                go.eComponents.Add(c);
                map[src.eComponents[i]] = c;
            }
            foreach (Transform child in src.transform.eChildren) CopyTree(child.gameObject, map).transform.Attach(go.transform);
            return go;
        }

        // Copies every instance field below Object, like the engine's serialized copy; skipped: [NonSerialized] and
        // readonly fields, delegates, and UnityEvents (the clone keeps its own fresh event, given only the persistent listeners).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Unlike Unity, this also copies private fields without [SerializeField] and fields of
            // types Unity does not serialize. A nested class instance is shared by reference
            // rather than copied, because Remap passes it through unchanged.
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(from) is Events.UnityEventBase e && f.GetValue(to) is Events.UnityEventBase fresh)
                        fresh.CopyPersistent(e, v => Remap(v, map));
                    else if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !IsUnityEvent(f.FieldType))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in list) copy.Add(Remap(x, map));
                return copy;
            }
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }
}
