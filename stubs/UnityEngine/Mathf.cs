// Stand-in for UnityEngine (Unity engine core): Mathf and Random (Unity's xorshift128, fixed start seed).
using System;

namespace UnityEngine
{
    /// <summary>Float maths as in Unity.</summary>
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        /// <summary>Wraps t into 0..length, e.g. Repeat(-1, 360) is 359.</summary>
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }
    }

    /// <summary>Random numbers. The state starts from a fixed seed, so runs are repeatable.</summary>
    public sealed class Random
    {
        private static uint _x, _y, _z, _w;

        private const int StartSeed = 0x2F6B1E1D;

        /// <summary>
        /// Unity seeds its generator differently on each run. This stub always seeds from
        /// StartSeed, so the same calls give the same numbers in every run until Restart seeds it
        /// again.
        /// </summary>
        static Random()
        {
            Seed(StartSeed);
        }

        /// <summary>Back to the start seed (for EngineHost.ResetInput).</summary>
        internal static void Restart()
        {
            Seed(StartSeed);
        }

        private static void Seed(int seed)
        {
            _x = (uint)seed;
            _y = _x * 1812433253u + 1u;
            _z = _y * 1812433253u + 1u;
            _w = _z * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
            return _w;
        }

        /// <summary>0..1, both ends included.</summary>
        private static float Value() { return (Next() & 0x7FFFFF) / 8388607f; }

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * Value(); }

        /// <summary>min..max-1 (max excluded); min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (max > min)
            {
                return min + (int)(Next() % (uint)(max - min));
            }
            return min - (int)(Next() % (uint)(min - max));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(Value(), 1.0 / 3.0); }
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = HSVToRGB(Mathf.Lerp(hueMin, hueMax, Value()), Mathf.Lerp(saturationMin, saturationMax, Value()), Mathf.Lerp(valueMin, valueMax, Value()));
            c.a = Mathf.Lerp(alphaMin, alphaMax, Value());
            return c;
        }

        /// <summary>Colour from hue, saturation and value (all 0..1), alpha 1.</summary>
        private static Color HSVToRGB(float h, float s, float v)
        {
            if (s <= 0f)
            {
                return new Color(v, v, v);
            }
            float h6 = Mathf.Repeat(h, 1f) * 6f;
            int sector = (int)h6;
            float f = h6 - sector;
            float p = v * (1f - s);
            float q = v * (1f - s * f);
            float t = v * (1f - s * (1f - f));
            switch (sector % 6)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
                default: return new Color(v, p, q);
            }
        }
    }
}
