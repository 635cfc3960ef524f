// Stand-in for Unity (UnityEngine): asset types that hold values only (TextAsset, Texture, Sprite, Material, Shader, AudioClip...).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;

        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private readonly Dictionary<int, Color> pixels = new Dictionary<int, Color>();

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// Does nothing; Unity uploads the pixels set so far to the GPU, and here they stay only in
        /// the dictionary.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with the requested name; Unity returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string name)
        {
            // True only for properties set on this material; Unity asks whether the shader
            // declares the property, whether or not it was ever set.
            return properties.ContainsKey(name);
        }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public float GetFloat(string name)
        {
            return properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        }

        public void SetColor(string name, Color value)
        {
            properties[name] = value;
        }

        public Color GetColor(string name)
        {
            return properties.TryGetValue(name, out object v) && v is Color c ? c : new Color(1f, 1f, 1f, 1f);
        }

        public void SetTexture(string name, Texture value)
        {
            properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return properties.TryGetValue(name, out object v) ? v as Texture : null;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class Font : Object
    {
    }

    public class PhysicMaterial : Object
    {
    }

    public class ScriptableObject : Object
    {
    }
}
