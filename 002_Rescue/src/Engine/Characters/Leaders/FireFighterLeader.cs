/*
 * A fire-fighter leader that adds no behaviour of its own and passes its arguments to
 * AbstractLeader, tagged LeaderTypes.FireFighterLeader.
 */
namespace Rescue.Engine.Characters.Leaders {
    public sealed class FireFighterLeader : AbstractLeader {
        public FireFighterLeader(string name, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health) 
            : base(name, LeaderTypes.FireFighterLeader, position, direction, scale, walkSpeed, runSpeed, health) { }
    }
}
