// Stand-in for UnityEngine's Matrix4x4 (headless; see README).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        // mRC: row R, column C; the flat index is R + C * 4 (column-major).
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 c0, Vector4 c1, Vector4 c2, Vector4 c3)
        {
            m00 = c0.x; m10 = c0.y; m20 = c0.z; m30 = c0.w;
            m01 = c1.x; m11 = c1.y; m21 = c1.z; m31 = c1.w;
            m02 = c2.x; m12 = c2.y; m22 = c2.z; m32 = c2.w;
            m03 = c3.x; m13 = c3.y; m23 = c3.z; m33 = c3.w;
        }

        private float[] A()
        {
            return new[] { m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33 };
        }

        private static Matrix4x4 F(float[] a)
        {
            return new Matrix4x4(new Vector4(a[0], a[1], a[2], a[3]), new Vector4(a[4], a[5], a[6], a[7]),
                new Vector4(a[8], a[9], a[10], a[11]), new Vector4(a[12], a[13], a[14], a[15]));
        }

        public float this[int index] {
            get {
                if (index < 0 || index > 15) throw new IndexOutOfRangeException("Invalid matrix index!");
                return A()[index];
            }
            set {
                if (index < 0 || index > 15) throw new IndexOutOfRangeException("Invalid matrix index!");
                float[] a = A();
                a[index] = value;
                this = F(a);
            }
        }

        public float this[int row, int column] {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity {
            get { return new Matrix4x4(new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f), new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f)); }
        }

        public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }
        public Vector4 GetRow(int i) { return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]); }

        public void SetColumn(int i, Vector4 c)
        {
            this[0, i] = c.x; this[1, i] = c.y; this[2, i] = c.z; this[3, i] = c.w;
        }

        public Matrix4x4 transpose {
            get {
                float[] a = A(), t = new float[16];
                for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) t[c + r * 4] = a[r + c * 4];
                return F(t);
            }
        }

        // Gauss-Jordan with partial pivoting; a singular matrix gives zero.
        public Matrix4x4 inverse {
            get {
                double[,] m = new double[4, 8];
                for (int r = 0; r < 4; r++) {
                    for (int c = 0; c < 4; c++) m[r, c] = this[r, c];
                    m[r, 4 + r] = 1.0;
                }
                for (int c = 0; c < 4; c++) {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(m[r, c]) > Math.Abs(m[p, c])) p = r;
                    if (Math.Abs(m[p, c]) < 1e-30) return zero;
                    for (int k = 0; k < 8; k++) { double t = m[c, k]; m[c, k] = m[p, k]; m[p, k] = t; }
                    double d = m[c, c];
                    for (int k = 0; k < 8; k++) m[c, k] /= d;
                    for (int r = 0; r < 4; r++) {
                        if (r == c || m[r, c] == 0.0) continue;
                        double f = m[r, c];
                        for (int k = 0; k < 8; k++) m[r, k] -= f * m[c, k];
                    }
                }
                Matrix4x4 res = zero;
                for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) res[r, c] = (float)m[r, 4 + c];
                return res;
            }
        }

        public static Matrix4x4 Inverse(Matrix4x4 m) { return m.inverse; }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public static Matrix4x4 Translate(Vector3 v) { return TRS(v, Quaternion.identity, Vector3.one); }
        public static Matrix4x4 Scale(Vector3 v) { return TRS(Vector3.zero, Quaternion.identity, v); }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            Matrix4x4 m = identity;
            m.m00 = 1f - (yy + zz); m.m01 = xy - wz; m.m02 = xz + wy;
            m.m10 = xy + wz; m.m11 = 1f - (xx + zz); m.m12 = yz - wx;
            m.m20 = xz - wy; m.m21 = yz + wx; m.m22 = 1f - (xx + yy);
            return m;
        }

        public Quaternion rotation { get { return Quaternion.LookRotation(GetColumn(2), GetColumn(1)); } }

        // OpenGL-style clip space, as Unity's Ortho/Perspective.
        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = identity;
            m.m00 = 2f / (right - left); m.m03 = -(right + left) / (right - left);
            m.m11 = 2f / (top - bottom); m.m13 = -(top + bottom) / (top - bottom);
            m.m22 = -2f / (zFar - zNear); m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float f = 1f / Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f);
            Matrix4x4 m = zero;
            m.m00 = f / aspect;
            m.m11 = f;
            m.m22 = (zFar + zNear) / (zNear - zFar);
            m.m23 = 2f * zFar * zNear / (zNear - zFar);
            m.m32 = -1f;
            return m;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 r = MultiplyPoint3x4(p);
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            return r / w;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            float[] x = a.A(), y = b.A(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i + j * 4] += x[i + k * 4] * y[k + j * 4];
            return F(r);
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(Vector4.Dot(m.GetRow(0), v), Vector4.Dot(m.GetRow(1), v), Vector4.Dot(m.GetRow(2), v), Vector4.Dot(m.GetRow(3), v));
        }

        /// <summary>
        /// == and != here compare all 16 elements exactly, through float.Equals. Unity compares the
        /// four columns with Vector4's ==, which lets nearly equal matrices match and gives false
        /// when NaN is present.
        /// </summary>
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) { return a.Equals(b); }
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !a.Equals(b); }

        public bool Equals(Matrix4x4 o)
        {
            float[] a = A(), b = o.A();
            for (int i = 0; i < 16; i++) if (!a[i].Equals(b[i])) return false;
            return true;
        }

        public override bool Equals(object o) { return o is Matrix4x4 && Equals((Matrix4x4)o); }
        public override int GetHashCode() { return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1); }

        public override string ToString() { return ToString("F5"); }
        public string ToString(string format)
        {
            var c = CultureInfo.InvariantCulture;
            string s = "";
            for (int r = 0; r < 4; r++)
                s += this[r, 0].ToString(format, c) + "\t" + this[r, 1].ToString(format, c) + "\t" + this[r, 2].ToString(format, c) + "\t" + this[r, 3].ToString(format, c) + "\n";
            return s;
        }
    }
}
