// Registers the host's scene builders and gives them a small kit to lay out objects and wire their
// serialized fields as a scene file would.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        public static void Register()
        {
            EngineLoop.RegisterScene("InteliMap", InteliMap);
            EngineLoop.RegisterScene("World", Forest);
            EngineLoop.RegisterScene("Forest", Forest);
            EngineLoop.RegisterScene("Start", Start);
            EngineLoop.RegisterScene("Tavern", Tavern);
            EngineLoop.RegisterScene("EmptyWorld", EmptyWorld);
            EngineLoop.RegisterScene("Dungeon", Dungeon);
        }

        static GameObject Make(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        // The scene's main camera, orthographic, at the given position.
        static GameObject MainCamera(Vector3 position, float size)
        {
            GameObject camera = Make("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = position;
            Add<Camera>(camera).orthographicSize = size;
            return camera;
        }

        static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        // Fills the serialized fields the scene left empty as a plain scene would: a component of the
        // field's type on the object (game components also on its children), else, for the engine's own types, a new child
        // named after the field (a blank button, text, panel, …) or a blank sprite; and, as the engine's
        // deserializer does, empty arrays, lists and strings.
        static T Wire<T>(T c) where T : Component
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    bool engineType = f.FieldType.Assembly == typeof(GameObject).Assembly;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || value is UnityEngine.Object o && o != null) continue;
                    if (value == null && f.FieldType.IsArray)
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (value == null && f.FieldType == typeof(string))
                        f.SetValue(c, "");
                    else if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    else if (f.FieldType == typeof(GameObject))
                        f.SetValue(c, Make(f.Name, c.gameObject));
                    else if (f.FieldType == typeof(Sprite))
                        f.SetValue(c, BlankSprite(f.Name));
                    else if (typeof(Transform).IsAssignableFrom(f.FieldType))
                        f.SetValue(c, Make(f.Name, c.gameObject).transform);
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && FindIn(c, f.FieldType, !engineType) is Component found)
                        f.SetValue(c, found);
                    else if (f.FieldType == typeof(TMPro.TMP_Text))
                        f.SetValue(c, Make(f.Name, c.gameObject).AddComponent<TMPro.TextMeshProUGUI>());
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && engineType && !f.FieldType.IsAbstract)
                        f.SetValue(c, Make(f.Name, c.gameObject).AddComponent(f.FieldType));
                }
            }
            return c;
        }

        // Gives each named field its own new child (under parent, or else under c) named after the field:
        // the object itself, its transform, or a control of the field's type (a button or toggle with its
        // image, a slider, a text, …), as a scene lays out separate controls.
        static T Own<T>(T c, GameObject parent, params string[] fields) where T : Component
        {
            foreach (string field in fields)
            {
                FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                GameObject child = Make(field, parent ?? c.gameObject);
                if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(f.FieldType)) child.AddComponent<UnityEngine.UI.Image>();
                f.SetValue(c, f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType));
            }
            return c;
        }

        // The engine's own controls are looked for on the object alone: each such field has a control of its own.
        static Component FindIn(Component c, Type type, bool inChildren)
        {
            foreach (Component found in inChildren ? c.GetComponentsInChildren<Component>() : c.gameObject.GetComponentsInChildren<Component>().Where(x => x.gameObject == c.gameObject))
                if (type.IsInstanceOfType(found)) return found;
            return null;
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

        // Sets FIELD of the components of the scene object NAME that have it, from "NAME.FIELD=VALUE".
        public static void SetField(string setting)
        {
            string[] w = setting.Split('.', '=');
            foreach (GameObject go in EngineLoop.live.Where(g => g.name == w[0]))
                foreach (Component c in go.eComponents)
                    if (c.GetType().GetField(w[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f)
                        Set(c, w[1], Convert.ChangeType(w[2], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
        }

        // A blank placeholder sprite of the given name.
        static Sprite BlankSprite(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 100);
            sprite.name = name;
            return sprite;
        }

        // A blank placeholder tile of the given name.
        static UnityEngine.Tilemaps.Tile BlankTile(string name)
        {
            var tile = (UnityEngine.Tilemaps.Tile)ScriptableObject.CreateInstance(typeof(UnityEngine.Tilemaps.Tile));
            tile.name = name;
            tile.sprite = BlankSprite(name);
            return tile;
        }
    }
}
