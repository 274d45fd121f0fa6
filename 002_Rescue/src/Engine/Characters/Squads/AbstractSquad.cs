/*
 * Shared base for a squad of officers that moves as one character along a waypoint path and
 * carries out one timed interaction order at a time. Each Tick asks the PathFinder for the next
 * step unless fire lies just ahead. It then moves every member to the squad's position and sets
 * SquadState from the result. A pending order is held in ObjectToBeInteracted, OrderToBeDone,
 * OrderLatency and OrderGivenByAnother. Tick counts OrderLatency down, announces the order once,
 * calls Engine.Interact when the count runs out, and then clears all four fields. Subclasses
 * enable abilities by overriding the Can* properties.
 */
using System.Collections.Generic;
using Rescue.Engine.Characters.Officers;
using Rescue.Engine.Map;
using Rescue.Engine.Items;
using Rescue.Graphics;
using Rescue.AI;
using Fire = Rescue.Engine.Items.Fire;

namespace Rescue.Engine.Characters.Squads
{
    public abstract class AbstractSquad : AbstractCharacter
    {
        public enum SquadTypes
        {
            PoliceSquad,
            FireFighterSquad,
            BombermanSquad
        };
        /// <summary>
        /// Orders a squad can be given; GetOrdersState maps each WithCheat variant to the same
        /// SquadStates value as its normal counterpart.
        /// </summary>
        public enum SquadOrders
        {
            Undefined,
            NoOrder,
            Stop,
            GotoObject,
            OpenCloseDoor,
            BreakDoor,
            ExplodeDoor,
            SeekBomb,
            DefuseBomb,
            RescueCivilian,
            ExtinguishSlowly,
            ExtinguishFast,
            OpenDoorWithCheat,
            DefuseBombWithCheat,
            RescueCivilianWithCheat,
            ExtinguishWithCheat
        }
        public enum SquadStates
        {
            Undefined,
            Idle,
            Walk,
            Run,
            OpenDoor,
            BreakDoor,
            ExplodeDoor,
            SeekBomb,
            DefuseBomb,
            RescueCivilian,
            ExtinguishSlowly,
            ExtinguishFast,
            Blocked
        }
        protected List<Item> items;
        protected PathFinder pathFinder;
        public SquadTypes SquadType { get; private set; }
        public SquadStates SquadState { get; set; }
        public List<AbstractOfficer> Members { get; protected set; }
        /// <summary>
        /// These four fields make up the pending order. OrderLatency stays NaN while no countdown
        /// runs, and Tick resets all four together when an order completes.
        /// </summary>
        public CustomObject ObjectToBeInteracted = null;
        public SquadOrders OrderToBeDone = SquadOrders.Undefined;
        public double OrderLatency = double.NaN;
        /// <summary>
        /// When true, Tick runs the countdown without requiring the squad to reach its destination,
        /// and it sends no SquadOrdered message for that order.
        /// </summary>
        public bool OrderGivenByAnother = false;

        protected AbstractSquad(
            string name, 
            SquadTypes squadType, 
            int squadSize,
            Vector position, 
            Vector direction, 
            Vector scale, 
            double walkSpeed, 
            double runSpeed, 
            double health,
            List<WayPoint> wayPoints)
            : base(AbstractCharacter.CharacterTypes.Squad, name, position, direction, scale, walkSpeed, runSpeed, health)
        {
            SquadType = squadType;
            Members = new List<AbstractOfficer>(squadSize);
            // The path finder starts from the waypoint closest to the spawn position; with an
            // empty waypoint list that start is null.
            pathFinder = new PathFinder(GetNearestWayPoint(position, wayPoints));
        }

        /// <summary>
        /// Linear scan for the closest waypoint. The strict comparison keeps the first one on ties,
        /// so for distances 5, 2 and 2 the second waypoint wins. Returns null for an empty list.
        /// </summary>
        private static WayPoint GetNearestWayPoint(Vector position, List<WayPoint> wayPoints)
        {
            double dist = double.PositiveInfinity;
            WayPoint nearest = null;
            foreach (WayPoint wp in wayPoints)
            {
                if (wp.Point.Distance(position) < dist)
                {
                    dist = wp.Point.Distance(position);
                    nearest = wp;
                }
            }
            return nearest;
        }

        public void AddOfficer(AbstractOfficer officer)
        {
            Members.Add(officer);
        }

        /// <summary>
        /// Pushes every member's position and rotation to the local renderer. The next two methods
        /// send the same data through the client and host network interfaces.
        /// </summary>
        public void UpdateVisualChangesOnGraphicsManager(GraphicsManager graphicsManager)
        {
                foreach (AbstractOfficer member in Members)
                    graphicsManager.UpdatePosition(member.ID, member.Position, member.Rotation);
        }

        public void UpdateVisualChangesOnNetwork(IClientUserInterface engine)
        {
            foreach (AbstractOfficer member in Members)
                engine.ChangeObjectPosition(member.ID, member.Position, member.Rotation);
        }

