/*
 * Declares what the host's user interface can do and read. It can start a session and the
 * simulation, assign client roles, push object movement and state, and give squad orders on a user
 * type's behalf. It can list or run interactions by squad object type, add fires, and read or step
 * a bomb's timer. The GUI_ properties supply status, resource and health strings and nullable
 * action values for the police, firefighter and bomberman roles.
 */
using Rescue.Engine.Characters.Squads;
using System.Collections.Generic;
namespace Rescue.Engine {
	public interface IHostUserInterface {
		void StartSession();
		void ChangeClientRole(int id, UserTypes type);
		void StartSimulation2();
		Engine.States State { get; set; }
		void ObjectPositionAndRotationChanged(int id, Vector position, Vector rotation);
		void ObjectStateChanged2(int objeID, ObjectStates newState);
        void OrderSquadToInteractWithObject(UserTypes userType, int objectID);
        void OrderSquadToInteractWithObject(UserTypes userType, int objectID, AbstractSquad.SquadOrders order);
		List<AbstractSquad.SquadOrders> GetAvaibleOrders(CustomObject.ObjectTypes type, int objeID);
		bool Interact(CustomObject.ObjectTypes squadType, int objeID, AbstractSquad.SquadOrders order);
		void AddFire(int objeID,  Vector position, CustomObject.FireRatios fireRatio);

		// get GUI informations for GUI

		string GUI_PoliceStatus { get; }
		string GUI_FirefighterStatus { get; }
		string GUI_BombermanStatus { get; }

		string GUI_PoliceResource { get; }
		string GUI_FirefighterResource { get; }
		string GUI_BombermanResource { get; }

		string GUI_PoliceHealth { get; }
		string GUI_FirefighterHealth { get; }
		string GUI_BombermanHealth { get; }

		double? GUI_PoliceAction { get; }
		double? GUI_FiremanAction { get; }
		double? GUI_BombermanAction { get; }

		string GetBombTime(int bombID);
		void IncreaseBombTime(int bombID);
		void DecreaseBombTime(int bombID);
	}
}
