// A plain stand-in for the engine's assets (UnityEngine), not the engine: materials hold values, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader carrying that name; Unity's Shader.Find returns null when
        /// no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        readonly Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }

        /// <summary>Nothing is uploaded: the pixels are already what GetPixel reads.</summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get; set; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var value) ? value : 0f; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out var value) ? value : null; }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// The property hands back the stored material itself; in Unity, reading Renderer.material
        /// first copies the shared material into an instance owned by that renderer.
        /// </summary>
        public Material material { get; set; }
    }

    /// <summary>
    /// Only FullRect is declared here; Unity's enum also has Tight.
    /// </summary>
    public enum SpriteMeshType { FullRect }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>Left, bottom, right, top.</summary>
        public Vector4 border { get; private set; }

        /// <summary>
        /// Only rect and border are kept: texture, pivot, pixelsPerUnit, extrude and meshType are
        /// ignored, while a Unity sprite keeps its texture, pivot and pixelsPerUnit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return new Sprite { rect = rect, border = border };
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour and alpha keys, each interpolated linearly between its neighbours.</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = colorKeys.OrderBy(k => k.time).ToArray();
            m_AlphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        public Color Evaluate(float time)
        {
            var color = Between(m_ColorKeys.Select(k => (k.time, k.color)).ToArray(), time);
            color.a = Between(m_AlphaKeys.Select(k => (k.time, new Color(0, 0, 0, k.alpha))).ToArray(), time).a;
            return color;
        }

        static Color Between((float time, Color color)[] keys, float time)
        {
            if (time <= keys[0].time) return keys[0].color;
            for (var i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Color.Lerp(keys[i - 1].color, keys[i].color, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].color;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = outTangent = 0;
        }
    }

    /// <summary>Cubic Hermite between neighbouring keys, with their tangents; constant outside the keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToArray(); }

        public Keyframe[] keys => m_Keys.ToArray();
        public int length => m_Keys.Length;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (var i = 1; i < m_Keys.Length; i++)
            {
                var k0 = m_Keys[i - 1];
                var k1 = m_Keys[i];
                if (time > k1.time) continue;
                var dt = k1.time - k0.time;
                var s = (time - k0.time) / dt;
                var s2 = s * s;
                var s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
                    + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
