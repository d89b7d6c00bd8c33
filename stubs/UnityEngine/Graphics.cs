// Stand-in for Unity's rendering types (Texture, Texture2D, Sprite, Renderer, SpriteRenderer, MeshRenderer,
// Material, Shader): nothing is drawn; they hold their values. Texture2D reads its size from PNG/JPEG data,
// sprites and sprite renderers give bounds in world units from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size from PNG (IHDR) or JPEG (SOF) data; false when the data is neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ReadImageSize(data, out int w, out int h)) return false;
            width = w; height = h;
            return true;
        }

        internal static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = BE(d, 16, 4); h = BE(d, 20, 4);
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int m = d[i + 1];
                if (m == 0xFF || m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += m == 0xFF ? 1 : 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = BE(d, i + 5, 2); w = BE(d, i + 7, 2);
                    return true;
                }
                i += 2 + BE(d, i + 2, 2);
            }
            return false;
        }

        static int BE(byte[] d, int at, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[at + k]; return v; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Pivot in pixels from the rect's lower left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is given normalized (0..1) over the rect, as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }

        /// <summary>Local bounds in world units, centred relative to the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                var center = new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(center, size);
            }
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Holds a shader and the textures set on it by property name.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public void SetTexture(string name, Texture value) => _textures[name] = value;
        public Texture GetTexture(string name) => _textures.TryGetValue(name, out var v) ? v : null;
    }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>The renderer's own material, made on first use, as Unity instantiates one.</summary>
        public Material material { get => _material ??= new Material(Shader.Find(DefaultShader)); set => _material = value; }
        protected virtual string DefaultShader => "Standard";

        /// <summary>World-space bounds: the local box scaled by the transform chain and moved to the position.</summary>
        public virtual Bounds bounds => WorldBounds(new Bounds(Vector3.zero, Vector3.zero));

        protected Bounds WorldBounds(Bounds local)
        {
            var scale = Vector3.one;
            for (var t = transform; t != null; t = t.parent) scale = Vector3.Scale(scale, t.localScale);
            var abs = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
            return new Bounds(transform.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, abs));
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        Vector2 _size;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        protected override string DefaultShader => "Sprites/Default";

        /// <summary>Drawn size for Sliced/Tiled; with Simple it is the sprite's size.</summary>
        public Vector2 size
        {
            get => drawMode == SpriteDrawMode.Simple && sprite != null ? (Vector2)sprite.bounds.size : _size;
            set => _size = value;
        }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var local = sprite.bounds;
                if (drawMode != SpriteDrawMode.Simple) local.size = new Vector3(_size.x, _size.y, local.size.z);
                if (flipX) local.center = new Vector3(-local.center.x, local.center.y, local.center.z);
                return WorldBounds(local);
            }
        }
    }
}
