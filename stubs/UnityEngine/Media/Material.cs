// Stand-in for the Unity engine: shaders, materials and sprites (values kept, nothing rendered).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader known only by its name; nothing is compiled or run.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        /// <summary>The shader of that name (one shared instance per name; never null).</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                Shader shader;
                if (!s_Shaders.TryGetValue(name ?? string.Empty, out shader) || shader == null)
                {
                    shader = new Shader(name);
                    s_Shaders[name ?? string.Empty] = shader;
                }
                return shader;
            }
        }
    }

    /// <summary>A material: its shader and the property values set on it, kept and nothing more.</summary>
    public class Material : Object
    {
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Shader shader { get; set; }

        /// <summary>The "_MainTex" texture.</summary>
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return m_Textures.TryGetValue(name, out value) ? value : null;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return m_Colors.TryGetValue(name, out value) ? value : Color.clear;
        }

        /// <summary>A copy keeps its own property tables (used by Object.Instantiate).</summary>
        protected internal override Object CloneObject()
        {
            Material copy = (Material)base.CloneObject();
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Colors = new Dictionary<string, Color>(m_Colors);
            return copy;
        }
    }

    /// <summary>A sprite: a rectangle of a texture.</summary>
    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;

        private Sprite()
        {
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        /// <summary>The sprite's rectangle in the texture, in pixels.</summary>
        public Rect rect
        {
            get { return m_Rect; }
        }

        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot
        {
            get { return m_Pivot; }
        }

        /// <summary>A sprite over rect of texture; pivot is normalised (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.name = texture != null ? texture.name : string.Empty;
            return sprite;
        }
    }
}
