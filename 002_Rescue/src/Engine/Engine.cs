/*
 * Central game engine for the rescue simulation. One instance can run as the networked host, as a
 * client (trainee), or in either single-player mode, and it links the GUI, the graphics manager,
 * audio, voice chat and the network. It keeps one dictionary of every game object by ID and a list
 * of connected players. Once StartSimulation or StartSimulation2 has run, it also holds the
 * waypoint graph and the room map built from the loaded scene. Each action (opening a door,
 * extinguishing a fire, defusing a bomb) updates the object model, then the graphics, then pushes
 * the object's new state through whichever of the client or host network exists; the matching
 * network callbacks apply received states to the model and graphics without sending them on. Tick
 * runs once per frame, dispatches on State and sleeps to hold Options.DesiredFrameRate.
 */
#define RELEASE
using System;
using System.Xml.Serialization;
using System.Threading;
using System.Collections.Generic;
using Irrlicht;
using Rescue.Engine.Map;
using Rescue.Voice;
using Rescue.Graphics;
using Rescue.Network;
using Rescue.Engine.Items;
using Rescue.Engine.Characters;
using Rescue.Engine.Characters.Officers;
using Rescue.Engine.Characters.Squads;
using Rescue.Engine.Characters.Leaders;
using Bomb = Rescue.Engine.Items.Bomb;
using Door = Rescue.Engine.Items.Door;
using Fire = Rescue.Engine.Items.Fire;

namespace Rescue.Engine
{
    /// <summary>
    /// Implements the client and host interfaces together. Which half is active depends on IsHost,
    /// so most shared actions branch on it: on a host they use the role fields, and on a client
    /// they use the local player.
    /// </summary>
    public class Engine : IClientUserInterface, IDisposable, IHostNetwork, ITriggeredEngine, IClientNetwork, IHostUserInterface 
    {
        #region members
        /// <summary>
        /// User name given to ConnectToHost. ClientConnected compares each incoming player name
        /// with it to find the local player's entry.
        /// </summary>
        private string itsName;

        private bool? isHost = null; // if true, this engine represents a server
        /// <summary>
        /// Derived from whether a local player exists, not from isHost. On a trainee, player is set
        /// by ClientConnected or by the TraineeSingle setup, so until then, and on a host or
        /// facilitator, this reads true.
        /// </summary>
        public bool IsHost { get { return player == null; } }

        /// <summary>
        /// Backing field for State. The constructor writes it directly, and that is the only way it
        /// reaches Menu, because the State setter throws when changed to Menu.
        /// </summary>
        private States state;

        // system modules
        public GraphicsManager graphicsManager;
        /// <summary>
        /// ConnectToHost creates clientNetwork and StartSession creates hostNetwork. In the
        /// single-player modes both stay null, which is why every push checks for null before
        /// sending.
        /// </summary>
        private CustomClient clientNetwork;
        private CustomServer hostNetwork;
        private Audio soundManager;
        private VoiceChat voiceChatManager;

        // game fields
        private Map.Map map;

        /// <summary>
        /// Every simulated object keyed by its map ID: leaders, officers, bombs, doors, fires,
        /// civilians and vehicles. Dictionary.Add throws on a repeated key, so each ID can be
        /// registered only once, and a lookup with an unknown ID throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, CustomObject> objects;
        /// <summary>
        /// Each fire is held here as well as in objects, so IsPointOnFire scans only fires.
        /// </summary>
        private List<Fire> fires;
        
        // on the host everything is well defined but on a client there are combinations possible
        // client can be firefighter with a squad from scenario or lone client without squad for any users he can select
        // in the first case only firefighter leader and squad must be present, everything else must be null
        // in the second case firefighter squad must be present, as well as a unit for the client without a squad for any users

        private List<CustomObject> mapObjects;
        /// <summary>
        /// Every known player, in the order they joined. Once the simulation starts, each entry
        /// must have a Character with a Squad, because the run tick, ReconstructWayPoints and
        /// AdjustSquadsPositions dereference it for every player.
        /// </summary>
        private List<PlayingCharacter> players;

        // SERVER
        private PlayingCharacter firefighter;
        /// <summary>
        /// Host-side references to the player holding each squad role. They are set in the
        /// FacilitatorSingle setup and again in StartSimulation2, and stay null when nobody plays
        /// that role; the host branches of the actions check for null before using them.
        /// </summary>
        private PlayingCharacter policeman;
        private PlayingCharacter bomberman;

        // CLIENT
        private PlayingCharacter player;

        /// <summary>
        /// Both are filled by graphicsManager.BeginGame. The full wayPointNodes list is handed to
        /// every Walk call and to each squad when it is constructed.
        /// </summary>
        private WayPoint rootWayPointNode;
        private List<WayPoint> wayPointNodes;
        #endregion

        #region client network calls to the engine
        /// <summary>
        /// Marks this engine as a client, starts connecting under the given user name, and stores
        /// the name for ClientConnected. It then joins the voice room that StartSession creates on
        /// the host's address at SharedCode.VoicePort.
        /// </summary>
        public void ConnectToHost(string hostIP, string userName)
        {
            isHost = false;
            this.clientNetwork = new CustomClient(this);
            this.clientNetwork.TryToConnect(hostIP, userName);
            this.itsName = userName;
            voiceChatManager = new VoiceChat();
            voiceChatManager.Join(hostIP, SharedCode.VoicePort);
        }
        #region push
        /// <summary>
        /// Forwards local movement to the host. With no client connection, as in the single-player
        /// modes, it does nothing.
        /// </summary>
        public void ChangeObjectPosition(int ID, Vector position, Vector rotation)
        {
            if (clientNetwork != null)
                clientNetwork.SendChangePosition(ID, position, rotation);
        }
        /// <summary>
        /// Stores readiness locally before sending it, so player must already have been set by
        /// ClientConnected.
        /// </summary>
        public void ChangePlayerReadyState(bool isReady)
        {
            player.IsReady = isReady;
            clientNetwork.SendReady(isReady);
        }
        #endregion
        #endregion

        #region client side GUI calls
        #region general interface


        /// <summary>
        /// These client GUI getters read the local player's squad, so they need a player whose
        /// Character was built by StartSimulation.
        /// </summary>
        public string GUI_SquadStatus
        {
            get { return player.Character.Squad.SquadState.ToStr(); }
        }
        public string GUI_SquadHealth
        {
            get { return player.Character.Squad.Health.ToStr(); }
        }
        /// <summary>
        /// The resource text depends on the local role. A bomberman sees the defuse kit count, a
        /// fireman the fast extinguisher amount, and a policeman the name in rescuedCivilian, or
        /// "No civ" when it is empty. Any other role reads "none".
        /// </summary>
        public string GUI_SquadResource
        {
            get
            {
                switch (player.UserType)
                {
                    case UserTypes.Bomberman:
                        return ((BombermanSquad)player.Character.Squad).DefuseKitBombCount.ToString();
                    case UserTypes.Fireman:
                        return ((FireFighterSquad)player.Character.Squad).FastExtinguisherAmount.ToString();
                    case UserTypes.Policeman:
                        if (((PoliceSquad)player.Character.Squad).rescuedCivilian == null)
                        {
                            return "No civ";
                        }
                        else
                        {
                            return ((PoliceSquad)player.Character.Squad).rescuedCivilian.Name;
                        }
                    default:
                        return "none";
                }
            }
        }
        /// <summary>
        /// Progress of the squad's current order as the squad reports it; it can be null.
        /// </summary>
        public double? GUI_SquadAction
        {
            get { return player.Character.Squad.OrderStatusBar; }
        }
        #endregion
        #region client behaviour
        /// <summary>
        /// Walks the local squad to the object's waypoint over the shared waypoint list.
        /// GetObjectsWayPointNodeByObjeID decides which waypoint that is; for a fire it is the
        /// nearest waypoint in the fire's room.
        /// </summary>
        public void OrderSquadToMoveToObject(int objectID)
        {
            player.Character.Squad.Walk(GetObjectsWayPointNodeByObjeID(objectID), wayPointNodes);
        }
        /// <summary>
        /// Maps an object type to the order used for a plain interaction: a door toggles, a bomb is
        /// defused, a civilian is rescued, a fire is put out slowly. Any other type, such as a
        /// vehicle, gives Undefined, and callers queue that as an order without checking it.
        /// </summary>
        private static AbstractSquad.SquadOrders GetObjectsDefaultOrder(CustomObject.ObjectTypes type)
        {
            switch (type)
            {
                case CustomObject.ObjectTypes.Door:
                    return AbstractSquad.SquadOrders.OpenCloseDoor;
                case CustomObject.ObjectTypes.Bomb:
                    return AbstractSquad.SquadOrders.DefuseBomb;
                case CustomObject.ObjectTypes.Civilian:
                    return AbstractSquad.SquadOrders.RescueCivilian;
                case CustomObject.ObjectTypes.Fire:
                    return AbstractSquad.SquadOrders.ExtinguishSlowly;
            }
            return AbstractSquad.SquadOrders.Undefined;
        }
        /// <summary>
        /// Uses the object at the squad's current node with that object's default order. Returns
        /// false when the squad is not standing at an object's node.
        /// </summary>
        public bool OrderSquadToInteractWithObject() // CS
        {
            if (player.Character.Squad.ObjectAtCurrentNode != null)
                return OrderSquadToInteractWithObject(GetObjectsDefaultOrder(player.Character.Squad.ObjectAtCurrentNode.ObjectType));
            return false;
        }
        /// <summary>
        /// Looks the object up by ID and applies its default order. An unknown ID throws from the
        /// dictionary before any order is set.
        /// </summary>
        public bool OrderSquadToInteractWithObject(int objectID) // CS
        {
            return OrderSquadToInteractWithObject(objectID, Engine.GetObjectsDefaultOrder(objects[objectID].ObjectType));
        }
        /// <summary>
        /// Stop cancels the last order at once. Any other order is stored on the squad with the
        /// object, its latency from GetOrderLatency and OrderGivenByAnother set to false, and then
        /// the squad walks to the object. Both paths return true.
        /// </summary>
        public bool OrderSquadToInteractWithObject(int objectID, AbstractSquad.SquadOrders order)
        {
            if (order == AbstractSquad.SquadOrders.Stop)
            {
                this.OrderSquadToStop();
                return true;
            }
            else
            {
                player.Character.Squad.ObjectToBeInteracted = objects[objectID];
                player.Character.Squad.OrderToBeDone = order;
                player.Character.Squad.OrderLatency = GetOrderLatency(order);
                player.Character.Squad.OrderGivenByAnother = false;
                this.OrderSquadToMoveToObject(objectID);
                return true;
            }
        }
        /// <summary>
        /// Same steps as the ID overload, but for the object at the squad's current node. When
        /// there is no such object it returns false without doing anything, even for Stop.
        /// </summary>
        public bool OrderSquadToInteractWithObject(AbstractSquad.SquadOrders order) // pushComms
        {
            if (player.Character.Squad.ObjectAtCurrentNode != null)
            {
                if (order == AbstractSquad.SquadOrders.Stop)
                {
                    this.OrderSquadToStop();
                    return true;
                }
                else
                {
                    player.Character.Squad.ObjectToBeInteracted = player.Character.Squad.ObjectAtCurrentNode;
                    player.Character.Squad.OrderToBeDone = order;
                    player.Character.Squad.OrderLatency = GetOrderLatency(order);
                    player.Character.Squad.OrderGivenByAnother = false;
                    this.OrderSquadToMoveToObject(player.Character.Squad.ObjectAtCurrentNode.ID);
                    return true;
                }
            }
            else
                return false;
        }
        public void OrderSquadToStop()
        {
            player.Character.Squad.CancelLastOrder();
        }
        /// <summary>
        /// Lists the orders the local squad may give for the object, using the static overload with
        /// the local player's squad.
        /// </summary>
        public List<AbstractSquad.SquadOrders> GetAvaibleOrders(int objeID)
        {
            return GetAvaibleOrders(player.Character.Squad, objects[objeID]);
        }
        #endregion
        #endregion

