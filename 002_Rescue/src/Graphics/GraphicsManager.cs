/*
 * Connects the engine to the Irrlicht window. It owns the device and three screen objects: the
 * start menu, the lobby and the game view. Tick pumps the device and draws whichever screen
 * matches the engine's State. The menu state is set at construction, the lobby is created by
 * hosting or connecting, and BeginGame builds the game view. Engine events are forwarded to the
 * game view, some of them only when it exists. The internal Send and Order methods carry UI
 * actions back to the engine through a client or host interface, and both interfaces point to the
 * same engine object.
 */
using System.Collections.Generic;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.Scene;

using Rescue;
using Rescue.Engine;
using Rescue.Engine.Characters;
using Rescue.Engine.Map;
using Rescue.Engine.Characters.Leaders;
using Rescue.Engine.Characters.Officers;
using System;

namespace Rescue.Graphics
{
    public class GraphicsManager
    {
        /// <summary>
        /// Replaced in RestartStartInterface, so other code should not keep an old reference to it.
        /// </summary>
        internal IrrlichtDevice device;
        private StartInterface startInt;
        private PreSimInterface preSim;
        private GameGraphics game;
        public AbstractLeader.LeaderTypes playerRole;
        public UserTypes playerType;
        /// <summary>
        /// Both interfaces are set from the same Engine instance in the constructor. Calls are
        /// split by role: trainee actions use clientEngine and facilitator actions use hostEngine.
        /// </summary>
        private IClientUserInterface clientEngine;
        private IHostUserInterface hostEngine;

        /// <summary>
        /// These scale layout values designed for 1280x800 to the current screen size.
        /// </summary>
        private float heightRatio;
        private float widthRatio;

        private string hostIP;
        /// <summary>
        /// Starts at -1; ReceiveClientRoleChange compares it with a client id to decide whether a
        /// role change belongs to this player.
        /// </summary>
        public int playerID = -1;

        public GraphicsManager(Engine.Engine e)
        {
            clientEngine = e;
            hostEngine = e;
            // The device is built from Options; full-screen mode is the opposite of IsWindowed.
            device = new IrrlichtDevice(Options.DriverType, new Dimension2D(Options.ScreenWidth, Options.ScreenHeight),
                Options.ColorDepth, !Options.IsWindowed, Options.StencilBufferOn, Options.SynchronizingFrameRate);

            device.WindowCaption = "presim";
            // The ratios are set before any interface is built, so HResized and WResized return
            // scaled values from their first call.
            RecalculateScreenRatios();

            startInt = new StartInterface(this);

            // The Menu state makes Tick drive startInt.
            clientEngine.State = Engine.Engine.States.Menu;

        }

        private void RecalculateScreenRatios()
        {
            // For example, a 1920x1080 screen gives heightRatio 1.35 and widthRatio 1.5.
            heightRatio = Options.ScreenHeight / 800f;
            widthRatio = Options.ScreenWidth / 1280f;
        }

        public void SessionCreated(String IP)
        {
            // HostSession later opens the lobby with this stored address, so it must be set before
            // hosting.
            hostIP = IP;
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted = true)]
        public void Tick()
        {
            // A missing device ends the session through Terminate, which sets both engine
            // interfaces to Terminated.
            if (device == null)
                Terminate();
            else
            {
                // If Run returns false, the state becomes Terminated but the frame still goes on
                // below. A TargetInvocationException instead terminates and returns at once.
                try
                {   if (!device.Run())
                        Terminate();               
                }
                catch (System.Reflection.TargetInvocationException) { 
                 Terminate(); 
                 return;
                
                
                }

                // Nothing is drawn while the window is inactive, and states other than these three
                // draw nothing.
                if (device != null && device.WindowActive)
                {
                    switch (clientEngine.State)
                    {
                        case Engine.Engine.States.Menu:
                            startInt.Run();
                            break;

                        case Engine.Engine.States.Lobby:
                            // preSim exists here because both lobby openers create it before
                            // setting the Lobby state.
                            preSim.Run();
                            break;
                        case Engine.Engine.States.Running:
                            // game is set in BeginGame. The engine sets Running only after that,
                            // as the summary below describes.
                            game.Run();
                            break;
                    }
                }
            }

        }
        public void ExtinguishFire(int id)
        {
            if (game == null) return;
            game.ExtinguishFire(id);
        }