        public void UpdateVisualChangesOnNetworkForServer(IHostNetwork engine)
        {
            foreach (AbstractOfficer member in Members)
                engine.ChangeObjectPosition2(member.ID, member.Position, member.Rotation);
        }

        public override bool Walk(Vector destination)
        {
            bool ret = base.Walk(destination);
            // Members keep no separate walking positions: after the base move, each one is snapped
            // onto the squad's new position.
            foreach (var officer in Members) officer.Position = Position;
            return ret;
        }

        public void Walk(WayPoint destination, List<WayPoint> wps)
        {
            // Plans a route from the current position; Tick then advances along it frame by frame.
            pathFinder.GoTo(destination, Position, wps);
        }

        public CustomObject ObjectAtCurrentNode
        {
            get
            {
                return pathFinder.CurrentNode.obje;
            }
        }

        public void ReconstructWaypoint()
        {
            pathFinder.ReconstructPath();
        }

        public virtual bool Tick(Engine engine)
        {
            bool IsBlocked = false;
            Fire fire = null;
            Vector rotation = this.Rotation;
            Vector position = Position;
            if (!pathFinder.HasReachedDestination)
            {
                // Step length for this frame. The point one step ahead along the current facing is
                // tested for fire before the path finder advances, so a burning spot leaves the
                // squad in place and marks it blocked.
                double distance = walkSpeed * Timer.DeltaTime;
                if (!engine.IsPointOnFire(Position + Rotation.Normalized * distance, out fire))
                {
                    // pathFinder.Tick returns the new position and passes out the facing to use.
                    position = pathFinder.Tick(distance, out rotation);
                }
                else
                {
                    IsBlocked = true;
                }
            }
            bool HasMoved = position != Position;
            if (HasMoved)
            {
                SquadState = SquadStates.Walk;
                Walk(position);
                // A zero rotation vector has no direction and is skipped. Otherwise members get a
                // Y rotation equal to the angle to the +X axis plus 90 degrees.
                if (!rotation.IsZero)
                {
                    foreach (AbstractOfficer member in Members)
                        member.Rotation = new Vector(0, rotation.AngleToPosXAxis + 90, 0);
                }
            }
            else
            {
                // Standing still counts as Blocked when the path finder dropped nodes because of
                // blocks or when fire was found ahead; otherwise the squad is Idle.
                if (pathFinder.HasAnyNodeBeenClearedDueToBlocks || IsBlocked)
                    SquadState = SquadStates.Blocked;
                else
                    SquadState = SquadStates.Idle;
            }

            // The squad's own order qualifies only once the route has been fully walked with no
            // nodes dropped.
            bool IsAtAPlaceToInteract =
                pathFinder.HasReachedDestination &&
                !pathFinder.HasAnyNodeBeenClearedDueToBlocks &&
                ObjectToBeInteracted != null &&
                !OrderGivenByAnother;

            bool DoesOrderComeFromAnother =
                ObjectToBeInteracted != null &&
                OrderGivenByAnother;

            // fire is non-null only when the fire check above ran. This lets a squad with an
            // extinguish order start on the fire that blocks its path before it reaches its
            // destination.
            bool CheckOfExtinguishInteraction =
                (OrderToBeDone == SquadOrders.ExtinguishFast ||
                OrderToBeDone == SquadOrders.ExtinguishSlowly) &&
                ObjectToBeInteracted != null &&
                ObjectToBeInteracted == fire;
            
            if (IsAtAPlaceToInteract || DoesOrderComeFromAnother || CheckOfExtinguishInteraction)
            {
                // NaN fails this comparison. Example: a latency of 2.0 with a DeltaTime of 0.5
                // gives counting ticks at 2.0, 1.5, 1.0 and 0.5, and the tick after the value
                // reaches 0.0 performs the interaction.
                if (OrderLatency > 0)
                {
                    if (IsAtAPlaceToInteract)
                    {
                        // SquadOrdered is sent only on the counting tick where OrderLatency still
                        // equals the order's full latency. The host adds the user type matching
                        // SquadType, and an unknown squad type throws. The client sends only the
                        // object ID and the order.
                        if (engine.IsHost)
                        {
                            //server
                            if (OrderLatency == Engine.GetOrderLatency(OrderToBeDone))
                            {
                                UserTypes user;
                                switch (SquadType)
                                {
                                case SquadTypes.BombermanSquad:
                                    user = UserTypes.Bomberman;
                                    break;
                                case SquadTypes.FireFighterSquad:
                                    user = UserTypes.Fireman;
                                    break;
                                case SquadTypes.PoliceSquad:
                                    user = UserTypes.Policeman;
                                    break;
                                default:
                                    throw new System.Exception();
                                }
                                engine.SendSquadOrdered(user, ObjectToBeInteracted.ID, OrderToBeDone);
                            }
                        }
                        else
                        {
                            //client
                            if (OrderLatency == Engine.GetOrderLatency(OrderToBeDone))
                            {
                                engine.SendSquadOrdered(ObjectToBeInteracted.ID, OrderToBeDone);
                            }
                        }
                    }
                    OrderLatency -= Timer.DeltaTime;
                    // While counting, the squad shows the order's activity state, overriding the
                    // Walk, Idle or Blocked state set above.
                    SquadState = GetOrdersState(OrderToBeDone);
                }
                else if (!OrderLatency.Equals(double.NaN))
                {
                    // The countdown has finished. Double.Equals treats NaN as equal to NaN, so
                    // this branch is skipped when no countdown was set. The host's Interact
                    // overload also receives this squad.
                    if (!engine.IsHost)
                    {
                        engine.Interact(ObjectToBeInteracted, OrderToBeDone);
                    }
                    else
                    {
                        engine.Interact(this, ObjectToBeInteracted, OrderToBeDone);
                    }

                    // Clearing all four fields ends the order, so the interaction runs only once.
                    ObjectToBeInteracted = null;
                    OrderToBeDone = SquadOrders.Undefined;
                    OrderLatency = double.NaN;
                    OrderGivenByAnother = false;
                }
            }
            else if (ObjectToBeInteracted != null && OrderGivenByAnother)
            {
                ObjectToBeInteracted = null;
                OrderToBeDone = SquadOrders.Undefined;
                OrderLatency = double.NaN;
                OrderGivenByAnother = false;
            }
            
            return HasMoved;
        }

