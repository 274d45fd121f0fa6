/*
 * A police squad that can open doors and carry one civilian at a time. RescueCivilian records the
 * carried civilian in rescuedCivilian. Each successful Tick then either drops that civilian at the
 * ambulance node, marking it rescued and freeing the slot, or drags it behind the squad and sends
 * the new pose to graphics and to the network. UpdateCivilPosition repeats the placement without
 * sending anything.
 */
using System.Collections.Generic;
using Rescue.Engine.Characters;
using Rescue.Engine.Items;
using Rescue.Engine.Map;

namespace Rescue.Engine.Characters.Squads
{
    /// <summary>
    /// A police squad implementation
    /// </summary>
    public sealed class PoliceSquad : AbstractSquad
    {
        /// <summary>
        /// Holds at most one carried civilian; null means the squad is free, which is exactly what
        /// CanRescueCivilian checks.
        /// </summary>
        public Civilian rescuedCivilian = null;

        /// <summary>
        /// Constructs a police squad
        /// </summary>
        /// <param name="name">The name of the squad</param>
        /// <param name="squadSize">Its size</param>
        /// <param name="position">Its position</param>
        /// <param name="direction">Its direction</param>
        /// <param name="scale">Its scale</param>
        /// <param name="walkSpeed">Its walk speed</param>
        /// <param name="runSpeed">Its run speed</param>
        /// <param name="health">Its health</param>
        public PoliceSquad(string name, int squadSize, Vector position, Vector direction, Vector scale, double walkSpeed, double runSpeed, double health, List<WayPoint> wayPoints) : base(name, SquadTypes.PoliceSquad, squadSize, position, direction, scale, walkSpeed, runSpeed, health, wayPoints)
        {

        }

        public override bool CanBreakDoor
        {
            get
            {
                return true;
            }
        }

        public override bool CanRescueCivilian
        {
            get
            {
                if (this.rescuedCivilian == null)
                    return true;
                else
                    return false;
            }
        }

        public bool BreakDoor(Door door)
        {
            if (CanBreakDoor)
            {
                // Normal and Breakable doors are set Open here; a Destructable door is left as it
                // is and the method returns false.
                if (door.DoorType != Door.DoorTypes.Destructable)
                {
                    door.DoorState = Door.DoorStates.Open;
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        public bool RescueCivilian(Civilian civilian)
        {
            if (CanRescueCivilian)
            {
                // A civilian already marked rescued is not picked up again, and a squad already
                // carrying one keeps its current civilian.
                if (!civilian.HasRescued)
                {
                    this.rescuedCivilian = civilian;
                }
            }
            return false;
        }

        private Vector CivilPosition
        {
            get
            {
                // Places the civilian 3 units behind the squad: the heading vector from the Y
                // rotation is scaled by 3 and subtracted from the squad position.
                return this.Position - Vector.GetDirectionVectorByAngle(this.Rotation.Y) * 3;
            }
        }

        public override bool Tick(Engine engine)
        {
            bool ticked = base.Tick(engine);

            // Carrying work runs only when the base tick reports that it ticked and a civilian is
            // held.
            if (ticked && rescuedCivilian != null)
            {

                if (this.pathFinder.CurrentNode == Map.Map.ambulanceNode)
                {
                    //CHANGE STATE OF CIVILIAN TO RESCUED
					engine.graphicsManager.CheatRescue(rescuedCivilian.ID);
                    // Clearing rescuedCivilian after setting HasRescued makes CanRescueCivilian
                    // return true again, so the squad can pick up another civilian.
                    this.rescuedCivilian.HasRescued = true;
                    this.rescuedCivilian = null;
                }
                else
                {
                    rescuedCivilian.Position = this.CivilPosition;
                    rescuedCivilian.Rotation = this.Rotation;
                    engine.graphicsManager.UpdatePosition(
                        rescuedCivilian.ID,
                        rescuedCivilian.Position,
                        rescuedCivilian.Rotation);
                    // The host and client paths send the same pose through different interfaces,
                    // and the engine is cast to whichever one matches IsHost.
                    if (engine.IsHost)
                    {
                        ((IHostNetwork)engine).ChangeObjectPosition2(rescuedCivilian.ID, rescuedCivilian.Position, rescuedCivilian.Rotation);
                    }
                    else
                    {
                        ((IClientUserInterface)engine).ChangeObjectPosition(rescuedCivilian.ID, rescuedCivilian.Position, rescuedCivilian.Rotation);
                    }
                }
            }

            return ticked;
        }

        /// <summary>
        /// Function must be called in Tick of the engine if any squad has carrying civilian(Rescued Civilian)
        /// </summary>
        public void UpdateCivilPosition()
        {
            if (rescuedCivilian != null)
            {
                rescuedCivilian.Position = this.CivilPosition;
                rescuedCivilian.Rotation = this.Rotation;
            }
        }
    }
}
