// Stand-in for Unity's asset types: TextAsset, Texture2D, Sprite, AudioClip, Resources and AssetBundle.
// The host registers the prefabs and ScriptableObjects it builds under their asset names (no art can
// be rebuilt). An AssetBundle file is a ZIP archive whose entry names are asset names: LoadAsset returns
// the registered object of that name when the archive lists it, else a TextAsset of the entry's bytes;
// the manifest bundle's entry "AssetBundleManifest" is JSON naming each bundle's dependencies.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipChain arguments are ignored and no pixels are kept, so the texture
        /// holds only its size; Unity's constructor sets up pixel storage in that format, with a
        /// mip chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size of a PNG or JPEG image; nothing is decoded further.</summary>
        internal bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            for (int i = 2; i + 8 < data.Length; i++)
            {
                if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// The pixelsPerUnit argument is dropped and the sprite keeps no pixelsPerUnit or
        /// world-space bounds; Unity's sprite keeps the value (100 in the shorter overload) and
        /// uses it to size itself in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }

    public enum AudioType
    {
        UNKNOWN = 0,
        OGGVORBIS = 14,
        WAV = 20,
        MPEG = 13
    }

    public sealed class AudioClip : Object
    {
        internal byte[] m_Data;
    }

    public static class Resources
    {
        /// <summary>The registered asset of that name, else a TextAsset of Assets/Resources/&lt;path&gt;.*, else null.</summary>
        public static Object Load(string path)
        {
            Object asset = Engine.FindAsset(path);
            if (asset != null) return asset;
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir)) return null;
            string match = Directory.GetFiles(dir, Path.GetFileName(file) + ".*").OrderBy(f => f).FirstOrDefault();
            // Any file with that name comes back as a TextAsset of its raw bytes, whatever its
            // extension, and the first in sorted order wins when several match; Unity imports each
            // file by its type, so an image loads as a texture.
            return match == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(match));
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public sealed class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> m_Dependencies;

        internal AssetBundleManifest(Dictionary<string, string[]> dependencies)
        {
            m_Dependencies = dependencies;
            name = "AssetBundleManifest";
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Stack<string>(new[] { assetBundleName });
            while (todo.Count > 0)
            {
                if (!m_Dependencies.TryGetValue(todo.Pop(), out string[] direct)) continue;
                foreach (string d in direct)
                    if (!all.Contains(d)) { all.Add(d); todo.Push(d); }
            }
            return all.ToArray();
        }
    }

    public sealed class AssetBundle : Object
    {
        private static readonly HashSet<string> s_Loaded = new HashSet<string>();
        private readonly Dictionary<string, byte[]> m_Entries;

        private AssetBundle(string name, Dictionary<string, byte[]> entries)
        {
            this.name = name;
            m_Entries = entries;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return LoadFromMemory(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        internal static AssetBundle LoadFromMemory(string name, byte[] data)
        {
            if (s_Loaded.Contains(name))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        var ms = new MemoryStream();
                        using (Stream s = entry.Open()) s.CopyTo(ms);
                        entries[entry.FullName] = ms.ToArray();
                    }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Unable to read header from archive file: " + name);
                return null;
            }
            s_Loaded.Add(name);
            return new AssetBundle(name, entries);
        }

        public Object LoadAsset(string name)
        {
            if (!m_Entries.TryGetValue(name, out byte[] bytes)) return null;
            if (name == "AssetBundleManifest")
                return new AssetBundleManifest(JsonSerializer.Deserialize<Dictionary<string, string[]>>(bytes));
            return Engine.FindAsset(name) ?? new TextAsset(name, bytes);
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name) as T; }

        /// <summary>
        /// The unloadAllLoadedObjects flag is ignored: this frees the bundle's name for loading
        /// again and marks the bundle destroyed, but objects that LoadAsset returned stay alive;
        /// Unity destroys them when the flag is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(name);
            m_Destroyed = true;
        }

        internal static void UnloadAll() { s_Loaded.Clear(); }
    }
}
