// Stand-in for part of Microsoft XNA Framework 3.1: the 4x4 matrix. Row vectors and a right-handed
// system, as XNA has; System.Numerics.Matrix4x4 follows the same conventions and does the work.
using System;
using System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        internal Matrix(Matrix4x4 m)
            : this(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                   m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44) { }

        internal Matrix4x4 Numerics
        {
            get
            {
                return new Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24,
                                     M31, M32, M33, M34, M41, M42, M43, M44);
            }
        }

        public static Matrix Identity { get { return new Matrix(Matrix4x4.Identity); } }

        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } }

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up)
        {
            return new Matrix(Matrix4x4.CreateLookAt(ToNumerics(position), ToNumerics(target), ToNumerics(up)));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            return new Matrix(Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far));
        }

        public static Matrix CreateTranslation(Vector3 position) { return new Matrix(Matrix4x4.CreateTranslation(ToNumerics(position))); }
        public static Matrix CreateScale(float scale) { return new Matrix(Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateScale(Vector3 scale) { return new Matrix(Matrix4x4.CreateScale(ToNumerics(scale))); }
        public static Matrix CreateRotationX(float radians) { return new Matrix(Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return new Matrix(Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return new Matrix(Matrix4x4.CreateRotationZ(radians)); }
        public static Matrix CreateFromQuaternion(Quaternion rotation) { return new Matrix(Matrix4x4.CreateFromQuaternion(rotation.Numerics)); }

        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            System.Numerics.Vector3 s, t;
            System.Numerics.Quaternion r;
            bool result = Matrix4x4.Decompose(Numerics, out s, out r, out t);
            scale = new Vector3(s.X, s.Y, s.Z);
            rotation = new Quaternion(r);
            translation = new Vector3(t.X, t.Y, t.Z);
            return result;
        }

        public static Matrix Invert(Matrix m)
        {
            Matrix4x4 result;
            Matrix4x4.Invert(m.Numerics, out result);
            return new Matrix(result);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.Numerics * b.Numerics); }
        public static bool operator ==(Matrix a, Matrix b) { return a.Numerics == b.Numerics; }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Matrix m && this == m; }
        public override int GetHashCode() { return Numerics.GetHashCode(); }
        public override string ToString() { return Numerics.ToString(); }

        internal static System.Numerics.Vector3 ToNumerics(Vector3 v) { return new System.Numerics.Vector3(v.X, v.Y, v.Z); }
    }
}
