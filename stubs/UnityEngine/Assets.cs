// Stand-in for the Unity engine: asset types (art is blank placeholders) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[Math.Max(0, width * height)];
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        /// <summary>
        /// Does nothing in this stub; Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }
        // Not a real JPEG: SOI marker, the size, the pixels as bytes, EOI marker.
        public byte[] EncodeToJPG() { return Encode(0xD8); }
        byte[] Encode(byte tag)
        {
            var ms = new MemoryStream();
            ms.WriteByte(0xFF); ms.WriteByte(tag);
            ms.Write(BitConverter.GetBytes(width), 0, 4);
            ms.Write(BitConverter.GetBytes(height), 0, 4);
            foreach (var p in pixels) { ms.WriteByte((byte)(p.r * 255)); ms.WriteByte((byte)(p.g * 255)); ms.WriteByte((byte)(p.b * 255)); ms.WriteByte((byte)(p.a * 255)); }
            ms.WriteByte(0xFF); ms.WriteByte(0xD9);
            return ms.ToArray();
        }
        /// <summary>
        /// Nothing is decoded: any non-empty data gives true, and the size and pixels stay as they
        /// were. Unity decodes PNG or JPG data, resizes the texture to match, and returns false for
        /// data it cannot read.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        internal static Sprite Placeholder(string path)
        {
            var tex = new Texture2D(64, 64) { name = path };
            return new Sprite { texture = tex, rect = new Rect(0, 0, 64, 64), pivot = new Vector2(0.5f, 0.5f), name = path };
        }
    }

    public class Font : Object { public Font() { } public Font(string name) { this.name = name; } }
    public class Material : Object { }
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; text = Encoding.UTF8.GetString(bytes); }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// The object is built by reflection and gets no Awake or OnEnable call, while Unity calls
        /// both when it creates a ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done, with full progress, in this stub; Unity reports real loading progress.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int priority { get; set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        // Placeholders are cached so a path loads the same object each time, as an asset would.
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (registered.TryGetValue(path, out var reg))
            {
                if (type.IsInstanceOfType(reg)) return reg;
                if (reg is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
                return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var ta = Cached(path, typeof(TextAsset), () => ReadText(path));
                if (ta != null || type == typeof(TextAsset)) return ta;
                return null;
            }
            // A path with no registered object still gives a cached blank placeholder for these
            // art and audio types, while Unity's Resources.Load returns null for a missing path.
            if (type == typeof(Sprite)) return Cached(path, type, () => Sprite.Placeholder(path));
            if (type == typeof(Texture) || type == typeof(Texture2D)) return Cached(path, typeof(Texture2D), () => new Texture2D(64, 64) { name = path });
            if (type == typeof(AudioClip)) return Cached(path, type, () => new AudioClip { name = path });
            if (type == typeof(Font)) return Cached(path, type, () => new Font(path));
            if (type == typeof(Material)) return Cached(path, type, () => new Material { name = path });
            return null;
        }


        public static Object GetBuiltinResource(Type type, string path) { return Load(path, type) ?? new Font(path); }
        public static T GetBuiltinResource<T>(string path) where T : Object { return GetBuiltinResource(typeof(T), path) as T; }

        static Object Cached(string path, Type type, Func<Object> make)
        {
            var key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out var o)) return o;
            o = make();
            if (o != null) cache[key] = o;
            return o;
        }

        // Reads DataRoot/path with .json, .txt, .bytes or no extension.
        static TextAsset ReadText(string path)
        {
            foreach (var ext in new[] { "", ".json", ".txt", ".bytes", ".csv", ".xml" })
            {
                var file = Path.Combine(Host.DataRoot, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
