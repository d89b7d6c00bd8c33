// Stand-in for UnityEngine.Resources and TextAsset: assets are read from the Resources folder given to
// Host.Reset (Resources.Root): a file "<Root>/<path>.<any extension>" gives a TextAsset, an image file a
// Texture2D or Sprite, a sound file an AudioClip; GameObjects come from the prefab builders the start registers
// (Host.LoadPrefab). Loaded assets are kept until UnloadUnusedAssets or Host.Reset, as Unity returns the same asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { _bytes = bytes; this.name = name; }
        public byte[] bytes => _bytes;
        public string text => Resources.DecodeText(_bytes);
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>The Resources folder (set by Host.Reset).</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" }, AudioExt = { ".mp3", ".ogg", ".wav" };

        static Resources() { Host.OnReset += () => _cache.Clear(); }

        internal static string DecodeText(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }

        /// <summary>The file standing for the asset at path: same name, any extension (not .meta).</summary>
        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && (Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file))
                .OrderBy(f => f).FirstOrDefault();
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (_cache.TryGetValue((path, type), out var hit) && hit != null) return hit;
            Object asset = null;
            if (type.IsAssignableFrom(typeof(GameObject))) asset = Host.LoadPrefab(path);
            string file = asset == null ? FindFile(path) : null;
            if (file != null)
            {
                string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
                byte[] data = File.ReadAllBytes(file);
                if (ImageExt.Contains(ext) && (type == typeof(Sprite)))
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(data);
                    asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    asset.name = name;
                }
                else if (ImageExt.Contains(ext) && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(data);
                    asset = tex;
                }
                else if (AudioExt.Contains(ext) && type.IsAssignableFrom(typeof(AudioClip)))
                    asset = AudioClip.FromFile(name, data);
                else if (type.IsAssignableFrom(typeof(TextAsset)))
                    asset = new TextAsset(data, name);
            }
            if (asset != null) _cache[(path, type)] = asset;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            _cache.Clear();
            return new AsyncOperation();
        }
    }
}
