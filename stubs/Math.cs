// A plain stand-in for the Unity engine's math types, not the engine: vectors, rotations, colours,
// Mathf and Random, with the members that src/, the host and the tests call.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 down => new Vector3(0, -1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Turns by z degrees about Z, then x about X, then y about Y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double half = Math.PI / 360;
            double sx = Math.Sin(x * half), cx = Math.Cos(x * half);
            double sy = Math.Sin(y * half), cy = Math.Cos(y * half);
            double sz = Math.Sin(z * half), cz = Math.Cos(z * half);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);

        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Sign(float f)
        {
            return f >= 0 ? 1 : -1;
        }

        // A fixed shuffle of 0..255, twice over, so a point always gives the same noise.
        static readonly int[] permutation = Shuffle();

        static int[] Shuffle()
        {
            System.Random order = new System.Random(0);
            int[] values = Enumerable.Range(0, 256).OrderBy(value => order.Next()).ToArray();
            return values.Concat(values).ToArray();
        }

        /// <summary>
        /// 2D Perlin noise scaled to about 0..1: 0.5 at whole coordinates, smooth between them.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            float floorX = (float)Math.Floor(x);
            float floorY = (float)Math.Floor(y);
            int cellX = (int)floorX & 255;
            int cellY = (int)floorY & 255;
            float fx = x - floorX;
            float fy = y - floorY;
            int left = permutation[cellX] + cellY;
            int right = permutation[cellX + 1] + cellY;
            float bottom = Blend(Gradient(permutation[left], fx, fy), Gradient(permutation[right], fx - 1, fy), Fade(fx));
            float top = Blend(Gradient(permutation[left + 1], fx, fy - 1), Gradient(permutation[right + 1], fx - 1, fy - 1), Fade(fx));
            return (Blend(bottom, top, Fade(fy)) + 1) / 2;
        }

        static float Fade(float t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        static float Blend(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        // One of the four diagonal gradients, dotted with the offset from its corner.
        static float Gradient(int hash, float x, float y)
        {
            return ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            // When maxExclusive is below minInclusive, System.Random.Next throws, unlike Unity,
            // which returns a value from the reversed range.
            return source.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)(source.Next() / (double)(int.MaxValue - 1));
        }

        public static float value => Range(0f, 1f);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = Range(0f, 2 * (float)Math.PI);
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }
    }
}
