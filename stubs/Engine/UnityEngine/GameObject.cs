// Stand-in for UnityEngine's GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> eComponents = new List<Component>();
        internal bool eAsset, eKeep;

        public GameObject(string name) : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.gameObject = this;
            eComponents.Add(t);
            EngineLoop.live.Add(this);
        }

        public Transform transform => (Transform)eComponents[0];
        /// <summary>
        /// Any string is accepted here; Unity throws when assigned a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => !eAsset && !eDestroyed;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            EngineLoop.RefreshTree(this);
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            EngineLoop.live.Find(g => g.tag == tag && g.activeInHierarchy && !g.eDestroyed);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            eComponents.Add(c);
            EngineLoop.Refresh(c);
            return c;
        }

        // AddComponent<RectTransform>() turns the Transform into a RectTransform, keeping place and hierarchy.
        Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            t.localPosition = old.localPosition;
            t.localEulerAngles = old.localEulerAngles;
            t.localScale = old.localScale;
            t.eParent = old.eParent;
            if (t.eParent != null) t.eParent.eChildren[t.eParent.eChildren.IndexOf(old)] = t;
            t.eChildren.AddRange(old.eChildren);
            foreach (Transform child in t.eChildren) child.eParent = t;
            eComponents[0] = t;
            return t;
        }

        Component GetComponent(Type type) => eComponents.Find(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (Component c in eComponents) if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, where Unity's default GetComponentInParent skips
            // them.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Like the engine's default: this object, then active eChildren depth first.
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            foreach (Component c in go.eComponents) if (c is T t) list.Add(t);
            foreach (Transform child in go.transform.eChildren)
                if (child.gameObject.activeSelf) Collect(child.gameObject, list);
        }
    }
}
