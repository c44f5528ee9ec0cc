// Stand-in for Unity's math types (Vector3, Quaternion, Mathf, Random): the operations the scripts use.
// Quaternion math hands on to System.Numerics; Euler angles follow Unity's Z, X, Y order.
using N = System.Numerics;

namespace UnityEngine
{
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

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)System.Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this * (1f / m) : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 delta = target - current;
            float distance = delta.magnitude;
            return distance <= maxDistanceDelta || distance == 0f ? target : current + delta * (maxDistanceDelta / distance);
        }

        /// <summary>
        /// Unity's Vector3.Cross is public; here it is internal, so scripts outside this assembly
        /// cannot call it.
        /// </summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        internal N.Vector3 ToNumerics() { return new N.Vector3(x, y, z); }

        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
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

        static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }
        N.Quaternion ToNumerics() { return new N.Quaternion(x, y, z, w); }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return From(N.Quaternion.Concatenate(b.ToNumerics(), a.ToNumerics())); }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(v.ToNumerics(), q.ToNumerics());
            return new Vector3(r.X, r.Y, r.Z);
        }

        /// <summary>
        /// Internal here, though Unity's Quaternion.Inverse is public.
        /// </summary>
        internal static Quaternion Inverse(Quaternion q) { return From(N.Quaternion.Inverse(q.ToNumerics())); }

        /// <summary>
        /// Private here, while Unity's Quaternion.AngleAxis is public.
        /// </summary>
        static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            return From(N.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), degrees * Mathf.Deg2Rad));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2f * (y * z - w * x);
                float m02 = 2f * (x * z + w * y);
                float m22 = 1f - 2f * (x * x + y * y);
                float m10 = 2f * (x * y + w * z);
                float m11 = 1f - 2f * (x * x + z * z);
                float ax = (float)System.Math.Asin(Mathf.Clamp(-m12, -1f, 1f));
                float ay = (float)System.Math.Atan2(m02, m22);
                float az = (float)System.Math.Atan2(m10, m11);
                return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
            }
        }

        static float Degrees(float radians)
        {
            float d = radians * Mathf.Rad2Deg % 360f;
            return d < 0 ? d + 360f : d;
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 z = forward.normalized;
            Vector3 x = Vector3.Cross(Vector3.up, z).normalized;
            if (x.sqrMagnitude < 1e-6f)
            {
                x = Vector3.right;
            }
            Vector3 y = Vector3.Cross(z, x);
            N.Matrix4x4 m = new N.Matrix4x4(x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1);
            return From(N.Quaternion.CreateFromRotationMatrix(m));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return From(N.Quaternion.Lerp(a.ToNumerics(), b.ToNumerics(), Mathf.Clamp(t, 0f, 1f)));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float dot = System.Math.Min(System.Math.Abs(N.Quaternion.Dot(from.ToNumerics(), to.ToNumerics())), 1f);
            float angle = (float)System.Math.Acos(dot) * 2f * Mathf.Rad2Deg;
            if (angle < 1e-3f)
            {
                return to;
            }
            return From(N.Quaternion.Slerp(from.ToNumerics(), to.ToNumerics(), System.Math.Min(1f, maxDegreesDelta / angle)));
        }

        public override string ToString() { return eulerAngles.ToString(); }
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
        public static float Abs(float f) { return System.Math.Abs(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Random
    {
        static System.Random s_random = new System.Random();

        /// <summary>An integer from min up to but not including max; min when the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }

        /// <summary>
        /// The result can equal min but never max, because NextDouble stays below 1, while Unity's
        /// float Range includes both ends. For example, Range(0f, 2f) gives values from 0 up to
        /// just under 2.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Unity keeps fixedDeltaTime as its own settable physics step, 0.02 seconds by default.
        /// This stub always returns the current deltaTime, so a ForceMode.Force push grows with the
        /// frame length.
        /// </summary>
        public static float fixedDeltaTime { get { return deltaTime; } }
        public static float time { get; internal set; }
    }
}
