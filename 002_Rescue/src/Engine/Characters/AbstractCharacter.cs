/*
 * Base for game characters: it passes the character object type and two fixed flags to the
 * CustomObject base, then stores this character's walk and run speeds and health. Walk moves the
 * inherited Position one step toward a target per call, so a caller repeats it until it returns
 * false.
 */
using System;

namespace Rescue.Engine.Characters
{
    public abstract class AbstractCharacter : CustomObject
    {
        protected readonly double walkSpeed;
        protected readonly double runSpeed;
        protected double health;

        public enum CharacterTypes { Undefined, Leader, Squad, Officer, Civilian }
        public enum States { Idle, Walk, Run, UseMaul, UseRope }


        public CharacterTypes CharacterType { get; private set; }
        public States PrimaryState { get; private set; }
        public States SecondaryState { get; private set; }


        protected AbstractCharacter(CharacterTypes characterType, string name,
            Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed,
            double health)
            : base(name, ObjectTypes.Character, position, direction, scale, true, true)
        {
            CharacterType = characterType;
            this.walkSpeed = walkSpeed;
            this.runSpeed = runSpeed;
            this.health = health;
        }

        public virtual bool Walk(Vector destination)
        {
            Vector dif = destination - Position;
            // Returning at the target also keeps the code from normalizing a zero-length
            // difference.
            if (dif.IsZero) return false;
            // Clamping to the remaining distance keeps the step from overshooting: with walkSpeed
            // 5 and a target 3 units away, the step is 3 and lands on the target.
            double speed = Math.Min(walkSpeed, dif.Magnitude);
            Position += dif.Normalized * speed;
            return true;
        }

        public virtual bool Run(Vector destination)
        {
            throw new Exception();
        }

    }
}
