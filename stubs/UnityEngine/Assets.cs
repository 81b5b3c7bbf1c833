// Stand-in for the Unity engine: asset bundles (zips), Resources, text assets, textures, materials, renderers, colliders, audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        internal TextAsset(byte[] data) { m_bytes = data; }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
    }

    // A zip: *.prefab entries are GameObjects named after the file, everything else TextAssets.
    public class AssetBundle : Object
    {
        readonly List<string> m_names = new List<string>();
        readonly List<Object> m_assets = new List<Object>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var b = new AssetBundle();
            try
            {
                // Unity reads its own bundle format, not zip archives; here each file entry of a
                // zip becomes one asset, with its lower-cased path kept at the same index in the
                // name list.
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        var ms = new MemoryStream();
                        using (var s = e.Open()) s.CopyTo(ms);
                        b.m_names.Add(e.FullName.ToLowerInvariant());
                        b.m_assets.Add(MakeAsset(e.FullName, ms.ToArray(), null));
                    }
            }
            catch (InvalidDataException) { Debug.LogError("AssetBundle.LoadFromMemory: not a valid bundle"); return null; }
            return b;
        }

        internal static Object MakeAsset(string path, byte[] data, Type want)
        {
            string n = Path.GetFileNameWithoutExtension(path);
            Object o = path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? new GameObject(n, true)
                : want == typeof(Material) ? new Material() : want == typeof(Shader) ? new Shader() : (Object)new TextAsset(data);
            o.name = n;
            return o;
        }

        public string[] GetAllAssetNames() { return m_names.ToArray(); }
        public T[] LoadAllAssets<T>() where T : Object { return m_assets.OfType<T>().ToArray(); }
        public T LoadAsset<T>(string name) where T : Object
        {
            string n = name.ToLowerInvariant();
            for (int i = 0; i < m_names.Count; i++)
            {
                string p = m_names[i], f = Path.GetFileName(p);
                if ((p == n || f == n || Path.GetFileNameWithoutExtension(f) == n) && m_assets[i] is T t) return t;
            }
            return null;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in m_assets) a.Kill();
            destroyed = true;
        }
    }

    public static class Resources
    {
        static string s_root;
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static string root
        {
            get { return s_root ?? (s_root = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? AppDomain.CurrentDomain.BaseDirectory + "/"), "Resources")); }
            set { s_root = value; }
        }

        // Reads <root>/<path>.*; the file name matches case-insensitively.
        public static T Load<T>(string path) where T : Object
        {
            // Unity loads Resources from data built into the player, while this stub reads loose
            // files under root and caches one asset per file and requested type.
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? ""), f = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(x => !x.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(x), f, StringComparison.OrdinalIgnoreCase));
            if (file == null) return null;
            string key = file + "|" + typeof(T).Name;
            if (!s_cache.TryGetValue(key, out var o) || o == null) s_cache[key] = o = AssetBundle.MakeAsset(file, File.ReadAllBytes(file), typeof(T));
            return o as T;
        }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public int width { get { return m_width; } }
        public int height { get { return m_height; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public int GetNativeTextureID() { return GetInstanceID(); }
    }

    // No pixels are kept: nothing is drawn.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipmap) { m_width = width; m_height = height; }
        public void Apply() { }
        public void LoadRawTextureData(byte[] data) { }
        public void SetPixels32(Color32[] colors) { }
    }

    public class Shader : Object { internal Shader() { } }

    public class Material : Object
    {
        internal Material() { }
        public Texture mainTexture { get; set; }
        public Shader shader { get; set; }
        /// <summary>
        /// SetFloat and the texture offset and scale setters store nothing here, unlike Unity's
        /// Material.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetTextureOffset(string name, Vector2 value) { }
        public void SetTextureScale(string name, Vector2 value) { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        // The world box of a unit cube on this transform.
        public Bounds bounds
        {
            get
            {
                // Unity takes this box from the rendered mesh, but here, with an identity
                // transform, the eight corners at ±0.5 give center zero and size one.
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(Vector3.zero), Vector3.zero);
                for (int i = 0; i < 8; i++) b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }
    public class Collider : Component { }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
    }

    public class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
    }
    public struct AudioConfiguration { }
    public static class AudioSettings
    {
        public static AudioConfiguration GetConfiguration() { return new AudioConfiguration(); }
        /// <summary>
        /// Unity restarts the audio output with the given configuration, but this stub does nothing
        /// and reports success.
        /// </summary>
        public static bool Reset(AudioConfiguration config) { return true; }
    }
}
