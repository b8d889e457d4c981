// Stand-in for UnityEngine's asset types and Resources (Sprite, Texture, Texture2D, RenderTexture, TextAsset); engine not available here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] png;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Reads the size from the PNG IHDR chunk and keeps the bytes; no decoding.
        public bool LoadImage(byte[] data)
        {
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Only PNG is accepted and no pixels are decoded; Unity's LoadImage also takes JPG and
            // decodes the image.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            png = data;
            return true;
        }

        /// <summary>
        /// Returns the bytes given to LoadImage, or null if none were, where Unity encodes the
        /// texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG() => png;
    }

    public class RenderTexture : Texture { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static void Register(string path, Object obj) => cache[path] = obj;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        internal static Object Load(string path, Type type)
        {
            if (cache.TryGetValue(path, out var found)) return found;
            // Assets come from JSON files in a Resources folder beside the executable, not from
            // Unity's built assets; a JSON object becomes a ScriptableObject, other text a
            // TextAsset.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            string text = File.ReadAllText(file);
            Type soType = null;
            if (type != typeof(TextAsset) && text.TrimStart().StartsWith("{"))
                soType = !type.IsAbstract && typeof(ScriptableObject).IsAssignableFrom(type) ? type
                    : FindScriptable((string)JObject.Parse(text)["m_Script"]);
            Object obj = soType == null ? new TextAsset(text) : ScriptableObject.CreateInstance(soType);
            obj.name = Path.GetFileName(path);
            cache[path] = obj;
            if (soType != null) JsonConvert.PopulateObject(text, obj, UnityJson.Settings);
            return obj;
        }

        static Type FindScriptable(string name) => name == null ? null : AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
            .FirstOrDefault(t => (t.Name == name || t.FullName == name) && !t.IsAbstract && typeof(ScriptableObject).IsAssignableFrom(t));

        static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
