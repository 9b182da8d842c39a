// Stand-in for Unity's UnityEngine.Material, Shader and Graphics: a material keeps its shader, keywords and
// property values by name; nothing is drawn, so Graphics.Blit does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly List<string> _keywords = new List<string>();

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader));
            this.shader = shader;
            name = shader.name;
        }

        // A copy of the source's shader, keywords and values.
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            foreach (var pair in source._floats) _floats[pair.Key] = pair.Value;
            foreach (var pair in source._colors) _colors[pair.Key] = pair.Value;
            foreach (var pair in source._textures) _textures[pair.Key] = pair.Value;
            _keywords.AddRange(source._keywords);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get => _textures.TryGetValue("_MainTex", out Texture texture) ? texture : null;
            set => SetTexture("_MainTex", value);
        }

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetColor(string name, Color value) { _colors[name] = value; }
        public Color GetColor(string name) => _colors.TryGetValue(name, out Color value) ? value : default;

        public void SetTexture(string name, Texture value) { _textures[name] = value; }

        public void EnableKeyword(string keyword) { if (!_keywords.Contains(keyword)) _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader() { }

        // The shader of that name. The stand-in has no shader files: every name gives its one Shader object.
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public static class Graphics
    {
        // Copies source into dest through mat (nothing to copy).
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
