using System.Collections.Generic;

namespace Rescue.Engine.Map.Excluded
{
	/// <summary>
	/// Represents a floor
	/// </summary>
	public class Floor:RectangleMapSection
	{
		/// <summary>
		/// rooms is never assigned in the lines shown, so Rooms returns null unless it is set
		/// elsewhere.
		/// </summary>
		private int floorNo;
		private List<Room> rooms;

		/// <summary>
		/// Constructs a Floor. Calls the base class constructor which makes map iterations validity check.
		/// </summary>
		/// <param name="leftUpCorner">Coordinates of Left Up Corner of a Floor</param>
		/// <param name="rightDownCorner">Coordinates of Right Down Corner of a Floor</param>
		/// <param name="floorNo">The floor number to construct</param>
		public Floor(Vector leftUpCorner, Vector rightDownCorner, int floorNo) : base (leftUpCorner, rightDownCorner)
		{
			this.floorNo = floorNo;
		}

		/// <summary>
		/// Gets rooms in this floor
		/// </summary>
		public List<Room> Rooms
		{
			get
			{
				return this.rooms;
			}

		}
	}
}
