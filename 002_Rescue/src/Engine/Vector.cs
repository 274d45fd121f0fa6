/*
 * Holds three double coordinates whose arithmetic always returns new Vector objects, takes
 * Irrlicht's float Vector3D as a source, and converts between a degree angle and a direction on
 * the X/Z plane with Y left out. GetDirectionVectorByAngle and AngleToPosXAxis undo each other up
 * to rounding, with the angle folded into the range -180 to 180.
 */
using System;
using Irrlicht.Core;

namespace Rescue.Engine
{
    /// <summary>
    /// A point or direction in world space. Angles are in degrees on the X/Z plane, measured from
    /// the positive X axis toward the positive Z axis.
    /// </summary>
    public class Vector
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector()
        {
        }

        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector(Vector3D v)
            : this(v.X, v.Y, v.Z)
        {
        }

        public static Vector Zero
        {
            // Each read makes a fresh instance, so a caller that changes it through the public
            // setters affects no other caller.
            get { return new Vector(); }
        }

        public bool IsZero
        {
            get { return X == 0 && Y == 0 && Z == 0; }
        }

        public double Magnitude
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// The unit vector in the same direction; a zero vector stays zero.
        /// </summary>
        public Vector Normalized
        {
            // Example: (3, 0, 4) has magnitude 5, so the factor is 0.2 and the result is (0.6, 0,
            // 0.8).
            get { return IsZero ? new Vector() : this * (1d / Magnitude); }
        }

        public double AngleToPosXAxis
        {
            // Atan2 keeps the result between -180 and 180, and Y plays no part: (0, 5, 1) gives 90
            // and (-1, 0, 0) gives 180.
            get { return Math.Atan2(Z, X) * 180d / Math.PI; }
        }

        public static Vector GetDirectionVectorByAngle(double degrees)
        {
            double radians = degrees * Math.PI / 180d;
            // Y is always 0 and the length is 1; 90 gives X of about 6e-17 rather than exactly 0,
            // because the radians are rounded.
            return new Vector(Math.Cos(radians), 0, Math.Sin(radians));
        }

        public double Distance(Vector other)
        {
            return (this - other).Magnitude;
        }

        public static double Distance(Vector a, Vector b)
        {
            return a.Distance(b);
        }

        public Vector Clone
        {
            get { return new Vector(X, Y, Z); }
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector operator *(Vector a, double factor)
        {
            return new Vector(a.X * factor, a.Y * factor, a.Z * factor);
        }

        public static bool operator ==(Vector a, Vector b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            // Coordinates are compared exactly, so two results that differ only by rounding are
            // unequal.
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector a, Vector b)
        {
            return !(a == b);
        }
    }
}
