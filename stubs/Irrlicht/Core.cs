// Stand-in for Irrlicht.NET (Irrlicht.Core namespace): the plain value types the program uses.
using System;
using System.Globalization;

namespace Irrlicht.Core
{
    /// <summary>
    /// Vector3D compares coordinates exactly, with no tolerance, and its hash XORs the three
    /// coordinate hashes, so (1, 2, 3) and (3, 2, 1) share a hash.
    /// </summary>
    public struct Vector3D
    {
        public float X, Y, Z;

        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// The unit vector of this direction; a zero vector stays zero.
        /// </summary>
        public Vector3D Normalize()
        {
            float l = Length;
            return l == 0 ? this : this * (1f / l);
        }

        public double GetDistanceFrom(Vector3D other)
        {
            return (this - other).Length;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3D operator *(Vector3D a, float f)
        {
            return new Vector3D(a.X * f, a.Y * f, a.Z * f);
        }

        public static bool operator ==(Vector3D a, Vector3D b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3D a, Vector3D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3D && this == (Vector3D)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", X, Y, Z);
        }

        /// <summary>
        /// Expects three comma-separated invariant-culture numbers, as ToString writes them; text
        /// with fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        internal static Vector3D Parse(string text)
        {
            string[] p = text.Split(',');
            return new Vector3D(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
        }
    }

    public struct Dimension2D
    {
        public int Width, Height;

        public Dimension2D(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct Dimension2Df
    {
        public float Width, Height;

        public Dimension2Df(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct Position2D
    {
        public int X, Y;

        public Position2D(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Rect
    {
        public int X1, Y1, X2, Y2;

        public Rect(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }
    }

    public struct Box3D
    {
        public Vector3D MinEdge, MaxEdge;

        public Box3D(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            MinEdge = new Vector3D(x1, y1, z1);
            MaxEdge = new Vector3D(x2, y2, z2);
        }
    }

    public struct Line3D
    {
        public Vector3D start, end;
    }

    public struct Triangle3D
    {
        public Vector3D pointA, pointB, pointC;
    }
}
