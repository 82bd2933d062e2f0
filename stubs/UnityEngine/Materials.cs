// Stand-in for the engine's Material and Shader: a material keeps its shader and named properties in dictionaries; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader, known by name.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        static Shader()
        {
            Engine.Resetting += () => shaders.Clear();
        }

        internal Shader()
        {
        }

        /// <summary>The shader of that name (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s))
            {
                s = new Shader { name = name };
                shaders[name] = s;
            }
            return s;
        }
    }

    /// <summary>A shader and the values of its properties (_Color and _MainTex back color and mainTexture).</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>The blank placeholder that Resources.Load gives for a missing material.</summary>
        internal Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public bool HasProperty(string name) => floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name);

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public void SetInt(string name, int value) => floats[name] = value;

        public int GetInt(string name) => (int)GetFloat(name);

        public void SetColor(string name, Color value) => colors[name] = value;

        /// <summary>An unset colour reads as white, as the engine's default shader colour.</summary>
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;

        public void SetTexture(string name, Texture value) => textures[name] = value;

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }
}
