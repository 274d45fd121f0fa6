/*
 * Base for leader characters: the character type is always passed up as Leader, the leader kind is
 * recorded once, and the squad it commands is held in a settable reference.
 */
using Rescue.Engine.Characters.Squads;

namespace Rescue.Engine.Characters.Leaders
{
    public abstract class AbstractLeader : AbstractCharacter
    {
        public enum LeaderTypes { PoliceLeader, FireFighterLeader, BombermanLeader }

        public LeaderTypes LeaderType { get; private set; }
        /// <summary>
        /// Has a public setter, so the squad can be linked after construction; nothing here keeps
        /// it non-null.
        /// </summary>
        public Squads.AbstractSquad Squad { get; set; }

        /// <summary>
        /// Callers choose only the leader kind and the movement and health values, which go
        /// unchanged to the character base.
        /// </summary>
        protected AbstractLeader(string name, LeaderTypes leaderType,
            Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed,
            double health)
            : base(CharacterTypes.Leader, name, position, direction, scale, walkSpeed, runSpeed, health)
        {
            LeaderType = leaderType;
        }


        public void CancelOrder()
        {
            throw new System.Exception();
        }

        public bool OrderToFollowLeader()
        {
            throw new System.Exception();
        }

        public bool OrderToStopMoving()
        {
            throw new System.Exception();
        }

        public bool OrderToGoToPosition(Vector destination)
        {
            throw new System.Exception();
        }

    }
}
