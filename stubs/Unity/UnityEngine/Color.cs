// Stand-in for the engine's Color and Matrix4x4 (the GUI matrix): plain math.
using System;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Max(0, Math.Min(1, t));
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Matrix4x4
    {
        float[] m;
        public static Matrix4x4 identity { get { var r = new Matrix4x4 { m = new float[16] }; r.m[0] = r.m[5] = r.m[10] = r.m[15] = 1; return r; } }
        public float this[int row, int col] { get { return m == null ? (row == col ? 1 : 0) : m[row * 4 + col]; } set { if (m == null) this = identity; m[row * 4 + col] = value; } }
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4 { m = new float[16] };
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r.m[i * 4 + j] += a[i, k] * b[k, j];
            return r;
        }
        // A 2D turn of the GUI about a pivot, in degrees.
        public static Matrix4x4 RotateAbout(float degrees, Vector2 pivot)
        {
            double t = degrees * Math.PI / 180;
            float c = (float)Math.Cos(t), s = (float)Math.Sin(t);
            var r = identity;
            r[0, 0] = c; r[0, 1] = -s; r[1, 0] = s; r[1, 1] = c;
            r[0, 3] = pivot.x - c * pivot.x + s * pivot.y;
            r[1, 3] = pivot.y - s * pivot.x - c * pivot.y;
            return r;
        }
    }
}
