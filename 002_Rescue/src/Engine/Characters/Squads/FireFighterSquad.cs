using System;
using System.Collections.Generic;
using Rescue.Engine.Characters;
using Rescue.Engine.Items;
using Rescue.Engine.Map;

namespace Rescue.Engine.Characters.Squads
{
    /// <summary>
    /// A fire fighter squad implementation
    /// </summary>
    public sealed class FireFighterSquad : AbstractSquad
    {
        /// <summary>
        /// Number of fast extinguishing actions left. It starts at 6 and drops by one only when a
        /// fast action succeeds.
        /// </summary>
        public double FastExtinguisherAmount
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructs a fire fighter squad
        /// </summary>
        /// <param name="name">Its name</param>
        /// <param name="squadSize">Its size</param>
        /// <param name="position">Its position</param>
        /// <param name="direction">Its direction</param>
        /// <param name="scale">Its scale</param>
        /// <param name="walkSpeed">Its walk speed</param>
        /// <param name="runSpeed">Its run speed</param>
        /// <param name="health">Its health</param>
        public FireFighterSquad(string name, int squadSize, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health, List<WayPoint> wayPoints)
            : base(name, SquadTypes.FireFighterSquad, squadSize, position, direction, scale, walkSpeed, runSpeed, health, wayPoints)
        {
            this.FastExtinguisherAmount = 6;
        }

        // these two methods are semantically incompatible with iteration semantics.
        public bool ExtinguishWithFireEngine(CustomObject target)
        {
            // Always throws, so callers must not reach this path.
            throw new Exception();
        }

        public bool ExtinguishWithGroundWater(CustomObject target)
        {
            throw new Exception();
        }

        public override bool CanExtinguishSlowly
        {
            get
            {
                return true;
            }
        }

        public override bool CanExtinguishFast
        {
            get
            {
                // Fast extinguishing is unavailable once the amount reaches 0.
                return FastExtinguisherAmount > 0;
            }
        }

        public bool ExtinguishSlowly(Fire fire)
        {
            if (fire.IsOnFire)
                return fire.DecreaseFireRatio();
            else
                return false;
        }

        public bool ExtinguishFast(Fire fire)
        {
            if (fire.IsOnFire)
            {
                bool extinguished = fire.DecreaseFireRatio();
                if (extinguished)
                    FastExtinguisherAmount -= 1;
                return extinguished;
            }
            else
                return false;
        }
    }
}
