/*
 * Defines a sealed leader that passes every constructor argument to AbstractLeader and fixes the
 * leader type to BombermanLeader.
 */
namespace Rescue.Engine.Characters.Leaders
{
    public sealed class BombermanLeader : AbstractLeader
    {
        public BombermanLeader(string name, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health)
            : base(name, AbstractLeader.LeaderTypes.BombermanLeader, position, direction, scale, walkSpeed, runSpeed, health)
        {
        }
    }
}
