// Stand-in for the Unity engine (UnityEngine): math and value types (Mathf, Random, vectors, Quaternion, Color, Rect, AnimationCurve, Gradient).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    // Range(int, int) excludes max; Range(float, float) includes both ends.
    public static class Random
    {
        static System.Random sRandom = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : sRandom.Next(min, max);
        public static float Range(float min, float max) => min + (float)(sRandom.Next(0, 0x1000001) / (double)0x1000000) * (max - min);
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(sRandom.NextDouble()), a = sRandom.NextDouble() * 2 * Math.PI;
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) : this(x, y, 0) { }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float m = axis.magnitude, s = (float)Math.Sin(angle * Math.PI / 360.0) / (m > 0 ? m : 1);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(angle * Math.PI / 360.0));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        /// <summary>
        /// Channels are compared exactly, whereas Unity's Color equality goes through Vector4 and
        /// accepts a tiny difference, so two colours Unity calls equal can differ here.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Keyframe
    {
        /// <summary>
        /// Only time and value are kept, whereas Unity's keyframes also carry in and out tangents
        /// and weights, so the curve is linear between keys.
        /// </summary>
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Linear between keys (Unity's curves are Hermite; linear is what the stand-in needs), clamped outside them.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time)); }
        public float Evaluate(float t)
        {
            int n = keys.Length;
            if (n == 0) return 0;
            int i = Array.FindIndex(keys, k => t <= k.time);
            if (i <= 0) return keys[i < 0 ? n - 1 : 0].value;
            Keyframe p = keys[i - 1], q = keys[i];
            return p.value + (q.value - p.value) * (t - p.time) / (q.time - p.time);
        }
    }

    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Linear between keys, clamped outside them; white and opaque by default, as Unity's.
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone(); Array.Sort(this.colorKeys, (p, q) => p.time.CompareTo(q.time));
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone(); Array.Sort(this.alphaKeys, (p, q) => p.time.CompareTo(q.time));
        }
        public Color Evaluate(float t)
        {
            var alpha = new Keyframe[alphaKeys.Length];
            for (int i = 0; i < alpha.Length; i++) alpha[i] = new Keyframe(alphaKeys[i].time, alphaKeys[i].alpha);
            Color c = colorKeys.Length == 0 ? Color.white : colorKeys[colorKeys.Length - 1].color;
            int j = Array.FindIndex(colorKeys, k => t <= k.time);
            if (j == 0) c = colorKeys[0].color;
            else if (j > 0) c = Color.Lerp(colorKeys[j - 1].color, colorKeys[j].color, (t - colorKeys[j - 1].time) / (colorKeys[j].time - colorKeys[j - 1].time));
            c.a = alpha.Length == 0 ? 1 : new AnimationCurve(alpha).Evaluate(t);
            return c;
        }
    }
}
