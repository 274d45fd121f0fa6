/*
 * A map room given by four corners, tested for containment on the X-Z plane as the union of
 * triangles (0,1,2) and (1,2,3). It also keeps a list of waypoints and can pick the one nearest a
 * position. The constructor passes a, b and c to CustomObject as its placement vectors and sets ID
 * to -1.
 */
using System.Collections.Generic;

namespace Rescue.Engine.Map
{
    public class Room : CustomObject
    {
        private List<WayPoint> wayPoints;
        public List<WayPoint> WayPoints
        {
            get { return wayPoints; }
            private set { wayPoints = value; }
        }
        private Vector[] corners;
        public Vector[] Corners
        {
            get { return corners; }
            private set { corners = value; }
        }

        public Room(Vector a, Vector b, Vector c, Vector d)
            : base("room", ObjectTypes.Room, a, b, c, false, false)
        {
            Corners = new Vector[4];
            Corners[0] = a;
            Corners[1] = b;
            Corners[2] = c;
            Corners[3] = d;
            ID = -1;
            WayPoints = new List<WayPoint>();
        }
        public void AddWayPoint(WayPoint wayPoint)
        {
            WayPoints.Add(wayPoint);
        }

        public bool IsPointInside(Vector point) {
            return IsPointInsideTriangle(point, this.Corners[0], this.Corners[1], this.Corners[2])
                || IsPointInsideTriangle(point, this.Corners[1], this.Corners[2], this.Corners[3]);
        }

        private static bool IsPointInsideTriangle(Vector point, Vector a, Vector b, Vector c) {
            // Degenerate cases
            if (a == b || a == c || b == c) {
                // A triangle with two corners comparing equal under == has no area, so it is
                // treated as containing nothing.
                return false;
            }

            // Each s is a 2D cross product on X and Z (Y is ignored), whose sign tells which side
            // of an edge the point lies on. With a=(0,0,0), b=(10,0,0), c=(0,0,10) and point
            // (2,0,2), s12=20, s31=20 and s23=60. All are positive, so the point is inside.
            var s12 = (point.Z - a.Z) * (b.X - a.X) - (point.X - a.X) * (b.Z - a.Z);
            var s31 = (point.Z - c.Z) * (a.X - c.X) - (point.X - c.X) * (a.Z - c.Z);
            var s23 = (point.Z - b.Z) * (c.X - b.X) - (point.X - b.X) * (c.Z - b.Z);
            // Comparing with >= 0 lets a point lying exactly on an edge count as inside.
            return s12 * s23 >= 0 && s23 * s31 >= 0;
        }

        /// <summary>
        /// Linear scan keeping the strictly smallest Distance, so on ties the earliest waypoint
        /// wins; an empty list returns null.
        /// </summary>
        public WayPoint GetNearestWayPointTo(Vector position)
        {
            double minDist = double.MaxValue;
            WayPoint wayPoint = null;
            double distance;
            foreach (WayPoint way in WayPoints)
            {
                distance = way.Point.Distance(position);
                if (distance < minDist)
                {
                    minDist = distance;
                    wayPoint = way;
                }
            }
            return wayPoint;
        }

    }
}
