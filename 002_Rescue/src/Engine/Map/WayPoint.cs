namespace Rescue.Engine.Map
{
	public class WayPoint:IHasID
	{

		public CustomObject obje = null;

		public int ObjectID = -1;
		public int ID{ get;private set;}
		public Vector Point{ get; private set; }
		public System.Collections.Generic.List<WayPoint> Neighbours{ get;private set; }
		public System.Collections.Generic.List<int> NeighboursIDs { get; private set; }
		
		/// <summary>
		/// Konstruktor waypointa, podajemy id,i pozycje. 
		/// </summary>
		/// <param name="ID">id-wp</param>
		/// <param name="position">pozycja wp na mapie</param>
		public WayPoint(int ID, Vector position)
		{
			this.ID = ID;
			// The stored point is raised 5 on Y, so (10,0,3) becomes (10,5,3).
			Point = position+new Vector(0,5,0);
			ObjectID = -1;
			NeighboursIDs=new System.Collections.Generic.List<int>();
			Neighbours = new System.Collections.Generic.List<WayPoint>();
		}
		/// <summary>
		/// Tworzy powiązania pomiędzy waypointami
		/// </summary>
		/// <param name="wayPointList">Lista waypointow najbliższego obszaru mapy</param>
		/// <returns>pierwszy wp z listy.</returns>
		public static WayPoint ConstructGraph(System.Collections.Generic.List<WayPoint> wayPointList)
		{
			foreach (WayPoint wp in wayPointList) {
				foreach (int i in wp.NeighboursIDs) {
					// Ids resolve only within this list; a repeated id adds the same neighbour
					// twice.
					wp.Neighbours.Add(wayPointList.GetByID(i));
				}
			}
			// An empty list makes this indexer throw.
			return wayPointList[0];
		}
		public bool IsAvaible{
			get{
				if (obje!=null) {
					// Only a closed door blocks passage; any other object, or none, leaves the
					// waypoint passable.
					if (obje.ObjectType == CustomObject.ObjectTypes.Door && ((Items.Door)obje).DoorState==Items.Door.DoorStates.Closed)
					{ return false; }
					else return true;
				}
				else return true;
			}
		}
	}
}
