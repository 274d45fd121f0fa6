/*
 * Base for officer characters: it always passes Officer as the character type and stores the
 * officer kind. Discipline has a private setter and reads 0 unless a member of this class assigns
 * it.
 */
namespace Rescue.Engine.Characters.Officers
{
    public class AbstractOfficer : AbstractCharacter
    {
        public enum OfficerTypes { Firefighter, Policeman, Bomberman }

        public OfficerTypes OfficerType { get; private set; }
        public double Discipline { get; private set; }


        protected AbstractOfficer(string name, OfficerTypes officerType,
            Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed,
            double health)
            : base(CharacterTypes.Officer, name, position, direction, scale, walkSpeed, runSpeed, health)
        {
            OfficerType = officerType;
        }

    }
}