        #region Padding Methods

        internal int HResized(int p)
        {
            // The cast truncates: with height 1080, HResized(100) is 135 and HResized(3) is 4
            // (4.05).
            return (int)(p * heightRatio);
        }

        internal int WResized(int p)
        {
            return (int)(p * widthRatio);
        }
        #endregion



        internal void SendGameStart()
        {
            // The lobby scene is cleared before the host engine starts the simulation, so lobby
            // elements do not stay on screen.
            preSim.ClearScene();
            hostEngine.StartSimulation2();
        }

        /// <summary>
        /// Builds the game view only. The engine's StartSimulation methods set Running last, once the
        /// world and the players' leaders exist, so Tick never runs a null game.
        /// </summary>
        private void BeginGame(UserTypes type, bool[] isPlayerOnline)
        {
            playerType = type;
            if (startInt != null) startInt.ClearScene();
            if (preSim != null) preSim.ClearScene();

            // The facilitator's view gets the host interface and a trainee's view gets the client
            // interface; the interface not used is passed as null.
            if (type == UserTypes.Facilitator)
            {
                game = new GameGraphics(type, this, isPlayerOnline, hostEngine, null);
            }
            else
            { game = new GameGraphics(playerType, this, isPlayerOnline, null, clientEngine); }
        }

        public void BeginGame(UserTypes type, out WayPoint rootWayPointNode, out List<WayPoint> wayPointList, out List<CustomObject> gameObjects, bool[] isPlayerOnline)
        {
            // The view must be built first, because the waypoints and objects are read from it.
            // GetWaypoints is called twice, so the graph root and the list come from separate
            // calls.
            BeginGame(type, isPlayerOnline);
            rootWayPointNode = WayPoint.ConstructGraph(GetWaypoints());
            wayPointList = GetWaypoints();
            gameObjects = GetObjectsData() ;
        }

        internal void HostSession()
        {   
            // The session is started before the lobby opens, using the address stored by
            // SessionCreated.
            hostEngine.StartSession();
            OpenLobbyAsHost(hostIP);
        }

        private void OpenLobbyAsHost(string IP)
        {
            // The lobby opens as Facilitator, and the Lobby state makes Tick draw it.
            preSim = new PreSimInterface(UserTypes.Facilitator, this);
            preSim.SessionCreated(hostIP);
            hostEngine.State = Engine.Engine.States.Lobby;
        }

        internal void ConnectToServer()
        {
            // The address and username are read from the start screen's text boxes.
            String IP = startInt.et_IP.Text;
            string username = startInt.et_username.Text;
            clientEngine.ConnectToHost(IP, username);
            // The lobby opens right after the connect call, so a later ConnectionRefused finds
            // preSim ready to report it.
            OpenLobbyAsClient();


        }

        private void OpenLobbyAsClient()
        {
            preSim = new PreSimInterface(UserTypes.Trainee, this);
            clientEngine.State = Engine.Engine.States.Lobby;

        }

        internal void SendPositionUpdate(int ID, Vector3D position, Vector3D rotation)
        {
            clientEngine.ChangeObjectPosition(ID, new Vector(position.X, position.Y, position.Z), new Vector(rotation.X, rotation.Y, rotation.Z));
        }

        public void GetCameraPositionAndRotation(out Vector position, out Vector rotation)
        {
            // Requires the game view; before BeginGame, game is null and this throws.
            position = new Vector(game.cam.Position - new Vector3D(0, 43, 0));
            rotation = new Vector(game.cam.Rotation);
        }



        internal void SendPauseRequest(bool p)
        {

        }

        public void UpdatePosition(int ID, Vector position, Vector rotation)
        {
            // Engine updates that arrive before the game view exists are dropped.
            if (game != null)
                game.UpdatePosition(ID, position, rotation);
        }

        internal void Terminate()
        {
            // Both fields point to the same engine, and either assignment stops Tick's drawing.
            clientEngine.State = Engine.Engine.States.Terminated;
            hostEngine.State = Engine.Engine.States.Terminated;

        }


        #region Start & Settings Methods

