/*
 * Defines an officer subtype that hands its construction values to AbstractOfficer and fixes the
 * officer type to Bomberman.
 */
using System;

namespace Rescue.Engine.Characters.Officers
{
    public sealed class Bomberman : AbstractOfficer
    {
        public Bomberman(String name, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health)
            : base(name, OfficerTypes.Bomberman, position, direction, scale, walkSpeed, runSpeed, health)
        { }
    }
}
