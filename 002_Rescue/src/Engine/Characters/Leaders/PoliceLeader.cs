/*
 * A police leader with no behaviour of its own, passing name, type PoliceLeader, placement, speeds
 * and health to AbstractLeader.
 */
using Rescue.Engine.Characters.Officers;
namespace Rescue.Engine.Characters.Leaders {
	public sealed class PoliceLeader : AbstractLeader {

		public PoliceLeader(string name,Vector position, Vector direction, Vector scale,double walkSpeed, double runSpeed, double health) : base(name,LeaderTypes.PoliceLeader, position, direction, scale, walkSpeed, runSpeed, health) {
			
		}
	}
}
