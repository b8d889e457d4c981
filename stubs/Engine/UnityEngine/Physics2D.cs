// Stand-in for UnityEngine's 2D physics: colliders, Rigidbody2D, point raycasts, LayerMask (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(Center, new Vector3(0, 0, 0));
        internal Vector3 Center => transform.position + new Vector3(offset.x * transform.localScale.x, offset.y * transform.localScale.y, 0);
        internal virtual bool Contains(Vector2 p) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        /// <summary>
        /// Rotation is ignored, so the box stays axis-aligned in world space, whereas Unity's box
        /// collider turns with its transform.
        /// </summary>
        Vector2 Scaled => new Vector2(Math.Abs(size.x * transform.localScale.x), Math.Abs(size.y * transform.localScale.y));
        public override Bounds bounds => new Bounds(Center, Scaled);
        internal override bool Contains(Vector2 p)
        {
            Vector3 c = Center;
            Vector2 s = Scaled;
            return Math.Abs(p.x - c.x) <= s.x / 2 && Math.Abs(p.y - c.y) <= s.y / 2;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> paths = new List<Vector2[]>();

        public Vector2[] points { get => pathCount > 0 ? GetPath(0) : new Vector2[0]; set => SetPath(0, value); }
        public int pathCount
        {
            get => paths.Count;
            set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); }
        }
        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
        public void SetPath(int index, Vector2[] points)
        {
            if (pathCount <= index) pathCount = index + 1;
            paths[index] = (Vector2[])points.Clone();
        }

        /// <summary>
        /// Points are offset and scaled but not rotated, unlike Unity, where a polygon collider
        /// follows its transform's rotation.
        /// </summary>
        Vector2 World(Vector2 p)
        {
            Vector3 s = transform.localScale, t = transform.position;
            return new Vector2(t.x + (offset.x + p.x) * s.x, t.y + (offset.y + p.y) * s.y);
        }

        public override Bounds bounds
        {
            get
            {
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (Vector2[] path in paths)
                    foreach (Vector2 q in path)
                    {
                        Vector2 w = World(q);
                        x0 = Math.Min(x0, w.x); y0 = Math.Min(y0, w.y); x1 = Math.Max(x1, w.x); y1 = Math.Max(y1, w.y);
                    }
                if (x0 > x1) return base.bounds;
                return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, transform.position.z), new Vector3(x1 - x0, y1 - y0, 0));
            }
        }

        // Even-odd rule over all paths.
        internal override bool Contains(Vector2 p)
        {
            bool inside = false;
            foreach (Vector2[] path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = World(path[i]), b = World(path[j]);
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
            return inside;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position => transform.position;
        /// <summary>
        /// The transform moves at once here, whereas Unity's Rigidbody2D.MovePosition takes effect
        /// at the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; }
        internal RaycastHit2D(Collider2D collider) { this.collider = collider; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, ~(1 << 2));

        // A point test at the origin (the game casts at the cursor). Of several colliders containing the
        // point, the one on the most recently created object is returned.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Collider2D found = null;
            foreach (GameObject go in EngineLoop.live)
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (Component c in go.eComponents)
                        if (c is Collider2D col && col.enabled && col.Contains(origin)) found = col;
            return new RaycastHit2D(found);
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only these fixed names resolve, and any other name gives -1, whereas Unity reads the
        /// layer names set in the project.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Layer 1" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => layerName == "" ? -1 : Array.IndexOf(names, layerName);
    }
}
