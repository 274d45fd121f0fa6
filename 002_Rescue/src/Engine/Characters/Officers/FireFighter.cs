/*
 * A firefighter officer that hands its name, placement, speeds and health to AbstractOfficer
 * tagged OfficerTypes.Firefighter. It adds two extinguish methods that each take a CustomObject
 * target and return a bool.
 */
namespace Rescue.Engine.Characters.Officers {
    public sealed class FireFighter : AbstractOfficer {
        public FireFighter(string name, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health) 
            : base(name, OfficerTypes.Firefighter, position, direction, scale, walkSpeed, runSpeed, health) { }
            
        public bool ExtinguishWithFireEngine(CustomObject target) {
            throw new System.Exception();
        }

        public bool ExtinguishWithGroundWater(CustomObject target) {
            throw new System.Exception();
        }
    }
}
