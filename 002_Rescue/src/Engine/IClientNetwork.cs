/*
 * Declares the events a client is told about. These cover its own connection, other clients
 * joining, leaving or losing connection, role and ready changes, refusal at the player limit,
 * simulation start, and object movement, state, fire and squad-order updates. SelfID gives the
 * local client's own id.
 */
using Rescue.Engine.Characters.Squads;
namespace Rescue.Engine {
	public interface IClientNetwork {
		void ConnectionLost();
		void ClientConnected(int id, string name);
		/// <summary>
		/// Unlike the two-argument overload, this one also carries the client's lobby role and
		/// ready flag.
		/// </summary>
		void ClientConnected(int clientsID, string name, UserTypes role, bool isReady);
		void ClientDisconnected(int id);
		void ClientConnectionLost(int id);
		void ClientRoleChanged(int id, UserTypes role);
		void StartSimulation();
		void ClientReadyStateChanged(int clientID, bool newState);
		void ConnectionRefusedDueToPlayerLimit();
		void ObjectPositionChanged(int ID, Vector position, Vector rotation);
		int SelfID { get; }
		void ObjectStateChanged(int id, ObjectStates state);
		void AddFire2(int objeID, Vector position, CustomObject.FireRatios fireRatio);
		void SquadOrderedTo(UserTypes userType, int objeID, AbstractSquad.SquadOrders order);
	}
}
