// Stand-in for the Unity engine's maths types (Vector2, Vector3, Quaternion, Mathf, Random, Color,
// Rect): only the members that the game's scripts, its start and its tests call.
using System;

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

        public static Vector2 zero => new Vector2(0, 0);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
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

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        #region Constants

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 forward => new Vector3(0, 0, 1);

        #endregion

        public float sqrMagnitude => x * x + y * y + z * z;

        public float magnitude => (float) Math.Sqrt(sqrMagnitude);

        public Vector3 normalized
        {
            get
            {
                var length = magnitude;
                return length > 1e-5f ? this / length : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // As in the engine, two vectors closer than 1e-5 count as equal.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;

        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var toTarget = target - current;
            var distance = toTarget.magnitude;
            if (distance <= maxDistanceDelta || distance == 0)
                return target;
            return current + toTarget / distance * maxDistanceDelta;
        }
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
        /// Rotates z degrees around z, then x around x, then y around y, as the engine does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AxisAngle(0, 1, 0, y) * AxisAngle(1, 0, 0, x) * AxisAngle(0, 0, 1, z);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// <summary>
        /// The rotation whose forward axis points along the given direction, keeping world up.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            forward = forward.normalized;
            var pitch = (float) Math.Asin(Mathf.Clamp(-forward.y, -1, 1)) * Mathf.Rad2Deg;
            var yaw = (float) Math.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
            return Euler(pitch, yaw, 0);
        }

        public Vector3 eulerAngles
        {
            get
            {
                var ex = (float) Math.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1));
                var ey = (float) Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                var ez = (float) Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360), Mathf.Repeat(ey * Mathf.Rad2Deg, 360),
                    Mathf.Repeat(ez * Mathf.Rad2Deg, 360));
            }
        }

        private static Quaternion AxisAngle(float ax, float ay, float az, float degrees)
        {
            var half = degrees * Mathf.Deg2Rad / 2;
            var sin = (float) Math.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, (float) Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w(q x v) + 2 q x (q x v), with q the vector part.
            var cx = q.y * v.z - q.z * v.y;
            var cy = q.z * v.x - q.x * v.z;
            var cz = q.x * v.y - q.y * v.x;
            return new Vector3(
                v.x + 2 * (q.w * cx + q.y * cz - q.z * cy),
                v.y + 2 * (q.w * cy + q.z * cx - q.x * cz),
                v.z + 2 * (q.w * cz + q.x * cy - q.y * cx));
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float) Math.PI / 180f;

        public const float Rad2Deg = 180f / (float) Math.PI;

        // Math.Round rounds halves to even, as the engine's RoundToInt does.
        public static int RoundToInt(float f) => (int) Math.Round(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0, 1);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Repeat(float t, float length) => Clamp(t - (float) Math.Floor(t / length) * length, 0, length);

        public static float LerpAngle(float a, float b, float t)
        {
            var delta = Repeat(b - a, 360);
            if (delta > 180)
                delta -= 360;
            return a + delta * Clamp01(t);
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            // A seed makes runs repeatable, but the numbers come from System.Random, so a seed
            // does not give the sequence that Unity's own generator gives for it.
            generator = new System.Random(seed);
        }

        /// <summary>
        /// A float between min and max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float) (generator.Next() / (double) (int.MaxValue - 1)) * (max - min);
        }

        /// <summary>
        /// An int from min up to max, max excluded; min when the range is empty.
        /// </summary>
        public static int Range(int min, int max)
        {
            return min < max ? generator.Next(min, max) : min;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);

        public static Color green => new Color(0, 1, 0);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
