// A stand-in for the XNA Framework: its math types, doing the real work with XNA's conventions
// (row vectors, right-handed), handing on to System.Numerics where it does the work.
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Vectors, quaternions and matrices keep XNA's field layout and are copied to and from
    /// System.Numerics types field by field, so products, inverses, look-at and projection matrices
    /// are the Numerics results in XNA's row-vector order. BoundingFrustum takes its six planes
    /// from a view-projection matrix once, normalizes them, and tests a sphere by its signed
    /// distance to each plane.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2);
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);
    }

    public struct Vector2
    {
        public float X, Y;
        public static readonly Vector2 Zero = new Vector2(0, 0);
        public Vector2(float x, float y) { X = x; Y = y; }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public void Normalize() { float l = Length(); X /= l; Y /= l; }
        public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 Up = new Vector3(0, 1, 0);
        public static readonly Vector3 Backward = new Vector3(0, 0, 1);
        public static readonly Vector3 UnitZ = new Vector3(0, 0, 1);
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        internal Vector3(N.Vector3 v) { X = v.X; Y = v.Y; Z = v.Z; }
        internal N.Vector3 ToNumerics() { return new N.Vector3(X, Y, Z); }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public void Normalize() { float l = Length(); X /= l; Y /= l; Z /= l; }
        public static Vector3 Normalize(Vector3 v) { v.Normalize(); return v; }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(N.Vector3.Cross(a.ToNumerics(), b.ToNumerics())); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static Vector3 Transform(Vector3 v, Matrix m) { return new Vector3(N.Vector3.Transform(v.ToNumerics(), m.ToNumerics())); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(float value) { X = Y = Z = W = value; }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;
        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);
        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        internal Quaternion(N.Quaternion q) { X = q.X; Y = q.Y; Z = q.Z; W = q.W; }
        internal N.Quaternion ToNumerics() { return new N.Quaternion(X, Y, Z, W); }
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) { return new Quaternion(N.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), angle)); }
        public static Quaternion Normalize(Quaternion q) { return new Quaternion(N.Quaternion.Normalize(q.ToNumerics())); }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.ToNumerics() * b.ToNumerics()); }
        public static Quaternion operator -(Quaternion q) { return new Quaternion(-q.X, -q.Y, -q.Z, -q.W); }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
        public static readonly Matrix Identity = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }
        internal Matrix(N.Matrix4x4 m)
            : this(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44) { }
        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } }

        public static Matrix CreateScale(float scale) { return new Matrix(N.Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateScale(float x, float y, float z) { return new Matrix(N.Matrix4x4.CreateScale(x, y, z)); }
        public static Matrix CreateScale(Vector3 scales) { return new Matrix(N.Matrix4x4.CreateScale(scales.ToNumerics())); }
        public static Matrix CreateTranslation(Vector3 position) { return new Matrix(N.Matrix4x4.CreateTranslation(position.ToNumerics())); }
        public static Matrix CreateTranslation(float x, float y, float z) { return new Matrix(N.Matrix4x4.CreateTranslation(x, y, z)); }
        public static Matrix CreateFromQuaternion(Quaternion q) { return new Matrix(N.Matrix4x4.CreateFromQuaternion(q.ToNumerics())); }
        public static Matrix CreateLookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            return new Matrix(N.Matrix4x4.CreateLookAt(eye.ToNumerics(), target.ToNumerics(), up.ToNumerics()));
        }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            return new Matrix(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far));
        }
        public static Matrix CreateOrthographic(float width, float height, float near, float far)
        {
            return new Matrix(N.Matrix4x4.CreateOrthographic(width, height, near, far));
        }
        public static Matrix Invert(Matrix m)
        {
            N.Matrix4x4 result;
            N.Matrix4x4.Invert(m.ToNumerics(), out result);
            return new Matrix(result);
        }
        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.ToNumerics() * b.ToNumerics()); }
    }

    public enum ContainmentType { Disjoint, Contains, Intersects }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }
        public bool Intersects(BoundingSphere other)
        {
            float r = Radius + other.Radius;
            Vector3 d = Center - other.Center;
            return Vector3.Dot(d, d) <= r * r;
        }
    }

    /// <summary>
    /// The six planes of a view-projection matrix, each with its normal pointing out.
    /// </summary>
    public class BoundingFrustum
    {
        private readonly N.Plane[] planes = new N.Plane[6];

        public BoundingFrustum(Matrix value)
        {
            N.Matrix4x4 m = value.ToNumerics();
            planes[0] = new N.Plane(-m.M13, -m.M23, -m.M33, -m.M43);                                   // near
            planes[1] = new N.Plane(m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44);       // far
            planes[2] = new N.Plane(-m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41);   // left
            planes[3] = new N.Plane(m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44);       // right
            planes[4] = new N.Plane(m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44);       // top
            planes[5] = new N.Plane(-m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42);   // bottom
            for (int i = 0; i < 6; i++) planes[i] = N.Plane.Normalize(planes[i]);
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            bool intersects = false;
            foreach (N.Plane plane in planes)
            {
                float distance = N.Plane.DotCoordinate(plane, sphere.Center.ToNumerics());
                if (distance > sphere.Radius) return ContainmentType.Disjoint;
                if (distance > -sphere.Radius) intersects = true;
            }
            return intersects ? ContainmentType.Intersects : ContainmentType.Contains;
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }
}
