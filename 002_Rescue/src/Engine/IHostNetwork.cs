/*
 * Declares what the host's network side is told and asked. It is told about client connects,
 * disconnects and lost connections, ready-state changes, refusals at the player limit, object
 * position, rotation and state changes, and squad orders keyed by user type. It is asked for a
 * player's name and lobby role and readiness.
 */
using Rescue.Engine.Characters.Squads;
namespace Rescue.Engine {
	public interface IHostNetwork {
		void ClientConnected2(int playerID, string name);
		void PlayerReadyStateChanged(int id, bool newState);
		string GetPlayerName(int playerID);
		void GetClientLobbyProperties(int clientID, out UserTypes role, out bool isReady);
		/// <summary>
		/// Both overloads return lobby data through out parameters; this one adds the player's
		/// name.
		/// </summary>
		void GetClientLobbyProperties(int clientID, out string name, out UserTypes role, out bool isReady);
		void PlayerRefusedDueToPlayerLimit(string name);
		// position, rotation
		void ObjectPositionAndRotationChanged(int id, Vector position, Vector rotation);
		void ChangeObjectPosition2(int ID, Vector position, Vector rotation);
		// objeID, newState
		void ObjectStateChanged2(int objeID, ObjectStates newState);
		void ClientDisconnected2(int id);
        void ClientConnectionLost2(int id);
        void SquadOrderedTo2(UserTypes userType, int objeID, AbstractSquad.SquadOrders order);
	}
}