        internal void SendClientRoleChange(int ClientID, int NewRole)
        {
            UserTypes type;
            // Maps list positions to roles: 0 is Bomberman, 1 Fireman and 2 Policeman. Any other
            // value is logged and still sent, as Undefined.
            switch (NewRole)
            {
                case 0:
                    type = UserTypes.Bomberman;
                    break;
                case 1:
                    type = UserTypes.Fireman;
                    break;
                case 2:
                    type = UserTypes.Policeman;
                    break;
                default:
                    type = UserTypes.Undefined;
                    this.LogError("undefined or unexcepted user type");
                    break;
            }
            hostEngine.ChangeClientRole(ClientID, type);
        }

        #endregion



        public void ReceiveClientRoleChange(int id, UserTypes role)
        {
            // Only a change for this player's own id updates playerType, but every change is shown
            // in the lobby, using the role's ToStr text.
            if (playerID == id)
                playerType = role;
            preSim.ChangeRole(id, role.ToStr());

        }

        public void ReceiveClientReadyChange(int id, bool b_ready)
        {
            preSim.ReceiveClientReadyChange(id, b_ready);

        }

        public void NewPlayer(int id, string username)
        {
            // Ignored when no lobby is open.
            if (preSim == null) return;
            if (id == -1)
                playerID = id;
            preSim.NewClientWindow(id, username);
        }

        public void ConnectionRefused()
        {
            if (preSim != null)
                preSim.ConnectionRefused();
        }

        #region Add Methods

        public void AddLeader(int id, AbstractLeader.LeaderTypes LeaderType, out Vector position)
        {
            Vector3D p;
            // Requires the game view. The Irrlicht position is copied into a new engine Vector one
            // component at a time.
            game.AddLeader(id, LeaderType, out p);
            position = new Vector();
            position.X = p.X;
            position.Y = p.Y;
            position.Z = p.Z;
            AddLog("adding leader with id: " + id);
            
        }

        public void AddOfficer(int id, UserTypes type, Vector position)
        {
            game.AddOfficer(id, type, position);
        }

        private void AddLog(string l)
        {
        }

        internal void SendClientReadyChange(bool b_ready)
        {
            clientEngine.ChangePlayerReadyState(b_ready);
        }

        public void AddCustomObject(int id, CustomObject.ObjectTypes type, Vector position, Vector rotation, int parentID)
        {
            game.AddCustomObject(id, type, VectorToVector3D(position), VectorToVector3D(rotation), parentID);
        }
        public void AddCustomObject(int id, CustomObject.ObjectTypes type, Vector position, Vector rotation)
        {
            game.AddCustomObject(id, type, VectorToVector3D(position), VectorToVector3D(rotation), -1);
        }


        public void OpenDoor(int id, bool open)
        {
            game.OpenDoor(id, open);
        }

        public void OpenCloseDoor(int id)
        {
            // Does nothing while this player's type is Undefined.
            if (playerType == UserTypes.Undefined) return;
            clientEngine.OpenCloseDoor(id);
        }

        #endregion

        #region Math Methods
        public Vector3D VectorToVector3D(Vector position)
        {
            // Narrowing to float loses precision on large or very precise coordinates.
            return new Vector3D((float)position.X, (float)position.Y, (float)position.Z);
        }

        public Vector Vector3DToVector(Vector3D v)
        {
            return new Vector(v.X, v.Y, v.Z);
        }
        #endregion

        internal void SendBreakDoor(int id)
        {
            if (playerType == UserTypes.Facilitator)
            {
            }
            else if (playerType == UserTypes.Undefined)
            {
            }
        }

        public void BreakDoor(int id)
        {
            game.BreakDoor(id);
        }

        public bool IsMoving
        {
            // Reads game directly, so it throws before BeginGame.
            get { return game.Moving; }
        }

        internal void MarkWaypoint(Vector3D position)
        {
            AddLog("awaiting sarı action"); 
        }

        public void PutWaypointMark(Vector position)
        {
            game.AddWaypointObject(VectorToVector3D( position));
        }

        public int GetSelectedObjectID()
        {
            return game.GetSelectedObjectID();
        }

        internal void SendTestKey(string p)
        {
            // Only the "J" key is mapped; it orders the squad to stop through the client engine.
            if (p == "J")
            {
                clientEngine.OrderSquadToStop();
                
            }
        }

        private List<WayPoint> GetWaypoints()
        {
            // Returns null until the game view exists.
            if (game != null)
                return game.GetWaypoints();
            else
                return null;
        }
        public void ExplodeBomb(int bombID)
        {
            if (game == null) return;
            game.ExplodeBomb(bombID);
        }
        public void IncreaseExplosion(int bombID)
        {
            if (game == null) return;
            game.IncreaseExplosion(bombID);
        }

