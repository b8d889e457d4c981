// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        [NonSerialized] internal bool eAwoken, eOn, eStarted;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        /// <summary>
        /// Read-only in this stub, unlike Unity, where a component's tag can also be set, which
        /// sets the tag of its GameObject.
        /// </summary>
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; EngineLoop.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
        public static void print(object message) => Debug.Log(message);
    }
}
