// Stand-in for UnityEngine's Transform and RectTransform (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // World position = parent's world position + localPosition; rotation and scale do not propagate.
    public class Transform : Component
    {
        [NonSerialized] internal Transform eParent;
        [NonSerialized] internal List<Transform> eChildren = new List<Transform>();
        Vector3 _localPosition;
        Vector3 _localEuler;
        Vector3 _localScale = new Vector3(1, 1, 1);

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 position
        {
            get => eParent == null ? _localPosition : eParent.position + _localPosition;
            set => _localPosition = eParent == null ? value : value - eParent.position;
        }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localEuler; set => _localEuler = value; }
        public Vector3 eulerAngles { get => _localEuler; set => _localEuler = value; }
        public Quaternion localRotation { get => Quaternion.Euler(_localEuler.x, _localEuler.y, _localEuler.z); set => _localEuler = value.eulerAngles; }
        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        public Vector3 forward
        {
            get
            {
                float x = _localEuler.x * Mathf.Deg2Rad, y = _localEuler.y * Mathf.Deg2Rad;
                return new Vector3(MathF.Sin(y) * MathF.Cos(x), -MathF.Sin(x), MathF.Cos(x) * MathF.Cos(y));
            }
        }

        public Transform parent => eParent;
        public int childCount => eChildren.Count;
        public Transform GetChild(int index) => eChildren[index];

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.eChildren.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Attach(parent);
            if (worldPositionStays) position = world;
            EngineLoop.RefreshTree(gameObject);
        }

        internal void Attach(Transform parent)
        {
            eParent?.eChildren.Remove(this);
            eParent = parent;
            parent?.eChildren.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Just localPosition's x and y, as if the anchors sat at the parent's pivot; Unity
        /// measures it from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        /// <summary>
        /// Always centred, as for a pivot of (0.5, 0.5), with sizeDelta taken as the full size; in
        /// Unity the rect shifts with the pivot and its size also depends on the anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
