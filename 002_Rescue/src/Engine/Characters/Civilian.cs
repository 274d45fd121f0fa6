/*
 * A civilian that, while HasRescued is false and a squad to follow is set, copies that squad's
 * Position on every Tick and so moves with it. Once it is rescued, or while no squad is assigned,
 * Tick leaves it where it is.
 */
using Rescue.Engine.Characters.Squads;
using Rescue.Engine.Items;

namespace Rescue.Engine.Characters {
	public sealed class Civilian : AbstractCharacter, ITickable {
		public bool HasRescued { get; set; }
		public double ScareRatio { get; private set; }
		public AbstractSquad SquadToBeFollowed { private get; set; }

		public Civilian(string name, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health) : base(AbstractCharacter.CharacterTypes.Civilian, name, position, direction, scale, walkSpeed, runSpeed, health) {
			SquadToBeFollowed = null;	
			HasRescued = false;
			
			this.ObjectType = ObjectTypes.Civilian;
		}

		/// <summary>
		/// Uses direction (1,0,0), unit scale, walk speed 40, run speed 60 and health 10, in the
		/// same order the full constructor passes them on.
		/// </summary>
		public Civilian(string name, Vector position) : base(AbstractCharacter.CharacterTypes.Civilian, name, position, new Vector(1,0,0), new Vector(1,1,1), 40, 60, 10) {
			SquadToBeFollowed = null;	
			HasRescued = false;
			
			this.ObjectType = ObjectTypes.Civilian;
		}

		public void Tick() {
			if(!HasRescued && SquadToBeFollowed != null) {
				Position = SquadToBeFollowed.Position;
			}
		}
	}
}