        public List<CustomObject> GetObjectsData()
        {
            if (game == null)
                return null;
            else
                return game.GetObjectsData();
        }
    

        public void DefuseBomb(int bombID)
        {
            if (game == null) return;
            game.DefuseBomb(bombID);

        }

        #region Movement Methods 
        internal void SendMoveOrder(int objectID, UserTypes type)
        {
            if (clientEngine == null) return;
            // Only the Undefined type sends a move order.
            if (type == UserTypes.Undefined)
            {
                clientEngine.OrderSquadToMoveToObject(objectID);

            }
            else
            {
            }
        }
        #endregion

        public void Dispose()
        {
            device.Dispose();
        }

        public void Deneme_BlinkObject(int objeID)
        {
            game.Deneme_BlinkObject(objeID);
        }

        public void Deneme_UnblinkObject(int objeID)
        {
            game.Deneme_UnblinkObject(objeID);
        }

        internal void OrderSquadInteraction(int objectID , UserTypes type)
        {
            // IDs in the door or bomb ranges get a targeted interaction. Undefined goes through
            // the client, and any other type goes through the host with that role. Other IDs order
            // an untargeted interaction, and only for Undefined; every other case does nothing.
            if ( (objectID <= MapIDs.DoorMaxID && objectID >= MapIDs.DoorMinID) || (objectID <= MapIDs.BombMaxID && objectID >= MapIDs.BombMinID))
            {
                if (type == UserTypes.Undefined)
                {
                    AddLog("Order interaction");
                    clientEngine.OrderSquadToInteractWithObject(objectID);
                    return;
                }

                hostEngine.OrderSquadToInteractWithObject(type, objectID);
                return;

            }

            if (type == UserTypes.Undefined)
            {
                AddLog("order interaction" );
                clientEngine.OrderSquadToInteractWithObject();
                return;

            }

        }

        public int AddFire(Vector center, int areaLevel, int densityLevel, int rotation)
        {
            if (game == null) return -1;
            return -1;
        }

        public void AddFire(int id, Vector center, int areaLevel, int densityLevel, int rotation)
        {
            game.AddFire(id, VectorToVector3D(center), areaLevel , densityLevel, rotation);
        }

        internal void RestartStartInterface(int width, int height)
        {
            // The old device is closed before Options change, and a new device is built from them
            // afterward.
            device.CloseDevice();
            Options.ScreenHeight = height;
            Options.ScreenWidth = width;
            // A width of -1 means full screen at 1280x800. Any other width opens a window of the
            // given size.
            if (width == -1) {
                Options.IsWindowed = false;
                Options.ScreenHeight = 800;
                Options.ScreenWidth = 1280;}
            else
                Options.IsWindowed = true;

            device = new IrrlichtDevice(Options.DriverType, new Dimension2D(Options.ScreenWidth, Options.ScreenHeight),
                Options.ColorDepth, !Options.IsWindowed, Options.StencilBufferOn, Options.SynchronizingFrameRate);
            // The ratios and the start screen are rebuilt for the new size, and one Run call
            // processes the new device's first frame.
            RecalculateScreenRatios();
            startInt = new StartInterface(this);

            device.Run();
                
        }

        internal void SendAddFire(int id, Vector3D center, int area , int density,int rotation)
        {
            // Only the area, cast to FireRatios, reaches the host engine along with the id and
            // center.
            hostEngine.AddFire(id, new Vector(center), (Engine.CustomObject.FireRatios)area);
        }

        public void IncreaseFireDensity(int id)
        {
            // These fire methods and the ones below call game without a null check, so they
            // require a started game view.
            game.IncreaseFireDensity(id);
        }
        public void DecreaseFireDensity(int id)
        {
            game.DecreaseFireDensity(id);
        }

        public void IncreaseFireSize(int id)
        {
            game.IncreaseFireSize(id);
        }
        public void DecreaseFireSize(int id)
        {
            game.DecreaseFireSize(id);
        }

        public void ChangeFire(int id, int area, int dens)
        {
            game.ChangeFire(id, area, dens);
        }

        public void CheatRescue(int id)
        {
            game.CheatRescue(id);
        }
    }
}
