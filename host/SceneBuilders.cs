// Registers the host's scene builders and gives them a small kit to lay out objects and wire their
// serialized fields as a scene file would.
using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        public static void Register()
        {
            EngineLoop.RegisterScene("InteliMap", InteliMap);
        }

        static GameObject Make(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        // Sets a field as the scene data would, private and inherited ones too; the engine's own
        // components hold theirs in properties.
        static void Set(object target, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                if (t.GetField(field, flags) is FieldInfo f) { f.SetValue(target, value); return; }
                if (t.GetProperty(field, flags) is PropertyInfo p && p.CanWrite) { p.SetValue(target, value); return; }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        // A blank placeholder tile of the given name.
        static UnityEngine.Tilemaps.Tile BlankTile(string name)
        {
            var tile = (UnityEngine.Tilemaps.Tile)ScriptableObject.CreateInstance(typeof(UnityEngine.Tilemaps.Tile));
            tile.name = name;
            tile.sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 100);
            tile.sprite.name = name;
            return tile;
        }
    }
}
