// Stand-in for UnityEngine (Unity engine rendering): renderers, materials, shaders, textures and sprites keep their settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Texture filtering.</summary>
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    /// <summary>Render texture pixel formats.</summary>
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    /// <summary>Texture asset; a blank placeholder has no pixels (0 x 0).</summary>
    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public virtual int width { get { return _width; } }
        public virtual int height { get { return _height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Render target; temporary ones come from a pool and go back with ReleaseTemporary.</summary>
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _pool = new List<RenderTexture>();

        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; } = RenderTextureFormat.ARGB32;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture texture = _pool.Find(t => t != null && t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
            if (texture != null)
            {
                _pool.Remove(texture);
                return texture;
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !_pool.Contains(temp))
            {
                _pool.Add(temp);
            }
        }
    }

    /// <summary>Shader found by name; every shader name is available.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        public bool isSupported { get { return true; } }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Shader shader;
            if (!_shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>Material: a shader and the property values set on it.</summary>
    public class Material : Object
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _values = new Dictionary<string, object>(source._values);
        }

        public Shader shader { get; set; }

        private T Get<T>(string name)
        {
            object value;
            return _values.TryGetValue(name, out value) && value is T t ? t : default(T);
        }

        public void SetFloat(string name, float value) { _values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetColor(string name, Color value) { _values[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetTexture(string name, Texture value) { _values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
    }

    /// <summary>
    /// Sprite asset. A blank placeholder is 100 x 100 pixels at 100 pixels per unit with a centred
    /// pivot, i.e. one world unit square.
    /// </summary>
    public sealed class Sprite : Object
    {
        private Rect _rect = new Rect(0f, 0f, 100f, 100f);
        private Vector2 _pivot = new Vector2(50f, 50f);
        private float _pixelsPerUnit = 100f;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = _rect.size / _pixelsPerUnit;
                Vector2 center = (_rect.size * 0.5f - _pivot) / _pixelsPerUnit;
                return new Bounds(center, new Vector3(size.x, size.y, 0f));
            }
        }
    }

    /// <summary>Base of the renderers: material(s), sorting and world bounds.</summary>
    public class Renderer : Component
    {
        [SerializeField] private Material _sharedMaterial;
        private bool _materialInstanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>The material asset, shared with every renderer that uses it.</summary>
        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _materialInstanced = false;
            }
        }

        /// <summary>This renderer's own copy of the material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!_materialInstanced && _sharedMaterial != null)
                {
                    _sharedMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
                    _materialInstanced = true;
                }
                return _sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>World-space box; a plain renderer covers only its position.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>A local box moved, scaled and rotated into world space (rotation moves the centre only).</summary>
        protected Bounds ToWorld(Bounds local)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.TransformPoint(local.center);
            Vector3 size = Vector3.Scale(local.size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
            return new Bounds(center, size);
        }
    }

    /// <summary>Renderer of a mesh (no mesh is kept, so its bounds are empty at its position).</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Renderer of a line strip (kept only).</summary>
    public sealed class LineRenderer : Renderer
    {
    }

    /// <summary>Renderer of a sprite, tinted by color.</summary>
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's bounds in world space; empty at the position without a sprite.</summary>
        public override Bounds bounds
        {
            get { return _sprite != null ? ToWorld(_sprite.bounds) : base.bounds; }
        }
    }

    /// <summary>Blit copies pixels between render targets; the stand-in keeps no pixels.</summary>
    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source), "Graphics.Blit needs a source texture.");
            }
            // Nothing is drawn: textures here hold no pixels, so there is nothing to copy.
        }
    }

    /// <summary>Editor gizmo drawing; gizmos are never shown in a player, so the calls draw nothing.</summary>
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            // Gizmos only appear in the editor's scene view.
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            // Gizmos only appear in the editor's scene view.
        }
    }
}