        #region clientnetwork callbacks
        /// <summary>
        /// Clears the client connection before exiting the program, so the null checks in the push
        /// methods send nothing during shutdown.
        /// </summary>
        public void ConnectionLost() // this can only be called on a client
        {
            ExtensionMethods.LogWarning(this, "Connection Lost");
            clientNetwork = null;
            Program.Exit();
        }
        private void Disconnect() // this can only be called on a client
        {
            
        }
        public void ClientDisconnected(int id)
        {
            // client has disconnected on a server, doesn't concern the client
        }
        public void ClientConnectionLost(int id)
        {
            // client has disconnected on a server, doesn't concern the client
        }
        /// <summary>
        /// A repeated ID is ignored, and a new player starts as Trainee. The local player is found
        /// by name: an entry whose name equals itsName becomes player, and a later entry with that
        /// name under another ID replaces it. The player is also added to the lobby view.
        /// </summary>
        public void ClientConnected(int clientsID, string name)
        {
            if (players.HasItemWithID(clientsID))
            {
                return;
            }
            PlayingCharacter pc = new PlayingCharacter(clientsID, name, UserTypes.Trainee);
            players.Add(pc);
            if (name == itsName)
            {
                this.player = pc;
            }
            graphicsManager.NewPlayer(clientsID, name); // add to the lobby
            ExtensionMethods.LogSuccess(this, "client " + name + " connected");
        }
        /// <summary>
        /// Used when a player arrives together with its lobby state. Role and ready state are still
        /// applied when the ID was already known and the first call returned early.
        /// </summary>
        public void ClientConnected(int clientsID, string name, UserTypes role, bool isReady)
        {
            ClientConnected(clientsID, name);
            ClientRoleChanged(clientsID, role);
            ClientReadyStateChanged(clientsID, isReady);
        }
        /// <summary>
        /// Updates the stored role first, then the lobby view, then logs using the stored name.
        /// </summary>
        public void ClientRoleChanged(int id, UserTypes role)
        {
            players.GetByID(id).UserType = role;
            graphicsManager.ReceiveClientRoleChange(id, role);
            ExtensionMethods.LogSuccess(this, "client " + players.GetByID(id).Name + "'s role has changed to " + role.ToStr());
        }
        public void ClientReadyStateChanged(int clientID, bool newState)
        {
            players.GetByID(clientID).IsReady = newState;
            graphicsManager.ReceiveClientReadyChange(clientID, newState);
        }
        /// <summary>
        /// Applies a position sent from elsewhere to the object and its graphics. When the object
        /// is a leader or squad of the local player's role, the local squad's position is synced
        /// too, and the dog or the civilian held by the squad is moved along with it. Every
        /// exception is caught and dropped, so an unknown ID or a missing player leaves the update
        /// partly applied with no sign of it.
        /// </summary>
        public void ObjectPositionChanged(int ID, Vector position, Vector rotation)
        {
            try
            {
                objects[ID].Position = position;
                objects[ID].Rotation = rotation;
                graphicsManager.UpdatePosition(ID, position, rotation);

                #region check if its seen by the player and should be updated
                if (objects[ID] is Bomberman || objects[ID] is BombermanSquad)
                {
                    if (player.UserType == UserTypes.Bomberman)
                    {
                        player.Character.Squad.Position = position;
                        player.Character.Squad.Rotation = rotation;
                        ((BombermanSquad)player.Character.Squad).UpdateDogPosition();
                    }
                }
                else if (objects[ID] is FireFighter || objects[ID] is FireFighterSquad)
                {
                    if (player.UserType == UserTypes.Fireman)
                    {
                        player.Character.Squad.Position = position;
                        player.Character.Squad.Rotation = rotation;
                    }
                }
                else if (objects[ID] is Policeman || objects[ID] is PoliceSquad)
                {
                    if (player.UserType == UserTypes.Policeman)
                    {
                        player.Character.Squad.Position = position;
                        player.Character.Squad.Rotation = rotation;
                        ((PoliceSquad)player.Character.Squad).UpdateCivilPosition();
                    }
                }
                #endregion
                // When an officer of the local player's role moves, the local squad's last order
                // is cancelled. Moving leaders and squad objects do not cancel anything.
                switch (objects[ID].ObjectType)
                {
                    case CustomObject.ObjectTypes.BombermanOfficer:
                        if (player.UserType == UserTypes.Bomberman)
                        {
                            player.Character.Squad.CancelLastOrder();
                        }
                        break;
                    case CustomObject.ObjectTypes.FirefighterOfficer:
                        if (player.UserType == UserTypes.Fireman)
                        {
                            player.Character.Squad.CancelLastOrder();
                        }
                        break;
                    case CustomObject.ObjectTypes.PoliceOfficer:
                        if (player.UserType == UserTypes.Policeman)
                        {
                            player.Character.Squad.CancelLastOrder();
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Has the same effect as ClientReadyStateChanged: the stored flag is set, then the lobby
        /// view is updated.
        /// </summary>
        public void PlayerReadyStateChanged(int id, bool newState)
        {
            players.GetByID(id).IsReady = newState;
            graphicsManager.ReceiveClientReadyChange(id, newState);
        }
        public string GetPlayerName(int playerID)
        {
            return players.GetByID(playerID).Name;
        }
        /// <summary>
        /// Copies the player's stored role and ready flag into the out parameters. The other
        /// overload also returns the name.
        /// </summary>
        public void GetClientLobbyProperties(int clientID, out UserTypes role, out bool isReady)
        {
            PlayingCharacter pc = players.GetByID(clientID);
            role = pc.UserType;
            isReady = pc.IsReady;
        }
        public void GetClientLobbyProperties(int clientID, out string name, out UserTypes role, out bool isReady)
        {
            PlayingCharacter pc = players.GetByID(clientID);
            name = pc.Name;
            role = pc.UserType;
            isReady = pc.IsReady;
        }
        public void PlayerRefusedDueToPlayerLimit(string name) // this can only be called on a client
        {
            
        }
        public void ObjectCreated(CustomObject.ObjectTypes type, int id)
        {
            // DO NOT IMPLEMENT, ONLY AND SOLEY FOR BUILD EDITOR
        }
        /// <summary>
        /// Only tells the graphics manager that the connection was refused; no engine state
        /// changes.
        /// </summary>
        public void ConnectionRefusedDueToPlayerLimit()
        { 
            graphicsManager.ConnectionRefused();
        }
        /// <summary>
        /// Applies an object state received from the network. The fire-state conversion is tried
        /// first for every object type, and only Fire objects redraw, with the same ratio passed
        /// for both size and density. Any other state must belong to a bomb or a door; for other
        /// object types it logs and throws.
        /// </summary>
        public void ObjectStateChanged(int id, ObjectStates state)
        { // this can be considered general behaviour, both for door and fire state changes
            CustomObject obje = objects[id];
            #region object state is fire state
            if (CustomObject.CanObjectStateCanBeConvertedToAFireState(state))
            {
                obje.FireStateInObjectState = state;
                if (obje is Fire)
                    graphicsManager.ChangeFire(obje.ID, (int)obje.FireRatio, (int)obje.FireRatio);
            }
            #endregion
            #region object state is not fire state
            else
            {
                switch (obje.ObjectType)
                {
                    case CustomObject.ObjectTypes.Bomb:
                        ((Bomb)obje).BombStateInObjectState = state;
                        // A received bomb state must resolve to Defused, which removes the bomb
                        // visually. Any other bomb state throws.
                        switch (((Bomb)obje).BombState)
                        {
                            case Bomb.BombStates.Defused:
                                graphicsManager.DefuseBomb(obje.ID);
                                break;
                            default:
                                throw new Exception();
                        }

                        break;
                    case CustomObject.ObjectTypes.Door:
                        ((Door)obje).DoorStateInObjectState = state;
                        // Only Closed and Open redraw the door. Any other door state updates the
                        // model only.
                        switch (((Door)obje).DoorState)
                        {
                            case Door.DoorStates.Closed:
                                graphicsManager.OpenDoor(obje.ID, false);
                                break;
                            case Door.DoorStates.Open:
                                graphicsManager.OpenDoor(obje.ID, true);
                                break;
                        }
                        break;
                    default:
                        ExtensionMethods.LogError(this, "unexcepted object type");
                        throw new Exception();
                }
            }
            #endregion
        } // this can only be called on a client
        #endregion

        #region hostnetwork callbacks
        #region SERVER STUFF
        /// <summary>
        /// Client side of a fire spawn. It draws the fire first, then builds the same model the
        /// host built in AddFire and registers it in objects and fires, without sending anything
        /// back. The room lookup needs map, so the simulation must already be started. A repeated
        /// ID throws from Dictionary.Add after the fire has been drawn.
        /// </summary>
        public void AddFire2(int objeID, Vector position, CustomObject.FireRatios fireRatio)
        {
            graphicsManager.AddFire(objeID, position, (int)fireRatio, (int)fireRatio, 0);
            Fire f = new Fire("fire" + objeID, position, this, fireRatio);
            f.ID = objeID;
            objects.Add(f.ID, f);
            fires.Add(f);
            f.Room = map.GetRoomByPosition(f.Position);
        }
        public void ObjectStateChanged2(int objeID, ObjectStates newState) // just calls this.ObjectStateChanged, exists only for symmetry and that it would be easier to read code
        {
            this.ObjectStateChanged(objeID, newState);
        }
        /// <summary>
        /// Host-side counterpart of ClientConnected. It skips known IDs and adds a Trainee entry to
        /// the lobby, with no local-player matching because a host has no local player.
        /// </summary>
        public void ClientConnected2(int clientsID, string clientsName)// this can only be called on a server
        {
            if (players.HasItemWithID(clientsID))
            {
                return;
            }
            players.Add(new PlayingCharacter(clientsID, clientsName, UserTypes.Trainee));
            graphicsManager.NewPlayer(clientsID, clientsName);
        }
        public void ClientDisconnected2(int id) // this can only be called on a server
        {
        }
        public void ClientConnectionLost2(int id) // this can only be called on a server
        {
        }
        /// <summary>
        /// Host-side version of ObjectPositionChanged: syncs the object, its graphics and the
        /// matching role's squad. When an officer moves, that role's squad is set to Walk.
        /// TickOnRunState resets every squad to Idle at the start of the next run frame, so Walk
        /// lasts only until then. A null role field makes the Walk step throw, and the catch
        /// swallows that along with any other error.
        /// </summary>
        public void ObjectPositionAndRotationChanged(int ID, Vector position, Vector rotation) // this can only be called on a server
        {
            try
            {
                CustomObject obje = objects[ID];
                obje.Position = position;
                obje.Rotation = rotation;
                graphicsManager.UpdatePosition(ID, position, rotation);

                #region if it seen by host and should be updated
                if (objects[ID] is Bomberman || objects[ID] is BombermanSquad)
                {
                    if (bomberman != null)
                    {
                        bomberman.Character.Squad.Position = position;
                        bomberman.Character.Squad.Rotation = rotation;
                        ((BombermanSquad)bomberman.Character.Squad).UpdateDogPosition();
                    }
                }
                else if (objects[ID] is FireFighter || objects[ID] is FireFighterSquad)
                {
                    if (firefighter != null)
                    {
                        firefighter.Character.Squad.Position = position;
                        firefighter.Character.Squad.Rotation = rotation;
                    }
                }
                else if (objects[ID] is Policeman || objects[ID] is PoliceSquad)
                {
                    if (policeman != null)
                    {
                        policeman.Character.Squad.Position = position;
                        policeman.Character.Squad.Rotation = rotation;
                        ((PoliceSquad)policeman.Character.Squad).UpdateCivilPosition();
                    }
                }
                #endregion

                switch (obje.ObjectType)
                {
                    case CustomObject.ObjectTypes.BombermanOfficer:// CS
                        bomberman.Character.Squad.SquadState = AbstractSquad.SquadStates.Walk;
                        break;
                    case CustomObject.ObjectTypes.FirefighterOfficer:// CS
                        firefighter.Character.Squad.SquadState = AbstractSquad.SquadStates.Walk;
                        break;
                    case CustomObject.ObjectTypes.PoliceOfficer:// CS
                        policeman.Character.Squad.SquadState = AbstractSquad.SquadStates.Walk;
                        break;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Broadcasts a movement made on the host to all clients, but only when a server exists.
        /// </summary>
        public void ChangeObjectPosition2(int ID, Vector position, Vector rotation) // pushComms
        {
            if (hostNetwork != null)
                hostNetwork.SendChangePosition2(ID, position, rotation);
        }
        /// <summary>
        /// Pushes an order for a role from the host to the clients, which handle it in
        /// SquadOrderedTo.
        /// </summary>
        public void SendSquadOrdered(UserTypes userType, int objeID, AbstractSquad.SquadOrders order)
        {
            if (hostNetwork != null)
                hostNetwork.SendSquadOrder(userType, objeID, order);
        }
        /// <summary>
        /// An order pushed from a client is only recorded here. OrderGivenByAnother makes
        /// the squad's tick carry the order out. Other user types have no
        /// squad, so the order is dropped.
        /// </summary>
        public void SquadOrderedTo2(UserTypes userType, int objeID, AbstractSquad.SquadOrders order)
        {
            PlayingCharacter pc = null;
            switch (userType)
            {
                case UserTypes.Bomberman:
                    pc = bomberman;
                    break;
                case UserTypes.Fireman:
                    pc = firefighter;
                    break;
                case UserTypes.Policeman:
                    pc = policeman;
                    break;
            }
            if (pc != null)
            {
                pc.Character.Squad.ObjectToBeInteracted = objects[objeID];
                pc.Character.Squad.OrderToBeDone = order;
                pc.Character.Squad.OrderLatency = GetOrderLatency(order);
                pc.Character.Squad.OrderGivenByAnother = true;
            }
        }
        #endregion
        #region SHARED SERVER-CLIENT STUFF

        // SIGNIFICANCE OF [SHARED SERVER-CLIENT STUFF]
        // -commonly used functions that perform the desired functionality both when called from client GUI or
        // from server after some client pushes something to the server and the server pushes it to everyone

        private void ReconstructWayPoints()
        {
            // Every player's squad rebuilds its waypoint data. The door actions in this class call
            // this after each door change, so every player needs a built squad by then.
            foreach (PlayingCharacter pc in players)
            {
                pc.Character.Squad.ReconstructWaypoint();
            }
        }

        /// <summary>
        /// Opens or closes a door.
        /// </summary>
        /// <param name="doorID"></param>
        /// <returns>True if the method was performed, false if not</returns>
        public bool OpenCloseDoor(int doorID)
        {
            // The cast throws InvalidCastException when the ID belongs to something other than a
            // Door.
            return OpenCloseDoor((Door)objects[doorID]);
        }
        public bool OpenCloseDoor(Door door)
        {
            // Only Normal doors toggle. The Breakable and Destructable doors set up in
            // AssignNonParsedObjectValues return false here.
            if (door.DoorType != Door.DoorTypes.Normal)
            {
                // Door is not a normal door
                return false;
            }
            else
            {
                // The sound plays before the switch, so an unexpected door state plays it and then
                // throws.
                soundManager.play(Voices.DoorOpenClose);
                switch (door.DoorState)
                {
                    case Door.DoorStates.Closed:
                        door.DoorState = Door.DoorStates.Open;
                        graphicsManager.OpenDoor(door.ID, true);
                        break;
                    case Door.DoorStates.Open:
                        door.DoorState = Door.DoorStates.Closed;
                        graphicsManager.OpenDoor(door.ID, false);
                        break;
                    default:
                        throw new Exception();
                }

                // At most one of these networks exists: a client pushes the new state to the host,
                // a host pushes it to the clients, and in single-player neither sends.
                if (clientNetwork != null)
                    clientNetwork.SendChangeObjectState(door.ID, door.DoorStateInObjectState);
                if (hostNetwork != null)
                    hostNetwork.SendChangeObjectState2(door.ID, door.DoorStateInObjectState);

                // Runs after the state change so every squad rebuilds its waypoint data against
                // the new door state.
                ReconstructWayPoints();
                return true;
            }
        }
        /// <summary>
        /// Breaks a door by the playing policeman.
        /// </summary>
        /// <param name="door"></param>
        /// <returns>True if the method was performed, false if not</returns>
        public bool BreakDoor(Door door)
        {
            // On the host, the police role field acts and only the host network is told. On a
            // client, the local player's squad acts and only the host is told. The PoliceSquad
            // cast comes after CanBreakDoor, so it relies on that flag being true only for a
            // police squad.
            if (IsHost)
            {
                if (policeman != null)
                {
                    if (policeman.Character.Squad.CanBreakDoor)
                    {
                        if (((PoliceSquad)policeman.Character.Squad).BreakDoor(door))
                        {
                            graphicsManager.BreakDoor(door.ID);
                            if (hostNetwork != null)
                                hostNetwork.SendChangeObjectState2(door.ID, door.DoorStateInObjectState);
                            ReconstructWayPoints();
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanBreakDoor)
                {
                    if (((PoliceSquad)player.Character.Squad).BreakDoor(door))
                    {
                        graphicsManager.BreakDoor(door.ID);
                        if (clientNetwork != null)
                            clientNetwork.SendChangeObjectState(door.ID, door.DoorStateInObjectState);
                        ReconstructWayPoints();
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Destructs a door by the playing bomberman.
        /// </summary>
        /// <param name="door"></param>
        /// <returns>True if the method was performed, false if not</returns>
        public bool DestructDoor(Door door)
        {
            if (IsHost)
            {
                if (bomberman != null)
                {
                    if (bomberman.Character.Squad.CanDestructDoor)
                    {
                        if (((BombermanSquad)bomberman.Character.Squad).DestructDoor(door))
                        {
                            // A destroyed door uses the same graphics call as a broken one.
                            graphicsManager.BreakDoor(door.ID);
                            if (hostNetwork != null)
                                hostNetwork.SendChangeObjectState2(door.ID, door.DoorStateInObjectState);
                            ReconstructWayPoints();
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanDestructDoor)
                {
                    if (((BombermanSquad)player.Character.Squad).DestructDoor(door))
                    {
                        graphicsManager.BreakDoor(door.ID);
                        if (clientNetwork != null)
                            clientNetwork.SendChangeObjectState(door.ID, door.DoorStateInObjectState);
                        ReconstructWayPoints();
                        return true;
                    }
                }
            }
            
            return false;
        }
        /// <summary>
        /// Opens a door by spacing the door directly. If used by a client, it will be refused by the server.
        /// </summary>
        /// <param name="door"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool OpenDoorWithCheat(Door door)
        {
            // Host only. It skips the door type and any squad, and opens any closed door. An open
            // door, or any call on a client, returns false.
            if (IsHost)
            {
                if (door.DoorState == Door.DoorStates.Closed)
                {
                    door.DoorState = Door.DoorStates.Open;
                    if (hostNetwork != null)
                        hostNetwork.SendChangeObjectState2(door.ID, door.DoorStateInObjectState);
                    graphicsManager.OpenDoor(door.ID, true);
                    ReconstructWayPoints();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Extinguishes a fire with the playing fireman using the slow fireextinguisher.
        /// </summary>
        /// <param name="fire"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool ExtinguishSlowly(Fire fire)
        {
            // A slow extinguish counts only when the squad reports success. Then the drawn fire
            // shrinks through one DecreaseFireSize and one DecreaseFireDensity call, and the
            // fire's new state is pushed out.
            if (IsHost)
            {
                if (firefighter != null)
                {
                    if (firefighter.Character.Squad.CanExtinguishSlowly)
                    {
                        if (((FireFighterSquad)firefighter.Character.Squad).ExtinguishSlowly(fire))
                        {
                            graphicsManager.DecreaseFireSize(fire.ID);
                            graphicsManager.DecreaseFireDensity(fire.ID);
                            if (hostNetwork != null)
                                hostNetwork.SendChangeObjectState2(fire.ID, fire.FireStateInObjectState);
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanExtinguishSlowly)
                {
                    if (((FireFighterSquad)player.Character.Squad).ExtinguishSlowly(fire))
                    {
                        graphicsManager.DecreaseFireSize(fire.ID);
                        graphicsManager.DecreaseFireDensity(fire.ID);
                        if (clientNetwork != null)
                            clientNetwork.SendChangeObjectState(fire.ID, fire.FireStateInObjectState);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Extinguishes a fire with the playing fireman using the fast fireextinguisher.
        /// </summary>
        /// <param name="fire"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool ExtinguishFast(Fire fire)
        {
            // Same sequence as ExtinguishSlowly, using the squad's fast extinguisher and its
            // CanExtinguishFast flag.
            if (IsHost)
            {
                if (firefighter != null)
                {
                    if (firefighter.Character.Squad.CanExtinguishFast)
                    {
                        if (((FireFighterSquad)firefighter.Character.Squad).ExtinguishFast(fire))
                        {
                            graphicsManager.DecreaseFireSize(fire.ID);
                            graphicsManager.DecreaseFireDensity(fire.ID);
                            if (hostNetwork != null)
                                hostNetwork.SendChangeObjectState2(fire.ID, fire.FireStateInObjectState);
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanExtinguishFast)
                {
                    if (((FireFighterSquad)player.Character.Squad).ExtinguishFast(fire))
                    {
                        graphicsManager.DecreaseFireSize(fire.ID);
                        graphicsManager.DecreaseFireDensity(fire.ID);
                        if (clientNetwork != null)
                            clientNetwork.SendChangeObjectState(fire.ID, fire.FireStateInObjectState);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Extinguishes an object directly. Only works on the server and will be refused if used by client.
        /// </summary>
        /// <param name="objeOnFire"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool ExtinguishObjectWithCheat(CustomObject objeOnFire) // only the host "understands" this
        {
            // The first DecreaseFireRatio call tells whether the object was burning at all; the
            // loop then lowers the fire until the call reports no change, so one cheat puts the
            // fire out. Example: a fire that can drop two more steps drops once in the if, once
            // more in the loop, and the third call returns false.
            if (IsHost)
            {
                if (objeOnFire.DecreaseFireRatio())
                {
                    while (objeOnFire.DecreaseFireRatio())
                    {};

                    if (hostNetwork != null)
                        hostNetwork.SendChangeObjectState2(objeOnFire.ID, objeOnFire.FireStateInObjectState);
                    graphicsManager.ExtinguishFire(objeOnFire.ID);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Defuses a bomb by the playing bomberman.
        /// </summary>
        /// <param name="bomb"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool DefuseBomb(Bomb bomb)
        {
            // Same shape as the other role actions: the squad's DefuseBomb decides, and only on
            // success is the bomb redrawn and its state pushed.
            if (IsHost)
            {
                if (bomberman != null)
                {
                    if (bomberman.Character.Squad.CanDefuseBomb)
                    {
                        if (((BombermanSquad)bomberman.Character.Squad).DefuseBomb(bomb))
                        {
                            graphicsManager.DefuseBomb(bomb.ID);
                            if (hostNetwork != null)
                                hostNetwork.SendChangeObjectState2(bomb.ID, bomb.BombStateInObjectState);
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanDefuseBomb)
                {
                    if (((BombermanSquad)player.Character.Squad).DefuseBomb(bomb))
                    {
                        graphicsManager.DefuseBomb(bomb.ID);
                        if (clientNetwork != null)
                            clientNetwork.SendChangeObjectState(bomb.ID, bomb.BombStateInObjectState);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Defuses a bomb directly. Only works on the server and will be refused if used by client.
        /// </summary>
        /// <param name="bomb"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool DefuseBombWithCheat(Bomb bomb)
        {
            if (IsHost)
            {
                // Bomb.Defuse alone decides the result; no squad or defuse kit is involved.
                if (bomb.Defuse())
                {
                    graphicsManager.DefuseBomb(bomb.ID);
                    if (hostNetwork != null)
                        hostNetwork.SendChangeObjectState2(bomb.ID, bomb.BombStateInObjectState);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rescues a civilian with the playing pilceman.
        /// </summary>
        /// <param name="civilian"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool RescueCivilian(Civilian civilian)
        {
            // Unlike the other role actions, this neither redraws nor pushes a state here; it only
            // returns the squad's result.
            if (IsHost)
            {
                if (policeman != null)
                {
                    if (policeman.Character.Squad.CanRescueCivilian)
                    {
                        if (((PoliceSquad)policeman.Character.Squad).RescueCivilian(civilian))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanRescueCivilian)
                {
                    if (((PoliceSquad)player.Character.Squad).RescueCivilian(civilian))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Rescues a player directly. Only works on the server and will be refused if used by client.
        /// </summary>
        /// <param name="civilian"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool RescueCivilianWithCheat(Civilian civilian)
        {
            // Marks the civilian rescued and shows the cheat rescue. Returns false when the
            // civilian is already rescued, or on a client.
            if (IsHost)
            {
                if (!civilian.HasRescued)
                {
                    civilian.HasRescued = true;
                    graphicsManager.CheatRescue(civilian.ID);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks after a bomb hiding room with the playing bomberman.
        /// </summary>
        public bool SeekBomb(CustomObject obje)
        {
            return false;
        }
        /// <summary>
        /// Checks after a bomb hiding room with the playing bomberman.
        /// </summary>
        /// <param name="room"></param>
        /// <returns>Returns true if the method was performed, false if not.</returns>
        public bool SeekBomb(Room room)
        {
            // Host uses the bomberman role field, a client uses its own squad. True only when the
            // squad's SeekBomb succeeds for the room.
            if (IsHost)
            {
                if (bomberman != null)
                {
                    if (bomberman.Character.Squad.CanSeekBomb)
                    {
                        if (((BombermanSquad)bomberman.Character.Squad).SeekBomb(room))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (player.Character.Squad.CanSeekBomb)
                {
                    if (((BombermanSquad)player.Character.Squad).SeekBomb(room))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Builds the order menu for an object. Stop and GotoObject come first for every object,
        /// then type-specific orders filtered by the squad's abilities. Example: a closed door with
        /// a squad that can break doors gives Stop, GotoObject, OpenCloseDoor, BreakDoor, while the
        /// same door open gives only the first three. Vehicles and other types get just the first
        /// two.
        /// </summary>
        private static List<AbstractSquad.SquadOrders> GetAvaibleOrders(AbstractSquad squad, CustomObject obje)
        {
            List<AbstractSquad.SquadOrders> availableOrders = new List<AbstractSquad.SquadOrders>();
            availableOrders.Add(AbstractSquad.SquadOrders.Stop);
            availableOrders.Add(AbstractSquad.SquadOrders.GotoObject);
            switch (obje.ObjectType)
            {
                case CustomObject.ObjectTypes.Door:
                    availableOrders.Add(AbstractSquad.SquadOrders.OpenCloseDoor);
                    if (((Door)obje).DoorState == Door.DoorStates.Closed)
                    {
                        if (squad.CanBreakDoor)
                            availableOrders.Add(AbstractSquad.SquadOrders.BreakDoor);
                        if (squad.CanDestructDoor)
                            availableOrders.Add(AbstractSquad.SquadOrders.ExplodeDoor);
                    }
                    break;
                case CustomObject.ObjectTypes.Bomb:
                    if (squad.CanDefuseBomb)
                        availableOrders.Add(AbstractSquad.SquadOrders.DefuseBomb);
                    break;
                case CustomObject.ObjectTypes.Fire:
                    if (squad.CanExtinguishSlowly)
                        availableOrders.Add(AbstractSquad.SquadOrders.ExtinguishSlowly);
                    if (squad.CanExtinguishFast)
                        availableOrders.Add(AbstractSquad.SquadOrders.ExtinguishFast);
                    break;
                case CustomObject.ObjectTypes.Civilian:
                    if (squad.CanRescueCivilian)
                        availableOrders.Add(AbstractSquad.SquadOrders.RescueCivilian);
                    break;
            }
            return availableOrders;
        }
        /// <summary>
        /// Host variant keyed by a leader type. An absent role gives an empty list, and any type
        /// other than the three leaders throws.
        /// </summary>
        public List<AbstractSquad.SquadOrders> GetAvaibleOrders(CustomObject.ObjectTypes type, int objeID)
        {
            switch (type)
            {
                case CustomObject.ObjectTypes.FirefighterLeader:
                    if (firefighter != null)
                        return GetAvaibleOrders(firefighter.Character.Squad, objects[objeID]);
                    else
                        return new List<AbstractSquad.SquadOrders>();
                case CustomObject.ObjectTypes.BombermanLeader:
                    if (bomberman != null)
                        return GetAvaibleOrders(bomberman.Character.Squad, objects[objeID]);
                    else
                        return new List<AbstractSquad.SquadOrders>();
                case CustomObject.ObjectTypes.PoliceLeader:
                    if (policeman != null)
                        return GetAvaibleOrders(policeman.Character.Squad, objects[objeID]);
                    else
                        return new List<AbstractSquad.SquadOrders>();
                default:
                    throw new Exception();
            }
        }
        /// <summary>
        /// Carries out an order right away. Any order except Stop, GotoObject and the two
        /// extinguish orders is refused while the object is on fire, so a burning door must be put
        /// out first. The action methods choose their own squad from IsHost; the squad parameter is
        /// used only for Stop and GotoObject. Every path returns false, including after an action
        /// has run.
        /// </summary>
        public bool Interact(AbstractSquad squad, CustomObject obje, AbstractSquad.SquadOrders order)
        {
            bool allowedOnFire = order == AbstractSquad.SquadOrders.Stop
                || order == AbstractSquad.SquadOrders.GotoObject
                || order == AbstractSquad.SquadOrders.ExtinguishSlowly
                || order == AbstractSquad.SquadOrders.ExtinguishFast;
            if (!allowedOnFire)
            {
                if (obje.IsOnFire)
                {
                    return false;
                }
            }
            switch (order)
            {
                case AbstractSquad.SquadOrders.Stop:
                    squad.CancelLastOrder();
                    break;
                case AbstractSquad.SquadOrders.GotoObject:
                    squad.Walk(GetObjectsWayPointNodeByObjeID(obje.ID), wayPointNodes);
                    break;
                case AbstractSquad.SquadOrders.OpenCloseDoor:
                    OpenCloseDoor((Door)obje);
                    break;
                case AbstractSquad.SquadOrders.BreakDoor:
                    BreakDoor((Door)obje);
                    break;
                case AbstractSquad.SquadOrders.ExplodeDoor:
                    DestructDoor((Door)obje);
                    break;
                case AbstractSquad.SquadOrders.SeekBomb:
                    SeekBomb(obje);
                    break;
                case AbstractSquad.SquadOrders.DefuseBomb:
                    DefuseBomb((Bomb)obje);
                    break;
                case AbstractSquad.SquadOrders.RescueCivilian:
                    RescueCivilian((Civilian)obje);
                    break;
                case AbstractSquad.SquadOrders.ExtinguishFast:
                    ExtinguishFast((Fire)obje);
                    break;
                case AbstractSquad.SquadOrders.ExtinguishSlowly:
                    ExtinguishSlowly((Fire)obje);
                    break;
            }
            return false;
        }
        /// <summary>
        /// Client entry point that acts with the local player's squad. On a host it does nothing
        /// and returns false.
        /// </summary>
        public bool Interact(CustomObject obje, AbstractSquad.SquadOrders order)
        {
            if (!IsHost)
            {
                return Interact(player.Character.Squad, obje, order);
            }
            else
                return false;
        }
        public bool Interact(int objeID, AbstractSquad.SquadOrders order)
        {
            return Interact(objects[objeID], order);
        }
        /// <summary>
        /// Host entry point keyed by the acting object's type. Facilitator cheat orders run at once
        /// and return their own result. Officer and leader types map to that role's squad and are
        /// queued through OrderSquadToInteractWithObject, which also starts the walk. Unknown
        /// types, absent roles and a Facilitator with a non-cheat order log an error and return
        /// false.
        /// </summary>
        public bool Interact(CustomObject.ObjectTypes squadType, int objeID, AbstractSquad.SquadOrders order)
        {
            if (IsHost)
            {
                AbstractSquad squad;
                UserTypes userType;
                switch (squadType)
                {
                    case CustomObject.ObjectTypes.Facilitator:
                        squad = null;
                        userType = UserTypes.Facilitator;
                        break;
                    case CustomObject.ObjectTypes.FirefighterOfficer:
                    case CustomObject.ObjectTypes.FirefighterLeader:
                        squad = firefighter != null ? firefighter.Character.Squad : null;
                        userType = UserTypes.Fireman;
                        break;
                    case CustomObject.ObjectTypes.BombermanOfficer:
                    case CustomObject.ObjectTypes.BombermanLeader:
                        squad = bomberman != null ? bomberman.Character.Squad : null;
                        userType = UserTypes.Bomberman;
                        break;
                    case CustomObject.ObjectTypes.PoliceOfficer:
                    case CustomObject.ObjectTypes.PoliceLeader:
                        squad = policeman != null ? policeman.Character.Squad : null;
                        userType = UserTypes.Policeman;
                        break;
                    default:
                        squad = null;
                        userType = UserTypes.Undefined;
                        ExtensionMethods.LogError(this, "unexcepted obje type");
                        break;
                }
                if (squadType == CustomObject.ObjectTypes.Facilitator)
                {
                    switch (order)
                    {
                        case AbstractSquad.SquadOrders.OpenDoorWithCheat:
                            return OpenDoorWithCheat((Door)objects[objeID]);
                        case AbstractSquad.SquadOrders.DefuseBombWithCheat:
                            return DefuseBombWithCheat((Bomb)objects[objeID]);
                        case AbstractSquad.SquadOrders.RescueCivilianWithCheat:
                            return RescueCivilianWithCheat((Civilian)objects[objeID]);
                        case AbstractSquad.SquadOrders.ExtinguishWithCheat:
                            return ExtinguishObjectWithCheat(objects[objeID]);
                    }
                }
                if (squad == null)
                {
                    ExtensionMethods.LogError(this, "that user type does not exist in the current scenario");
                    return false;
                }
                else
                {
                    // Queued and walking; true as soon as the order is stored, not when it
                    // completes.
                    OrderSquadToInteractWithObject(userType, objeID, order);
                    return true;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Value stored on the squad as OrderLatency. Orders without a case here, such as
        /// OpenCloseDoor, RescueCivilian or GotoObject, get 0.
        /// </summary>
        public static double GetOrderLatency(AbstractSquad.SquadOrders order)
        {
            switch (order)
            {
                case AbstractSquad.SquadOrders.ExtinguishSlowly:
                    return 10.0;
                case AbstractSquad.SquadOrders.ExtinguishFast:
                    return 2.0;
                case AbstractSquad.SquadOrders.DefuseBomb:
                    return 10.0;
                case AbstractSquad.SquadOrders.BreakDoor:
                    return 7.5;
                case AbstractSquad.SquadOrders.ExplodeDoor:
                    return 8.0;
                default:
                    return 0.0;
            }
        }
        #endregion
        #endregion

        #region bomb time
        /// <summary>
        /// The explosion time is truncated to a whole number before formatting, so 479.9 shows as
        /// 479. The cast throws if the ID is not a Bomb.
        /// </summary>
        public string GetBombTime(int bombID)
        {
            return ((int)((Bomb)objects[bombID]).ExplosionTime).ToStr();
        }
        /// <summary>
        /// Adds 60 to the time, e.g. 420 becomes 480. Neither this nor the decrease applies a
        /// limit, so repeated decreases can take the time below zero.
        /// </summary>
        public void IncreaseBombTime(int bombID)
        {
            ((Bomb)objects[bombID]).ExplosionTime += 60;
        }
        public void DecreaseBombTime(int bombID)
        {
            ((Bomb)objects[bombID]).ExplosionTime -= 60;
        }
        #endregion

        #region engine general action
        /// <summary>
        /// Creates the collections and modules, then sets up by Program.Mode. Normal mode stays in
        /// Menu with menu music and waits for StartSession or ConnectToHost. Both single-player
        /// modes create their players here and start the simulation at once with no network.
        /// </summary>
        public Engine()
        {
            state = States.Menu;

            players = new List<PlayingCharacter>();
            objects = new Dictionary<int, CustomObject>();
            fires = new List<Fire>();

            // A failure while building a module is only logged; the finally block logs "modules
            // constructed" in either case.
            try
            {
                //execution time starts here
                Program.ShowDumbForm();
                graphicsManager = new GraphicsManager(this);
                soundManager = new Audio();
            }
            catch (Exception e)
            {
                ExtensionMethods.LogError(this, e.Message);
            }
            finally
            {
                ExtensionMethods.LogSuccess(this, "modules constructed");
            }

            switch (Program.Mode)
            {
                case Program.Modes.Normal:
                    state = States.Menu;
                    soundManager.playBaseMusic(Voices.MENU);
                    break;
                case Program.Modes.TraineeSingle:
                    #region set up the single player trainee (police) scenario
                    {
                        // The field is set directly, so the later State = Running in
                        // StartSimulation finds no change and the setter's switch does not run.
                        state = States.Running;
                        isHost = false;
                        // The trainee gets ID 1 and the Policeman role. Since player is now set,
                        // IsHost reads false from here on.
                        player = new PlayingCharacter(1, NameGenerator.Name, UserTypes.Policeman); // playing character will not be a trainee
                        players.Add(player);
                    }
                    StartSimulation();
                    #endregion
                    break;
                case Program.Modes.FacilitatorSingle:
                    #region set up the single player facilitator scenario
                    {
                        state = States.Running;
                        isHost = true;
                        // The three roles get IDs 1 to 3. player stays null, so IsHost is true and
                        // StartSimulation2 binds the role fields again from these entries.
                        bomberman = new PlayingCharacter(1, NameGenerator.Name, UserTypes.Bomberman);
                        players.Add(bomberman);
                        firefighter = new PlayingCharacter(2, NameGenerator.Name, UserTypes.Fireman);
                        players.Add(firefighter);
                        policeman = new PlayingCharacter(3, NameGenerator.Name, UserTypes.Policeman);
                        players.Add(policeman);
                    }
                    StartSimulation2();
                    #endregion
                    break;
                default:
                    ExtensionMethods.LogError(this, "undefined program mode");
                    break;
            }
        }

        #region ticks and states of the engine

        /// <summary>
        /// What happens when tick is run while engine State = Ticking
        /// </summary>
        private void TickOnRunState()
        {
            // Per-frame order: graphics, host squads reset to Idle, client camera sync, squad
            // ticks, then triggered objects such as bombs.
            graphicsManager.Tick(); // tick graphics

            if (IsHost)
            {
                // On the host every squad starts the frame Idle, and only its own tick can set
                // another state before the GUI reads it.
                foreach (PlayingCharacter pc in players)
                {
                    pc.Character.Squad.SquadState = AbstractSquad.SquadStates.Idle;
                }
            }

            Vector position;
            Vector rotation; // temporary variables
            // While the local camera moves, the player's leader takes the camera's position and
            // rotation, so the local view drives the leader.
            if (!IsHost && graphicsManager.IsMoving) // keep sending commands while moving, only check for local clients
            {
                graphicsManager.GetCameraPositionAndRotation(out position, out rotation);
                player.Character.Position = position;
                player.Character.Rotation = rotation;
            }

            if (!IsHost) // tick squads
            {
                // Any exception from the client squad's tick or updates is dropped, and the frame
                // goes on with the triggered objects.
                try
                {
                    // Squad.Tick returns whether something changed. Graphics update on every such
                    // frame, but the network is updated only when Timer.HasDotOneSecondPassed is
                    // set, which limits traffic.
                    if (player.Character.Squad.Tick(this))
                    {
                        player.Character.Squad.UpdateVisualChangesOnGraphicsManager(graphicsManager);
                        if (Timer.HasDotOneSecondPassed)
                            player.Character.Squad.UpdateVisualChangesOnNetwork(this);
                    }
                }
                catch (Exception)
                {
                }
            }

            if (IsHost)
            {
                foreach (PlayingCharacter pc in players)
                {
                    // The host ticks every player's squad and uses the server update variant for
                    // the push.
                    if (pc.Character.Squad.Tick(this))
                    {
                        pc.Character.Squad.UpdateVisualChangesOnGraphicsManager(graphicsManager);
                        if (Timer.HasDotOneSecondPassed)
                            pc.Character.Squad.UpdateVisualChangesOnNetworkForServer(this);
                    }
                }
            }

            TickTriggeredObjects();
        }
        /// <summary>
        /// Called once per frame by the main loop. Timer.Tick runs first so that DeltaTime measures
        /// this frame.
        /// </summary>
        public void Tick()
        {
            Timer.Tick(); // count the exact time that passed since last tick
            switch (State)
            {
                case States.Running:
                    TickOnRunState();
                    break;
                case States.Menu:
                case States.Lobby:
                    graphicsManager.Tick();
                    break;
                case States.Paused:
                    // While paused, only a 1 ms sleep runs; graphics and squads are frozen.
                    Thread.Sleep(1);
                    break;
                default:
                    ExtensionMethods.LogError(this, "unexcepted state");
                    break;
            }

            // far from perfect but improves everything
            // keeps a constant fps of Options.DesiredFrameRate
            double desiredDT = 1d / Options.DesiredFrameRate;
            // When the frame finished early, it sleeps for twice the remaining time in
            // milliseconds. Example: DesiredFrameRate 50 gives desiredDT 0.02, and a 0.015 s frame
            // sleeps (0.005 × 2000) = 10 ms.
            if (Timer.DeltaTime < desiredDT)
            {
                Thread.Sleep((int)((desiredDT - Timer.DeltaTime) * 2000));
            }
        }
        /// <summary>
        /// Graphics are released first, then the client connection if there is one, then voice chat
        /// if it was created.
        /// </summary>
        public void Dispose()
        {
            // release unmanaged resources here
            graphicsManager.Dispose();

            // Send a close signal to the server, in order to get a kick
            if (clientNetwork != null)
                this.clientNetwork.Dispose();

            // The voice room's threads would keep the process alive after Main returns.
            if (voiceChatManager != null)
                voiceChatManager.Close();
        }

        private void Terminate()
        {
        }

        /// <summary>
        /// The constructor and Tick use Menu, Lobby, Running and Paused, but the State setter
        /// accepts changes only to Running, Lobby and Terminated.
        /// </summary>
        public enum States
        {
            Splash,
            Menu,
            Lobby,
            Running,
			Paused,
            Terminated
        }

        /// <summary>
        /// Setting the current value does nothing. A new value is stored before the switch, so a
        /// change to Menu, Paused or Splash is stored and then throws. Terminated calls Terminate.
        /// </summary>
        public States State
        {
            get
            {
                return state;
            }
            set
            {
                if (state != value)
                {
                    state = value;
                    switch (state)
                    {
                        case States.Running:
                            break;
                        case States.Terminated:
                            Terminate();
                            break;
                        case States.Lobby:
                            break;
                        default:
                            throw new Exception();
                    }
                }
            }
        }

        #endregion
        #endregion

        #region host network calls to the engine
        #region push/send
        /// <summary>
        /// Host spawn of a fire. It registers the fire in objects and fires, pushes it to clients
        /// when a server exists, then finds its room so GetObjectsWayPointNodeByObjeID can route
        /// squads to it. A repeated ID throws from Dictionary.Add.
        /// </summary>
        public void AddFire(int objeID, Vector position, CustomObject.FireRatios fireRatio)
        {
            // spawn a fire on the server and add it to lists
            // the above is only done if the object is a built in object

            Fire f = new Fire("fire" + objeID, position, this, fireRatio);
            f.ID = objeID;
            objects.Add(f.ID, f);
            fires.Add(f);
            if (hostNetwork != null)
                hostNetwork.SendAddFire(f.ID, f.Position, f.FireRatio);
            f.Room = map.GetRoomByPosition(f.Position);
        }
        /// <summary>
        /// The first fire whose centre is nearer than 1.2 times its radius wins, and a fire with
        /// zero radius is skipped. Example: a fire of radius 5 at the origin catches a point 5.9
        /// away but not one 6.0 away.
        /// </summary>
        public bool IsPointOnFire(Vector point, out Fire firep)
        {
            foreach (Fire f in fires)
            {
                if (f.Radius != 0 && f.Position.Distance(point) < f.Radius * 1.2)
                {
                    firep = f;
                    return true;
                }
            }
            firep = null;
            return false;
        }
        /// <summary>
        /// Host GUI getters. Each reads that role's squad, or returns placeholder text (or null for
        /// the action bars) when nobody holds the role.
        /// </summary>
        public string GUI_PoliceStatus
        {
            get 
            {
                if (policeman != null)
                {
                    return policeman.Character.Squad.SquadState.ToString();
                }
                else
                    return "no police";
            }
        }
        public string GUI_FirefighterStatus
        {
            get
            {
                if (firefighter != null)
                {
                    return firefighter.Character.Squad.SquadState.ToString();
                }
                else
                    return "no firefighter";
            }
        }
        public string GUI_BombermanStatus
        {
            get
            {
                if (bomberman != null)
                {
                    return bomberman.Character.Squad.SquadState.ToString();
                }
                else
                    return "no bomberman";
            }
        }
        public string GUI_PoliceResource
        {
            get
            {
                if (policeman != null)
                {
                    if (((PoliceSquad)policeman.Character.Squad).rescuedCivilian == null)
                    {
                        return "No civ";
                    }
                    else
                    {
                        return ((PoliceSquad)policeman.Character.Squad).rescuedCivilian.Name;
                    }
                }
                else
                    return "no police";
            }
        }
        public string GUI_FirefighterResource
        {
            get
            {
                if (firefighter != null)
                {
                    return ((FireFighterSquad)firefighter.Character.Squad).FastExtinguisherAmount.ToString();
                }
                else
                    return "no firefighter";
            }
        }
        public string GUI_BombermanResource
        {
            get
            {
                if (bomberman != null)
                {
                    return ((BombermanSquad)bomberman.Character.Squad).DefuseKitBombCount.ToString();
                }
                else
                    return "no bomber";
            }
        }
        public string GUI_PoliceHealth
        {
            get
            {
                if (policeman != null)
                {
                    return policeman.Character.Squad.Health.ToString();
                }
                else
                    return "no police";
            }
        }
        public string GUI_FirefighterHealth
        {
            get
            {
                if (firefighter != null)
                {
                    return firefighter.Character.Squad.Health.ToString();
                }
                else
                    return "no firefighter";
            }
        }
        public string GUI_BombermanHealth
        {
            get
            {
                if (bomberman != null)
                {
                    return bomberman.Character.Squad.Health.ToString();
                }
                else
                    return "no bomberman";
            }
        }
        public double? GUI_PoliceAction
        {
            get
            {
                if (policeman != null)
                {
                    return policeman.Character.Squad.OrderStatusBar;
                }
                else
                    return null;
            }
        }
        public double? GUI_FiremanAction
        {
            get
            {
                if (firefighter != null)
                {
                    return firefighter.Character.Squad.OrderStatusBar;
                }
                else
                
                    return null;
            }
        }
        public double? GUI_BombermanAction
        {
            get
            {
                if (bomberman != null)
                {
                    return bomberman.Character.Squad.OrderStatusBar;
                }
                else
                
                    return null;
            }
        }
        #endregion
        #endregion
        #region everything else
        #region common client-server GUI calls
        /// <summary>
        /// A client sends an order under its own role; the host receives it as SquadOrderedTo2.
        /// </summary>
        public void SendSquadOrdered(int objeID, AbstractSquad.SquadOrders order)
        {
            if (clientNetwork != null)
                this.clientNetwork.SendSquadOrder(player.UserType, objeID, order);
        }
        /// <summary>
        /// Client handling of an order pushed for a role. Only the local player's role is affected,
        /// and the order is stored as given by another with no walk, the same as SquadOrderedTo2
        /// does on the host.
        /// </summary>
        public void SquadOrderedTo(UserTypes userType, int objeID, AbstractSquad.SquadOrders order)
        {
            if (userType == player.UserType)
            {
                player.Character.Squad.ObjectToBeInteracted = objects[objeID];
                player.Character.Squad.OrderToBeDone = order;
                player.Character.Squad.OrderLatency = GetOrderLatency(order);
                player.Character.Squad.OrderGivenByAnother = true;
            }
        }
        /// <summary>
        /// Turns this engine into the host. It opens the server, which returns the local address
        /// shown by the GUI, and creates the voice room on SharedCode.VoicePort that clients join
        /// in ConnectToHost.
        /// </summary>
        public void StartSession()
        {
            isHost = true;
            string localIP;
            hostNetwork = new CustomServer(this, out localIP);
            voiceChatManager = new VoiceChat();
            voiceChatManager.Create(SharedCode.VoicePort);
            graphicsManager.SessionCreated(localIP);
        }
        /// <summary>
        /// Updates the host's own record, then broadcasts the change; hostNetwork must exist.
        /// </summary>
        public void ChangeClientRole(int clientID, UserTypes type)
        {
            players.GetByID(clientID).UserType = type;
            hostNetwork.SendRoleChange(clientID, type);
        }
        /// <summary>
        /// Client only, because a host has no player.
        /// </summary>
        public int SelfID
        {
            get { return player.ID; }
        }
        /// <summary>
        /// Array order is police, fireman, bomber; each entry is true when any player has that
        /// role. A player with another role, such as Trainee or Facilitator, is logged as an error
        /// and skipped.
        /// </summary>
        private bool[] GetPlayersOnlineStatus()
        {
            bool police = false;
            bool fireman = false;
            bool bomber = false;

            foreach (PlayingCharacter pc in players)
            {
                switch (pc.UserType)
                {
                    case UserTypes.Bomberman:
                        bomber = true;
                        break;
                    case UserTypes.Fireman:
                        fireman = true;
                        break;
                    case UserTypes.Policeman:
                        police = true;
                        break;
                    default:
                        ExtensionMethods.LogError(this, "undefined or unexcepted");
                        break;
                }
            }
            return new bool[] { police, fireman, bomber };
        }
        /// <summary>
        /// Client start. It loads the scene for the player's role, receives the waypoints and map
        /// objects, builds the objects from them, and starts the simulation music and the looping
        /// ambulance sound.
        /// </summary>
        public void StartSimulation()
        {
            graphicsManager.BeginGame(player.UserType, out rootWayPointNode, out wayPointNodes, out mapObjects,
                GetPlayersOnlineStatus());
            ParseObjectsFromMap();
            if (soundManager != null)
            {
                soundManager.playBaseMusic(Voices.SIMULATION);
                soundManager.playLooping(Voices.AMBULANCE, 0.05f);
            }
            // On a trainee this runs on the network's thread, so Running comes last, once the
            // player's leader exists; the main thread's Tick may run at any time.
            State = States.Running;
        }
        /// <summary>
        /// Host start. It tells clients to start first, loads the scene with the Facilitator view,
        /// builds the objects, then binds each role field to its player.
        /// </summary>
        public void StartSimulation2()
        {
            if (hostNetwork != null)
                hostNetwork.SendStartSimulation();
            graphicsManager.BeginGame(UserTypes.Facilitator, out rootWayPointNode, out wayPointNodes, out mapObjects, 
                GetPlayersOnlineStatus());
            ParseObjectsFromMap();

            // THIS MUST BE THE LAST CODE OF THE STARTSIMULATION METHODS!!!
            foreach (PlayingCharacter pc in players)
            {
                // Role fields are bound first by the character's leader type, then by user type;
                // the second switch runs later, so it decides when the two differ.
                switch (pc.Character.ObjectType)
                {
                    case CustomObject.ObjectTypes.PoliceLeader:
                        policeman = pc;
                        break;
                    case CustomObject.ObjectTypes.FirefighterLeader:
                        firefighter = pc;
                        break;
                    case CustomObject.ObjectTypes.BombermanLeader:
                        bomberman = pc;
                        break;
                }
                switch (pc.UserType)
                {
                    case UserTypes.Bomberman:
                        bomberman = pc;
                        break;
                    case UserTypes.Fireman:
                        firefighter = pc;
                        break;
                    case UserTypes.Policeman:
                        policeman = pc;
                        break;
                }
            }
            State = States.Running;
        }
        /// <summary>
        /// Runs once per leader object. Each player whose role matches the leader type gets a
        /// leader and a new squad with its ID from MapIDs; the leader keeps the map object's ID and
        /// is added to objects. A player with a non-squad role, such as Trainee, makes this throw,
        /// so every player needs a squad role before the start. Two players with the same role
        /// would both use the leader's ID, and Dictionary.Add would throw.
        /// </summary>
        private void AddPlayer(CustomObject obje)
        {
            AbstractLeader playerCharacter;
            foreach (PlayingCharacter pc in players)
            {
                playerCharacter = null;

                // The same speeds are used for every role; only the squad constructor's fifth
                // numeric argument differs between roles.
                double leaderSpeed = 10.0f; // walking speeds of the leader
                double squadMemberSpeed = 15.0f; // ---
                double rescuedCivilianSpeed = 10.0f; // ---
                int squadMemberCount = 4; // ---

                switch (pc.UserType)
                {
                    case UserTypes.Bomberman:
                        if (obje.ObjectType == CustomObject.ObjectTypes.BombermanLeader)
                        {
                            playerCharacter = new BombermanLeader(pc.Name, obje.Position, obje.Rotation, obje.Scale, leaderSpeed, squadMemberSpeed, rescuedCivilianSpeed);
                            playerCharacter.ID = obje.ID;
                            playerCharacter.Squad = new BombermanSquad("BombermanSquad", squadMemberCount, obje.Position,
                                obje.Rotation, obje.Scale, 13.0,
                                squadMemberSpeed, rescuedCivilianSpeed, wayPointNodes);
                            playerCharacter.Squad.ID = MapIDs.BomberSquadID;
                        }
                        break;
                    case UserTypes.Fireman:
                        if (obje.ObjectType == CustomObject.ObjectTypes.FirefighterLeader)
                        {
                            playerCharacter = new FireFighterLeader(pc.Name, obje.Position, obje.Rotation, obje.Scale, leaderSpeed, squadMemberSpeed, rescuedCivilianSpeed);
                            playerCharacter.ID = obje.ID;
                            playerCharacter.Squad = new FireFighterSquad("FireFighterSquad", squadMemberCount, obje.Position,
                                obje.Rotation, obje.Scale, 15.0, 
                                squadMemberSpeed, rescuedCivilianSpeed, wayPointNodes);
                            playerCharacter.Squad.ID = MapIDs.FireSquadID;
                        }
                        break;
                    case UserTypes.Policeman:
                        if (obje.ObjectType == CustomObject.ObjectTypes.PoliceLeader)
                        {
                            playerCharacter = new PoliceLeader(pc.Name, obje.Position, obje.Rotation, obje.Scale, leaderSpeed, squadMemberSpeed, rescuedCivilianSpeed);
                            playerCharacter.ID = obje.ID;
                            playerCharacter.Squad = new PoliceSquad("PoliceSquad", squadMemberCount, obje.Position,
                                obje.Rotation, obje.Scale, 18.0,
                                squadMemberSpeed, rescuedCivilianSpeed, wayPointNodes);
                            playerCharacter.Squad.ID = MapIDs.PoliceSquadID;
                        }
                        break;
                    default:
                        ExtensionMethods.LogError(this, "undefined leader type");
                        throw new Exception();
                }
                if (playerCharacter != null)
                {
                    pc.Character = playerCharacter;
                    objects.Add(playerCharacter.ID, playerCharacter);
                }
            }
        }
        /// <summary>
        /// Each officer object joins the squad of the player whose role matches it. pc.Character
        /// must already be set by AddPlayer, which is why ParseObjectsFromMap adds every leader
        /// first. Officers of a role nobody plays are not created or registered.
        /// </summary>
        private void AddOfficer(CustomObject obje)
        {
            AbstractOfficer squadMember;
            foreach (PlayingCharacter pc in players)
            {
                squadMember = null;

                double leaderSpeed = 10.0f; // walking speeds of the leader
                double squadMemberSpeed = 15.0f; // ---
                double rescuedCivilianSpeed = 10.0f; // ---

                switch (pc.UserType)
                {
                    case UserTypes.Bomberman:
                        if (obje.ObjectType == CustomObject.ObjectTypes.BombermanOfficer)
                        {
                            squadMember = new Bomberman(NameGenerator.Name, obje.Position, obje.Rotation, obje.Scale, leaderSpeed, squadMemberSpeed, rescuedCivilianSpeed);
                            squadMember.ID = obje.ID;
                        }
                        break;
                    case UserTypes.Fireman:
                        if (obje.ObjectType == CustomObject.ObjectTypes.FirefighterOfficer)
                        {
                            squadMember = new FireFighter(NameGenerator.Name, obje.Position, obje.Rotation, obje.Scale, leaderSpeed, squadMemberSpeed, rescuedCivilianSpeed);
                            squadMember.ID = obje.ID;
                        }
                        break;
                    case UserTypes.Policeman:
                        if (obje.ObjectType == CustomObject.ObjectTypes.PoliceOfficer)
                        {
                            squadMember = new Policeman(NameGenerator.Name, obje.Position, obje.Rotation, obje.Scale, leaderSpeed, squadMemberSpeed, rescuedCivilianSpeed);
                            squadMember.ID = obje.ID;
                        }
                        break;
                    default:
                        ExtensionMethods.LogError(this, "undefined player type");
                        throw new Exception();
                }
                if (squadMember != null)
                {
                    objects.Add(squadMember.ID, squadMember);
                    pc.Character.Squad.AddOfficer(squadMember);
                }
            }
        }
        /// <summary>
        /// Sets each squad's position to the mean of its members' positions. Example: members at x
        /// = 0, 2, 4 and 6 put the squad at x = 3.
        /// </summary>
        private void AdjustSquadsPositions()
        {
            Vector avg;

            foreach (PlayingCharacter pc in players)
            {
                avg = Vector.Zero;
                foreach (AbstractOfficer ao in pc.Character.Squad.Members)
                {
                    avg += ao.Position;
                }
                avg = avg * (1d / pc.Character.Squad.Members.Count);
                pc.Character.Squad.Position = avg;
            }
        }
        /// <summary>
        /// Makes three passes over mapObjects: leaders first, officers second because they need a
        /// leader's squad, then everything else. The steps after the passes also depend on order:
        /// squad centres need the officers, waypoint links and scenario values need objects filled,
        /// and bomb rooms need the map built by CreateMap.
        /// </summary>
        private void ParseObjectsFromMap()
        {
            #region add the three leaders (squads will me moved around as well)
            foreach (CustomObject obje in mapObjects)
            {
                switch (obje.ObjectType)
                {
                    case CustomObject.ObjectTypes.PoliceLeader:
                    case CustomObject.ObjectTypes.BombermanLeader:
                    case CustomObject.ObjectTypes.FirefighterLeader:
                        AddPlayer(obje);
                        break;
                }
            } 
            #endregion

            #region add their squad members
            foreach (CustomObject obje in mapObjects)
            {
                switch (obje.ObjectType)
                {
                    case CustomObject.ObjectTypes.PoliceOfficer:
                    case CustomObject.ObjectTypes.BombermanOfficer:
                    case CustomObject.ObjectTypes.FirefighterOfficer:
                        AddOfficer(obje);
                        break;
                }
            }
            #endregion

            #region add the other objects
            foreach (CustomObject obje in mapObjects)
            {
                switch (obje.ObjectType)
                {
                    #region bind leaders and their squads to PlayingCharacter's
                    case CustomObject.ObjectTypes.PoliceLeader:
                    case CustomObject.ObjectTypes.BombermanLeader:
                    case CustomObject.ObjectTypes.FirefighterLeader:
                        // allready added
                        break; 
                    #endregion
                    #region members squads if officer isn't a leader
                    case CustomObject.ObjectTypes.PoliceOfficer:
                    case CustomObject.ObjectTypes.BombermanOfficer:
                    case CustomObject.ObjectTypes.FirefighterOfficer:
                        // allready added
                        break; 
                    #endregion
                    #region else add object normally
                    case CustomObject.ObjectTypes.Bomb:
                        // Every bomb is built with the same fixed arguments.
                        // AssignNonParsedObjectValues then sets the state and explosion time for
                        // the scenario's bombs.
                        Bomb bomb = new Bomb(obje.Name, obje.Position, obje.Rotation, obje.Scale, this, 100, 20, 90909);
                        bomb.ID = obje.ID;
                        objects.Add(bomb.ID, bomb);
                        break;
                    case CustomObject.ObjectTypes.Door:
                        Door door = new Door(obje.Name, obje.Position, obje.Rotation, obje.Scale);
                        door.ID = obje.ID;
                        objects.Add(door.ID, door);
                    break;
                    case CustomObject.ObjectTypes.Fire:
                        // Fires from the map always start at the Low ratio and are also added to
                        // fires for IsPointOnFire.
                        Fire fire = new Fire(obje.Name, obje.Position, this, CustomObject.FireRatios.Low);
                        fire.ID = obje.ID;
                        objects.Add(fire.ID, fire);
                        fires.Add(fire);
                        break;
                    case CustomObject.ObjectTypes.Civilian:
                        Civilian civilian = new Civilian(obje.Name, obje.Position);
                        civilian.ID = obje.ID;
                        objects.Add(civilian.ID, civilian);
                        break;
                    // Vehicles keep the parsed object itself rather than a new model object.
                    case CustomObject.ObjectTypes.Vehicle:
                        objects.Add(obje.ID, obje);
                        break; 
                    #endregion
                    // An unexpected type is only logged and is left out of objects.
                    default:
                        ExtensionMethods.LogError(this, "undefined or unexcepted object type which is " + obje.ObjectType);
                        break;
                }
            }
            #endregion

            AdjustSquadsPositions();
            AddObjectsToWayPointNodes();

            AssignNonParsedObjectValues();

            CreateMap();

            foreach (KeyValuePair<int, CustomObject> kvp in objects)
            {
                if (kvp.Value is Bomb)
                {
                    ((Bomb)kvp.Value).Room = map.GetRoomByPosition(kvp.Value.Position);
                }
            }
        }

        /// <summary>
        /// Builds a fresh map from every waypoint; GetRoomByPosition then finds rooms for fires and
        /// bombs.
        /// </summary>
        private void CreateMap()
        {
            map = new Map.Map();
            foreach (WayPoint wp in wayPointNodes)
            {
                map.AddWayPoint(wp);
            }
        }
        /// <summary>
        /// Relies on fixed scenario IDs. Each ID must exist in objects and have the cast type, or
        /// the lookup or cast throws, so this matches only the scenario whose map defines these
        /// doors and bombs. Four doors become Destructable and four Breakable, all closed; the
        /// three bombs become active with times of 600, 480 and 420.
        /// </summary>
        private void AssignNonParsedObjectValues()
        {
            // here we might also want to put constant values

            // doors
            ((Door)objects[Scenarios.D2107]).DoorType = Door.DoorTypes.Destructable;
            ((Door)objects[Scenarios.D2107]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2108]).DoorType = Door.DoorTypes.Destructable;
            ((Door)objects[Scenarios.D2108]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2113]).DoorType = Door.DoorTypes.Destructable;
            ((Door)objects[Scenarios.D2113]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2114]).DoorType = Door.DoorTypes.Destructable;
            ((Door)objects[Scenarios.D2114]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2101]).DoorType = Door.DoorTypes.Breakable;
            ((Door)objects[Scenarios.D2101]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2102]).DoorType = Door.DoorTypes.Breakable;
            ((Door)objects[Scenarios.D2102]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2105]).DoorType = Door.DoorTypes.Breakable;
            ((Door)objects[Scenarios.D2105]).DoorState = Door.DoorStates.Closed;
            ((Door)objects[Scenarios.D2106]).DoorType = Door.DoorTypes.Breakable;
            ((Door)objects[Scenarios.D2106]).DoorState = Door.DoorStates.Closed;

            // bombs
            ((Bomb)objects[Scenarios.B2000]).BombState = Bomb.BombStates.Active;
            ((Bomb)objects[Scenarios.B2000]).ExplosionTime = 600.0f;
            ((Bomb)objects[Scenarios.B2001]).BombState = Bomb.BombStates.Active;
            ((Bomb)objects[Scenarios.B2001]).ExplosionTime = 480.0f;
            ((Bomb)objects[Scenarios.B2002]).BombState = Bomb.BombStates.Active;
            ((Bomb)objects[Scenarios.B2002]).ExplosionTime = 420.0f;
        }
        /// <summary>
        /// An ObjectID of -1 marks a waypoint with no object. Any other value links the waypoint to
        /// that object and throws if the ID was not registered.
        /// </summary>
        private void AddObjectsToWayPointNodes()
        {
            foreach (WayPoint wp in wayPointNodes)
            {
                if (wp.ObjectID != -1)
                {
                    wp.obje = objects[wp.ObjectID];
                }
            }
        }
        /// <summary>
        /// A fire uses the waypoint in its room nearest to it. Any other object uses the waypoint
        /// whose ObjectID equals its ID. When nothing matches, null is returned and passed to Walk
        /// unchanged.
        /// </summary>
        private WayPoint GetObjectsWayPointNodeByObjeID(int objeID)
        {
            if (objects[objeID].ObjectType == CustomObject.ObjectTypes.Fire)
            {
                return objects[objeID].Room.GetNearestWayPointTo(objects[objeID].Position);
            }
            else
            {
                foreach (WayPoint wp in wayPointNodes)
                {
                    if (wp.ObjectID == objeID)
                    {
                        return wp;
                    }
                }
            }
            return null; // this should not happen. if it would, waypoint Objects should be checked and fixed etc
        }
        /// <summary>
        /// Host queueing with the object's default order, through the overload below.
        /// </summary>
        public void OrderSquadToInteractWithObject(UserTypes userType, int objectID)
        {
            this.OrderSquadToInteractWithObject(userType, objectID, GetObjectsDefaultOrder(objects[objectID].ObjectType));
        }
        /// <summary>
        /// Acts on the first player with the role. Stop cancels; any other order is stored as given
        /// locally and the squad walks to the object, unlike SquadOrderedTo2, which only stores it.
        /// </summary>
        public void OrderSquadToInteractWithObject(UserTypes userType, int objectID, AbstractSquad.SquadOrders order)
        {
            foreach (PlayingCharacter pc in players)
            {
                if (pc.UserType == userType)
                {
                    if (order == AbstractSquad.SquadOrders.Stop)
                    {
                        pc.Character.Squad.CancelLastOrder();
                    }
                    else
                    {
                        pc.Character.Squad.ObjectToBeInteracted = objects[objectID];
                        pc.Character.Squad.OrderToBeDone = order;
                        pc.Character.Squad.OrderLatency = GetOrderLatency(order);
                        pc.Character.Squad.OrderGivenByAnother = false;
                        pc.Character.Squad.Walk(GetObjectsWayPointNodeByObjeID(objectID), wayPointNodes);
                    }
                    break;
                }
            }
        }
        #endregion

        #region triggered objects (e.g. bombs)
        /* this is fine
         * + performance
         * with this layout you can implement an EventManager with a lot of flexibility
         */

        private List<AbstractTriggeredObject> triggeredObjects = new List<AbstractTriggeredObject>();
        /// <summary>
        /// Objects register themselves here; nothing in this class removes an entry.
        /// </summary>
        public void AddToTriggeredObjects(AbstractTriggeredObject obje)
        {
            triggeredObjects.Add(obje);
        }
        private void TickTriggeredObjects()
        {
            // Each registered object ticks once per run frame, after the squads.
            foreach (AbstractTriggeredObject o in triggeredObjects)
            {
                o.Tick();
            }
        }

        // object triggered
        public void ExplodeBomb(Bomb bomb)
        {
            // Callback from a bomb's tick: shows the explosion, then plays its sound.
            graphicsManager.ExplodeBomb(bomb.ID);
            this.soundManager.play(Voices.EXPLOSION);
        }

        // object triggered
        public void ExplodingBomb(Bomb bomb)
        {
            // Callback from a bomb's tick that grows the drawn explosion.
            graphicsManager.IncreaseExplosion(bomb.ID);
        }
        #endregion
        #endregion
    }
}
