/*
 * Defines an officer subtype that forwards name, position, direction, scale, speeds and health to
 * AbstractOfficer with the type fixed to Policeman, and declares maul and rope methods that take a
 * door or window object.
 */
using System;

namespace Rescue.Engine.Characters.Officers
{
    public sealed class Policeman : AbstractOfficer
    {
        public Policeman(String name, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health)
            : base(name, OfficerTypes.Policeman, position, direction, scale, walkSpeed, runSpeed, health)
        { }

        public Boolean UseMaul(CustomObject door)
        {
            throw new Exception();
        }

        public Boolean UseRope(CustomObject window)
        {
            throw new Exception();
        }
    }
}
