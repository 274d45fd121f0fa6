/*
 * Bomb-disposal squad that adds a limited defuse kit and a dog object that follows the squad. The
 * kit count starts at 10 and gates both door destruction and bomb defusing, and each success uses
 * up one kit. After every base Tick that moves the squad, the dog is placed three units ahead. Its
 * new position then goes to the network side matching the engine's role and to the graphics
 * manager.
 */
using System.Collections.Generic;
using Rescue.Graphics;
using Rescue.AI;
using Rescue.Engine.Map;
using Rescue.Engine.Items;
using Rescue.Engine.Characters.Officers;
using Rescue.Engine.Characters.Squads;
using Bomb = Rescue.Engine.Items.Bomb;
using Door = Rescue.Engine.Items.Door;

namespace Rescue.Engine.Characters.Squads
{
    public sealed class BombermanSquad: AbstractSquad
    {
        public int DefuseKitBombCount { get; private set; }
        /// <summary>
        /// The dog is a separate map object with a fixed ID, so its position must be pushed to the
        /// network and renderer apart from the members.
        /// </summary>
        CustomObject dog;
        public BombermanSquad(
            string name, 
            int squadSize,
            Vector position, 
            Vector direction, 
            Vector scale, 
            double walkSpeed, 
            double runSpeed, 
            double health,
            List<WayPoint> wayPoints
        )
            : base(name, 
            SquadTypes.BombermanSquad,
            squadSize,
            position, 
            direction, 
            scale, 
            walkSpeed, 
            runSpeed, 
            health, 
            wayPoints)
        {
            DefuseKitBombCount = 10;
            dog = new CustomObject("dogie", CustomObject.ObjectTypes.Dog, DogPosition, direction, scale, true, true);
            dog.ID = MapIDs.DogID;
        }

        /// <summary>
        /// Three units from the squad along the horizontal direction given by its Y rotation.
        /// </summary>
        private Vector DogPosition { get { return Position + Vector.GetDirectionVectorByAngle(Rotation.Y) * 3; } }

        public override bool CanDestructDoor
        {
            get
            {
                // Door destruction and bomb defusing draw on the same kit count, so both become
                // unavailable once it reaches zero.
                return DefuseKitBombCount > 0;
            }
        }

        public override bool CanDefuseBomb
        {
            get
            {
                return DefuseKitBombCount > 0;
            }
        }

        public override bool CanSeekBomb
        {
            get
            {
                return true;
            }
        }

        public bool DestructDoor(Door door)
        {
            if (CanDestructDoor)
            {
                // The door is opened directly, with no countdown of its own; when this returns
                // false, the door and the count are left untouched.
                door.DoorState = Door.DoorStates.Open;
                DefuseKitBombCount--;
                return true;
            }
            else
                return false;
        }

        public bool DefuseBomb(Bomb bomb)
        {
            if (CanDefuseBomb)
            {
                // A kit is used up only when the bomb reports a successful defuse.
                if (bomb.Defuse())
                {
                    DefuseKitBombCount--;
                    return true;
                }
            }
            return false;
        }

        public bool SeekBomb(CustomObject obje)
        {
            return false;
        }
        public override bool Tick(Engine engine)
        {
            bool HasMoved = base.Tick(engine);
            if(HasMoved){
                dog.Position = DogPosition;
                dog.Rotation = Rotation;
                // The engine is cast to the network interface for its role, and the dog's update
                // is sent only on ticks where the squad moved.
                if (engine.IsHost)
                    ((IHostNetwork)engine).ChangeObjectPosition2(dog.ID, dog.Position, dog.Rotation);
                else
                    ((IClientUserInterface)engine).ChangeObjectPosition(dog.ID, dog.Position, dog.Rotation);
                engine.graphicsManager.UpdatePosition(dog.ID, dog.Position, dog.Rotation);
            }
            return HasMoved;
        }
        /// <summary>
        /// Repositions the dog without notifying the network or the renderer.
        /// </summary>
        public void UpdateDogPosition()
        {
            dog.Position = DogPosition;
            dog.Rotation = Rotation;
        }
    }
}
