/*
 * Sorts waypoints into rooms on two floors and finds the room that holds a given position. The
 * floor is chosen by comparing Y with floorHeight. The rooms of that floor are then tried in list
 * order, and the first room that contains the point is used. A point inside none of them goes to
 * that floor's hall. AddWayPoint and GetRoomByPosition use the same test and the same order, so
 * looking up a waypoint's position returns the room that waypoint was stored in.
 */
using System.Collections.Generic;

namespace Rescue.Engine.Map
{
    public class Map
    {
        private const double floorHeight = 20.0;
        /// <summary>
        /// Shared by every Map instance. AddWayPoint replaces it when a waypoint with ID 1097 is
        /// added; until then it holds the waypoint created here.
        /// </summary>
        public static WayPoint ambulanceNode = new WayPoint(123456, new Vector());

        private List<Room> lowerRooms;
        private List<Room> upperRooms;

        /// <summary>
        /// Catch-all rooms for points that fall inside no room of their floor. Both are built from
        /// four default vectors.
        /// </summary>
        private Room lowerHall;
        private Room upperHall;

        public Map()
        {
            lowerRooms = new List<Room>();
            upperRooms = new List<Room>();


            lowerHall = new Room(new Vector(), new Vector(), new Vector(), new Vector());
            upperHall = new Room(new Vector(), new Vector(), new Vector(), new Vector());

            int i;
            // Each floor gets six rooms, and room i takes the four consecutive corners starting at
            // 2*i. Neighbouring rooms therefore share two corners: room 0 uses entries 0 to 3,
            // room 1 uses 2 to 5, and room 5 uses 10 to 13. Corners.corners needs at least 14
            // entries. Both floors get identical outlines; only the height test tells them apart.
            for (i = 0; i < 6; i += 1)
            {
                int pos = i * 2;
                lowerRooms.Add(new Room(Corners.corners[pos], Corners.corners[pos + 1],
                                        Corners.corners[pos + 2], Corners.corners[pos + 3]));
                upperRooms.Add(new Room(Corners.corners[pos], Corners.corners[pos + 1],
                                        Corners.corners[pos + 2], Corners.corners[pos + 3]));
            }
        }

        /// <summary>
        /// Add a wayPoint to the correct room.
        /// </summary>
        /// <returns>True when the waypoint is added to a room.
        /// False when the waypoint is added to a hall.</returns>
        public bool AddWayPoint(WayPoint wayPoint)
        {
            if(wayPoint.ID == 1097)
                ambulanceNode = wayPoint;

            Room room;
            // A Y of exactly floorHeight counts as the upper floor, and the same cut is used in
            // GetRoomByPosition.
            if(wayPoint.Point.Y < floorHeight)
            {

                foreach (Room cur in lowerRooms)
                {
                    room = cur;
                    if (room.IsPointInside(wayPoint.Point))
                    {
                        room.AddWayPoint(wayPoint);
                        return true;
                    }
                }

                lowerHall.AddWayPoint(wayPoint);
                return false;
            }else
            {
                foreach (Room cur in upperRooms)
                {
                    room = cur;
                    if (room.IsPointInside(wayPoint.Point))
                    {
                        room.AddWayPoint(wayPoint);
                        return true;
                    }
                }

                upperHall.AddWayPoint(wayPoint);
                return false;
            }
        }

        public Room GetRoomByPosition(Vector position)
        {
            Room room;
            if (position.Y < floorHeight)
            {
                foreach (Room cur in lowerRooms)
                {
                    room = cur;
                    if (room.IsPointInside(position))
                        return room;
                }
                return lowerHall;
            }
            else
            {
                foreach (Room cur in upperRooms)
                {
                    room = cur;
                    if (room.IsPointInside(position))
                        return room;
                }

                return upperHall;
            }
        }
    }
}
