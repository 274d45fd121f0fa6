/*
 * Declares what a client's user interface can ask of the engine. It can connect to a host, move
 * objects, set the engine state and its own readiness, and order its squad to move, stop or
 * interact with an object. It can also open or close doors, list the orders an object allows and
 * read squad status, health, resource and action values for display.
 */
using Rescue.Engine.Characters;
using Rescue.Engine.Characters.Squads;
using System.Collections.Generic;

namespace Rescue.Engine {
	public interface IClientUserInterface {
		void ConnectToHost(string hostIP, string userName);

		void ChangeObjectPosition(int ID, Vector position, Vector rotation);
		
		Engine.States State { get; set; }

		void ChangePlayerReadyState(bool isReady);

		void OrderSquadToMoveToObject(int objectID);

		void OrderSquadToStop();

		bool OrderSquadToInteractWithObject();

		bool OrderSquadToInteractWithObject(int objectID);

		bool OrderSquadToInteractWithObject(AbstractSquad.SquadOrders order);

		bool OrderSquadToInteractWithObject(int objectID, AbstractSquad.SquadOrders order);

		bool OpenCloseDoor(int doorID);

        // Gets avaible orders for a given object
        List<AbstractSquad.SquadOrders> GetAvaibleOrders(int objeID);

		string GUI_SquadStatus { get; }
		string GUI_SquadHealth { get; }
		string GUI_SquadResource { get; }
		/// <summary>
		/// Nullable, unlike the string properties beside it, so the action value can be reported as
		/// absent.
		/// </summary>
		double? GUI_SquadAction { get; }
	}
}