        /// <summary>
        /// Returns true if anything was canceled: either a route still in progress, flagged once on
        /// the path finder, or a pending interaction. OrderToBeDone is left unchanged.
        /// </summary>
        public bool CancelLastOrder()
        {
            bool ret = false;
            if (
                !pathFinder.HasReachedDestination &&
                !pathFinder.HasLastOrderCanceled
            )
            {
                pathFinder.HasLastOrderCanceled = true;
                ret = true;
            }

            if (ObjectToBeInteracted != null)
            {
                ObjectToBeInteracted = null;
                ret = true;

                OrderLatency = double.NaN;
                OrderGivenByAnother = false;
            }
            return ret;
        }
        public double Health { get { return health; } }

        /// <summary>
        /// Fraction of the countdown still remaining, for a progress bar. It is null when the order
        /// has no latency, when no countdown runs, or before the first decrement. With a full
        /// latency of 2.0 and an OrderLatency of 0.5 it yields 0.25, and it can reach zero or below
        /// on the last tick before the interaction.
        /// </summary>
        public double? OrderStatusBar
        {
            get
            {
                var t = Engine.GetOrderLatency(OrderToBeDone);
                if (t == 0.0 ||
                    OrderLatency.Equals(double.NaN) ||
                    OrderLatency == Engine.GetOrderLatency(OrderToBeDone))
                    return null;
                else
                    return OrderLatency / Engine.GetOrderLatency(OrderToBeDone);
            }
        }

        /// <summary>
        /// Abilities default to false; each squad subclass overrides the ones it supports.
        /// </summary>
        public virtual bool CanBreakDoor { get { return false; } }
        public virtual bool CanRescueCivilian { get { return false; } }
        public virtual bool CanDestructDoor { get { return false; } }
        public virtual bool CanDefuseBomb { get { return false; } }
        public virtual bool CanSeekBomb { get { return false; } }
        public virtual bool CanExtinguishSlowly { get { return false; } }
        public virtual bool CanExtinguishFast { get { return false; } }

        /// <summary>
        /// Maps an order to the state shown while its countdown runs; Undefined and any unlisted
        /// value give Undefined.
        /// </summary>
        private static SquadStates GetOrdersState(SquadOrders order)
        {
            switch (order)
            {
            case SquadOrders.BreakDoor:
                return SquadStates.BreakDoor;
            case SquadOrders.DefuseBomb:
            case SquadOrders.DefuseBombWithCheat:
                return SquadStates.DefuseBomb;
            case SquadOrders.ExplodeDoor:
                return SquadStates.ExplodeDoor;
            case SquadOrders.ExtinguishFast:
                return SquadStates.ExtinguishFast;
            case SquadOrders.ExtinguishSlowly:
            case SquadOrders.ExtinguishWithCheat:
                return SquadStates.ExtinguishSlowly;
            case SquadOrders.GotoObject:
                return SquadStates.Walk;
            case SquadOrders.NoOrder:
                return SquadStates.Idle;
            case SquadOrders.OpenCloseDoor:
            case SquadOrders.OpenDoorWithCheat:
                return SquadStates.OpenDoor;
            case SquadOrders.RescueCivilian:
            case SquadOrders.RescueCivilianWithCheat:
                return SquadStates.RescueCivilian;
            case SquadOrders.SeekBomb:
                return SquadStates.SeekBomb;
            case SquadOrders.Stop:
                return SquadStates.Idle;
            default:
                return SquadStates.Undefined;
            }
        }
    }
}
