/*
 * Drives the 3D view of a rescue simulation on the Irrlicht engine, for the facilitator and for
 * the trainee roles alike. The constructor sets up the device, the FPS camera and the GUI font.
 * LoadMap then walks the root children of a loaded scene and sorts them by ID range into doors,
 * bombs, explosions, NPCs, officers, leaders, boxes and waypoints, feeding each solid mesh into
 * one meta triangle selector that a collision animator on the camera uses. Run is called once per
 * frame to tick the panel, animate doors, show triggered explosions, send the camera pose when it
 * changed, then draw and pick. OnEvent turns keys, clicks and panel buttons into scene changes or
 * calls on module, while UpdatePosition, OpenDoor, ExplodeBomb and the fire methods apply changes
 * coming from outside; scene nodes are found by ID through the nodes dictionary filled once in
 * LoadMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Irrlicht;
using Irrlicht.Video;
using Irrlicht.Scene;
using Irrlicht.Core;
using Irrlicht.GUI;
using Rescue.Engine.Map;
using Rescue.Engine;

namespace Rescue.Graphics
{
    /// <summary>
    /// Registered as the device's event receiver in the constructor, so Irrlicht calls OnEvent for
    /// every key, mouse and GUI event while the device runs.
    /// </summary>
    class GameGraphics : IEventReceiver
    {

        bool UpdateIgnore = false;
        /// <summary>
        /// Set when the facilitator clicks the add-fire button and cleared when Return places the
        /// fire; Return places nothing while it is false.
        /// </summary>
        bool PlacingFire = false;
        IrrlichtDevice device;
        IGUIEnvironment gui;
        public IVideoDriver video;
        public ISceneManager scene;
        ITriangleSelector mapTriangles = null;
        /// <summary>
        /// Collects every collision triangle selector. Each collision animator on the camera is
        /// built over this one meta selector, so adding or removing a selector takes effect once
        /// the animator is rebuilt.
        /// </summary>
        IMetaTriangleSelector worldTriangle = null;

        /// <summary>
        /// Light created at the origin in the constructor; SetSelector moves it 10 units above the
        /// picked node.
        /// </summary>
        private ISceneNode omni;

        #region Nodes
        /// <summary>
        /// Records for the three squad leaders, filled in LoadMap from nodes with the leader IDs.
        /// They stay null if the scene has no such node, which is why UpdatePosition and
        /// GetObjectsData check them.
        /// </summary>
        CustomObject policeNode = null;
        CustomObject bomberNode = null;
        CustomObject firemanNode = null;
        #endregion

        /// <summary>
        /// Set by Pause and Resume and read by Run each frame.
        /// </summary>
        bool GamePaused = false;

        public ICameraSceneNode cam { private set; get; }

        /// <summary>
        /// True only while Shift is held. In that state the cursor is shown, camera input is off
        /// and RunPickingTest tracks the object under the cursor.
        /// </summary>
        bool MouseEnabled = false;

        /// <summary>
        /// Whether each role has a connected player. They are set from isPlayerOnline indexes 0, 1
        /// and 2 before LoadMap, which hides officers and leaders of absent roles, and
        /// GetObjectsData leaves those roles out.
        /// </summary>
        public bool policeOnline = false;
        public bool firemanOnline = false;
        public bool bomberOnline = false;

        /// <summary>
        /// Counter handing IDs to nodes created after LoadMap (selector, panel, waypoint marks,
        /// tracker cubes); each use post-increments it.
        /// </summary>
        int id = 0;
        /// <summary>
        /// ID of the node under the cursor from the last RunPickingTest, or -1 when nothing was
        /// hit; a left click copies it into selectedNodeID.
        /// </summary>
        int objectIDUnderMouse = -1;
        public int selectedNodeID = -1;
        /// <summary>
        /// Countdown decreased by Engine.Timer.DeltaTime in Run; when it drops below zero the
        /// selected node's wireframe highlight is removed. SetSelector restarts it at 0.30.
        /// </summary>
        float selectionAnimationTime = 2.00f;
        #region Animators
        /// <summary>
        /// The camera's current collision response animator, replaced whenever a selector is added
        /// or removed and set to null in free view mode.
        /// </summary>
        ISceneNodeAnimator MapCollisionAnimator;
        #endregion

        // NPC, Bomb Gruplari ve leader kamera mode
        Dictionary<int, ISceneNode> nodes;
        /// <summary>
        /// Filled in LoadMap from nodes in the waypoint ID range; GetWaypoints hands out this same
        /// list.
        /// </summary>
        List<WayPoint> Waypoints;
        List<Bomb> Bombs;
        /// <summary>
        /// Run shows the scene node of each explosion whose visible flag ExplodeBomb has set.
        /// </summary>
        List<Explosion> Explosions;  
        /// <summary>
        /// Set by the arrow keys and by mouse movement while camera input is on; Run clears it
        /// after sending a position update.
        /// </summary>
        public bool Moving { get; private set; }
        /// <summary>
        /// Relative base folder for media. LoadMap switches it to the map folder while it runs and
        /// restores it, so other methods see the base folder.
        /// </summary>
        string path = "..\\..\\";


        private IAnimatedMesh doorMesh = null;
        List<Door> doors = null;

        /// <summary>
        /// Officer records built in LoadMap from nodes in the officer ID range; the node name
        /// prefix (police, fire, bomber) decides their role.
        /// </summary>
        List<CustomObject> officers;

        /// <summary>
        /// A new fire's ID is derived from the current count, so IDs follow insertion order.
        /// </summary>
        List<Fire> Fires = null;

        /// <summary>
        /// Civilians read in LoadMap; CheatRescue removes entries so they drop out of
        /// GetObjectsData.
        /// </summary>
        List<NPC> Npcs = null;
        /// <summary>
        /// Created with zero vectors in the constructor; LoadMap copies position, rotation and
        /// scale from the scene node with ID 20000.
        /// </summary>
        CustomObject ambulance;

        /// <summary>
        /// Role of the local user. It decides which panel exists, which keys and GUI events are
        /// honoured, and which leader's position Run sends.
        /// </summary>
        UserTypes playerType;
        /// <summary>
        /// Marker mesh moved to the picked node by SetSelector; picking skips it.
        /// </summary>
        IAnimatedMeshSceneNode selectorNode;
        /// <summary>
        /// Facilitator-only labels for the camera position and the point under the view centre.
        /// They stay null for trainees, which the null checks in Run and ShowMouseCoords rely on.
        /// </summary>
        IGUIStaticText st_camCoord;
        IGUIStaticText st_mousePickCoord;
        /// <summary>
        /// Facilitator-only billboard that follows the point the camera looks at; its position is
        /// where Return places a new fire.
        /// </summary>
        IBillboardSceneNode bill;
        IGUIElement bt_SideBar;
        IGUIListBox lb_ViewMode;
        FViewMode ViewMode;
        Vector3D oldPosition;
        Vector3D oldRotation;
        IGUIElement bt_OrderPolice;
        IGUIElement bt_OrderFireman;
        IGUIElement bt_OrderBomber;
        /// <summary>
        /// Exactly one of rightpanel and clientpanel is created, chosen by playerType; the other
        /// stays null.
        /// </summary>
        FacilitatorPanel rightpanel;
        TraineePanel clientpanel;
        GraphicsManager module;

        /// <summary>
        /// isPlayerOnline must hold at least three entries, read as police, fireman and bomber.
        /// hostEngine reaches only the facilitator panel and clientEngine only the trainee panel.
        /// </summary>
        public GameGraphics(UserTypes pType, GraphicsManager m, bool[] isPlayerOnline, Rescue.Engine.IHostUserInterface hostEngine, Rescue.Engine.IClientUserInterface clientEngine)
        {
            AddLog("Beginning Initialization..");
            Moving = false;
            module = m;
            playerType = pType;
            device = m.device;
            device.WindowCaption = "-RESCUE-";

            // From here on Irrlicht routes all input to OnEvent.
            device.EventReceiver = this;
            gui = device.GUIEnvironment;
            video = device.VideoDriver;
            scene = device.SceneManager;
            // These flags must be set before LoadMap, which reads them to hide absent roles.
            policeOnline = isPlayerOnline[0];
            firemanOnline = isPlayerOnline[1];
            bomberOnline = isPlayerOnline[2];
            nodes = new Dictionary<int, ISceneNode>();

            // The meta selector and the camera must exist before LoadMap. Every
            // AddCollisionTriangle call there adds to this selector and rebuilds the camera's
            // collision animator, and it returns early if the selector is null.
            worldTriangle = scene.CreateMetaTriangleSelector();
            Waypoints = new List<WayPoint>();

            Bombs = new List<Bomb>();
            Explosions = new List<Explosion>();
            doors = new List<Door>();
            officers = new List<CustomObject>();
            Fires = new List<Fire>();
            Npcs = new List<NPC>();
            
            ambulance = new CustomObject("amb", CustomObject.ObjectTypes.Vehicle, new Vector(), new Vector(), new Vector(), true, true);

            // FPS camera. Collision animators attached later make it collide with the map and fall
            // under Options.GravityPerSecond.
            cam = device.SceneManager.AddCameraSceneNodeFPS(null, Options.CameraRotateSpeed,Options.CameraMoveSpeed, -100);
            cam.AspectRatio = Options.ScreenWidth / Options.ScreenHeight;
            cam.AutomaticCulling = true;
            cam.NearValue = 0.001f;
            cam.Position = Engine.Options.StartPosition;

            // Baseline for IsPosOrRotChanged, so Run sends the first update only after the camera
            // moves away from the start pose.
            oldPosition = cam.Position;
            oldRotation = cam.Rotation;

            
            // The cursor is hidden and camera input is on by default; holding Shift switches to
            // mouse mode in OnEvent.
            device.CursorControl.Visible = false;
            cam.Visible = false;

            gui.Skin.Font = gui.GetFont(path+"media\\fonts\\verdana_10_alpha\\verdana_10_alpha.xml");
            // LoadMap fills the nodes dictionary, so every node created after this line is unknown
            // to GetChildNodeByID.
            LoadMap();
            AddTestFires();

            // Light with radius 209 at the origin, later moved over the picked node by
            // SetSelector.
            omni = scene.AddLightSceneNode(null, new Vector3D(0, 0, 0), new Colorf(1.0f, 1.0f, 1.0f, 0.2f), 209.0f);
            // Created after LoadMap, so it is not in the nodes dictionary; it takes the next value
            // of id.
            selectorNode = scene.AddAnimatedMeshSceneNode(scene.GetMesh(path+"media\\models\\selector.X"), null, id++);
            selectorNode.Visible = false;

            if (playerType == UserTypes.Facilitator)
            {
                st_mousePickCoord = gui.AddStaticText("none", new Rect(m.WResized(10), m.HResized(70), m.WResized(380), m.HResized(100)), false);
                st_camCoord = gui.AddStaticText(cam.Position.ToStr(), new Rect(m.WResized(10), m.HResized(20), m.WResized(380), m.HResized(50)), false);
                // The billboard gets the fixed ID 70 rather than a value from id. RunPickingTest
                // compares against bill.ID so the billboard is never picked.
                bill = scene.AddBillboardSceneNode(null, new Dimension2Df(20, 20), new Vector3D(), 70);
                bill.SetMaterialType(MaterialType.TransparentAddColor);
                bill.SetMaterialTexture(0, video.GetTexture(path + "media\\pictures\\particle.bmp"));
                bill.SetMaterialFlag(MaterialFlag.Lighting, false);
                // Drawn without depth testing, so the marker stays visible through walls.
                bill.SetMaterialFlag(MaterialFlag.ZBuffer, false);
                bill.Scale = new Vector3D(0.4f, 0.4f, 0.4f);
                // Hidden until fire placement starts.
                bill.Visible = false;

            }

            // The facilitator gets the host-side panel and every other role gets the trainee
            // panel. Run and OnEvent dereference whichever panel matches playerType.
            if (playerType == UserTypes.Facilitator)
                rightpanel = new FacilitatorPanel(video, m, gui, id++, hostEngine, this);
            else
                clientpanel = new TraineePanel(video, m, gui, id++, clientEngine, this, playerType);

           

            AddLog("Initialized");
        }

        /// <summary>
        /// Base overload: every other AddFire ends here and appends a Fire that receives this
        /// object.
        /// </summary>
        public void AddFire(int ID,Vector3D point, int areaLevel, int densityLevel, float rotation)
        {
            Fires.Add(new Fire(ID, point,areaLevel,densityLevel, rotation, this));
        }
        /// <summary>
        /// Gives the new fire the ID FireMinID + current count; with three fires listed it gets
        /// FireMinID + 3. The Return handler sends this same ID with SendAddFire.
        /// </summary>
        public int AddFire(Vector3D point, int areaLevel, int densityLevel, float rotation)
        {
            int newID = MapIDs.FireMinID + Fires.Count;
            AddFire(newID, point, areaLevel, densityLevel, rotation);
            return newID;
        }
        private void AddFire(int ID,Vector3D point, int areaLevel, int densityLevel)
        {
            AddFire(MapIDs.FireMinID + Fires.Count, point, areaLevel, densityLevel, 0);
            
        }
        /// <summary>
        /// Places the fire with rotation 0.
        /// </summary>
        public void AddFire(Vector3D point, int areaLevel, int densityLevel)
        {
            AddFire(point, areaLevel, densityLevel, 0);
        }
        /// <summary>
        /// Applies to every fire with this ID, and an unknown ID changes nothing. The size and
        /// density methods below follow the same pattern.
        /// </summary>
        public void IncreaseFireDensity(int id)
        {
            foreach (Fire f in Fires)
            {
                if (f.ID == id)
                {
                    f.IncreaseDensity();
                }
            }
        }
        public void DecreaseFireDensity(int id)
        {
            foreach (Fire f in Fires)
            {
                if (f.ID == id)
                {
                    f.DecreaseDensity();
                }
            }
        }
        public void IncreaseFireSize(int id)
        {
            foreach (Fire f in Fires)
            {
                if (f.ID == id)
                {
                    f.IncreaseSize();
                }
            }
        }
        public void DecreaseFireSize(int id)
        {
            foreach (Fire f in Fires)
            {
                if (f.ID == id)
                {
                    f.DecreaseSize();
                }
            }
        }
        /// <summary>
        /// Sets the size to a and the density to d, in that order, on every fire with the ID.
        /// </summary>
        public void ChangeFire(int id, int a, int d)
        {
            foreach (Fire f in Fires)
            {
                if (f.ID == id)
                {
                    f.ChangeSize(a);
                    f.ChangeDensity(d);
                }
            }
        }
        private void AddTestFires()
        {
        }

        /// <summary>
        /// Compares position X, Y, Z and yaw exactly. A change in pitch or roll alone does not
        /// count, so looking up or down sends no update.
        /// </summary>
        private bool IsPosOrRotChanged()
        {
            if (cam.Position.X != oldPosition.X || cam.Position.Y != oldPosition.Y || cam.Position.Z != oldPosition.Z 
                || cam.Rotation.Y != oldRotation.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds frame 0 of the map mesh to the meta selector and attaches a collision animator to
        /// the camera; does nothing when mapNode is null. Unlike AddCollisionTriangle, it does not
        /// remove the camera's existing animators first.
        /// </summary>
        private void SetMapCollision(ISceneNode mapNode, IAnimatedMesh mapMesh)
        {
            // ------------------- harita
            if (mapNode != null)
            {
                mapTriangles = scene.CreateTriangleSelector(mapMesh.GetMesh(0), mapNode);
                worldTriangle.AddTriangleSelector(mapTriangles);
                MapCollisionAnimator = scene.CreateCollisionResponseAnimator(worldTriangle, cam,
                          Options.EllipsoidRadius, Options.GravityPerSecond, Options.EllipsoidTranslation, Options.SlidingValue);
                cam.AddAnimator(MapCollisionAnimator);
            }
        }

        /// <summary>
        /// Three coloured lights, red, green and blue by their Colorf values, each follow a looping
        /// spline over the same four corners at height 390. Each light carries an unlit additive
        /// billboard as a child so it can be seen.
        /// </summary>
        private void AddAnimatedLights()
        {
            AddLog("Adding Disco Lights..");
            ISceneNode spotLightA = scene.AddLightSceneNode(null, new Vector3D(0, 0, 0), new Colorf(1f, 0f, 0f, 0.3f), Options.LightIntensity);
                // The corners in order are P0 (510, 1125), P1 (-600, 1125), P2 (-600, 555) and P3
                // (510, 555) in X and Z.
                Vector3D[] points = 
                {
                    new Vector3D(510, 390f, 1125),
					new Vector3D(-600, 390, 1125),
                    new Vector3D(-600, 390f, 555),
					new Vector3D(510, 390f, 555)
                };
            // The values after the points are speed 0.3 and tightness 0.5, shared by all three
            // lights.
            ISceneNodeAnimator anim = scene.CreateFollowSplineAnimator(0, points, 0.3f, 0.5f);
            spotLightA.AddAnimator(anim);
            ISceneNode spotlightBillboardA = scene.AddBillboardSceneNode(spotLightA, new Dimension2Df(50, 50), new Vector3D());
            spotlightBillboardA.SetMaterialFlag(MaterialFlag.Lighting, false);
            spotlightBillboardA.SetMaterialType(MaterialType.TransparentAddColor);
            spotlightBillboardA.SetMaterialTexture(0, video.GetTexture(path+"media\\Pictures\\particlewhite.bmp"));

            ISceneNode spotLightB = scene.AddLightSceneNode(null, new Vector3D(0, 0, 0), new Colorf(0f, 1f, 0f, 0.3f), Options.LightIntensity);
            Vector3D[] points2 = 
                {
                    new Vector3D(510, 390f, 1125),
					new Vector3D(-600, 390, 1125),
                    new Vector3D(-600, 390f, 555),
					new Vector3D(510, 390f, 555)
                };
            // points2 becomes P3, P2, P1, P0: the same loop walked in reverse, so the green light
            // circles against the red one.
            points2[2] = points[1];
            points2[3] = points[0];
            points2[1] = points[2];
            points2[0] = points[3];
            ISceneNodeAnimator anim2 = scene.CreateFollowSplineAnimator(0, points2, 0.3f, 0.5f);
            spotLightB.AddAnimator(anim2);
            ISceneNode spotlightBillboardB = scene.AddBillboardSceneNode(spotLightB, new Dimension2Df(50, 50), new Vector3D());
            spotlightBillboardB.SetMaterialFlag(MaterialFlag.Lighting, false);
            spotlightBillboardB.SetMaterialType(MaterialType.TransparentAddColor);
            spotlightBillboardB.SetMaterialTexture(0, video.GetTexture(path+"media\\Pictures\\particlewhite.bmp"));

            ISceneNode spotLightC = scene.AddLightSceneNode(null, new Vector3D(0,0,0), new Colorf(0f, 0f, 1f, 0.3f), Options.LightIntensity);
            Vector3D[] points3 = 
                {
                    new Vector3D(510, 390f, 1125),
					new Vector3D(-600, 390, 1125),
                    new Vector3D(-600, 390f, 555),
					new Vector3D(510, 390f, 555)
                };
            // points3 becomes P3, P0, P1, P2: the red light's direction starting one corner
            // earlier, so blue and red stay a corner apart.
            points3[1] = points[0];
            points3[2] = points[1];
            points3[3] = points[2];
            points3[0] = points[3];
            ISceneNodeAnimator anim3 = scene.CreateFollowSplineAnimator(0, points3, 0.3f, 0.5f);
            spotLightC.AddAnimator(anim3);
            ISceneNode spotlightBillboardC = scene.AddBillboardSceneNode(spotLightC, new Dimension2Df(50, 50), new Vector3D());
            spotlightBillboardC.SetMaterialFlag(MaterialFlag.Lighting, false);
            spotlightBillboardC.SetMaterialType(MaterialType.TransparentAddColor);
            spotlightBillboardC.SetMaterialTexture(0, video.GetTexture(path+"media\\pictures\\particlewhite.bmp"));

        }

        /// <summary>
        /// Returns the live list, not a copy. When DrawWaypointTrackers is on, each call also adds
        /// a fresh set of unit cubes, one per neighbour link, each flying in a loop from 5 units
        /// below the waypoint to 5 units below the neighbour in 5000 ms.
        /// </summary>
        public List<WayPoint> GetWaypoints()
        {
            if (Options.DrawWaypointTrackers)
            {
                for (int i = 0; i < Waypoints.Count; i++)
                {
                    // Waypoints with IDs 1038 to 1062 inclusive get no trackers.
                    if (!(Waypoints[i].ID > 1037 && Waypoints[i].ID < 1063))
                    {
                        for (int j = 0; j < Waypoints[i].Neighbours.Count; j++)
                        {
                            ISceneNode node = scene.AddCubeSceneNode(1.0f, null, id++, module.VectorToVector3D(Waypoints[i].Point - new Vector(0, 5, 0)));
                            int from = Waypoints[i].ID;
                            int to = Waypoints[i].Neighbours[j].ID;
                            Console.WriteLine("animating box from " + from + " to " + to);
                            double dist_Miliseconds = 5000;
                            ISceneNodeAnimator animator = scene.CreateFlyStraightAnimator(node.Position, 
                                module.VectorToVector3D(Waypoints[i].Neighbours[j].Point) - new Vector3D(0, 5, 0),
                                (int)dist_Miliseconds, true);                            
                            node.AddAnimator(animator);
                        }
                    }
                }
            }
            return Waypoints;
        }

        /// <summary>
        /// Loads mall.irr from the map folder and classifies every direct child of the scene root
        /// by its ID. The checks are separate ifs, not else-ifs, so a node whose ID falls in
        /// several ranges gets every matching treatment. Collision meshes are reloaded by file name
        /// and wrapped in octree selectors over the node's transform.
        /// </summary>
        private void LoadMap()
        {
            // path points to the map folder for the whole method, so path + file names the map
            // folder, while the NPC mesh comes from modeldir.
            string basePath = path;
            path = basePath + "media\\maps\\mall\\";
            string modeldir = basePath + "media\\models\\";
            AddLog("Loading Map..");
            device.FileSystem.AddZipFileArchive(path);
            IAnimatedMesh mapMesh = null;
            scene.LoadScene(path+"mall.irr");
		    ISceneNode mapNode = null;
		    if (mapMesh != null)
                mapNode = device.SceneManager.AddOctTreeSceneNode(mapMesh, null, 0);
            ISceneNode root = scene.RootSceneNode;

            // add nodes to dictionary
            for (int i = 0; i < root.Children.Count(); i++)
            {
                // A second node with an ID already in the dictionary makes Add throw. The catch
                // drops it, so the first node with each ID wins and is the one GetChildNodeByID
                // returns.
                try
                {
                    nodes.Add(root.Children[i].ID, root.Children[i]);
                }
                catch (Exception)
                {
                }
                // mapNode is reused as the current child for the rest of the loop body.
                mapNode = root.Children[i];

                // add objects
                if (mapNode.ID == 20000)
                {
                    ambulance.Position = module.Vector3DToVector(mapNode.Position);
                    ambulance.Rotation = module.Vector3DToVector(mapNode.Rotation);
                    ambulance.Scale = module.Vector3DToVector(mapNode.Scale);


                    // The ambulance collision mesh is read from the map folder, not from modeldir.
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "ambulance.3DS").GetMesh(0), root.Children[i], 10));
                }
                if (mapNode.ID ==  MapIDs.ZeminID)
                {
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "zemin.3ds").GetMesh(0), root.Children[i], 10));

                }
                if (root.Children[i].ID == MapIDs.AltKatID)
                {
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "altkat.3ds").GetMesh(0), root.Children[i], 10));

                }
                if (root.Children[i].ID == MapIDs.UstKatID)
                {
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "ustkat.3ds").GetMesh(0), root.Children[i], 10));
                }
                if (root.Children[i].ID == MapIDs.CatiID)
                {
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "cati.3ds").GetMesh(0), root.Children[i], 10));
                }


                // NPC records keep the node's Irrlicht position and rotation; GetObjectsData
                // converts them.
                if (mapNode.ID <= MapIDs.NpcMaxID && mapNode.ID >= MapIDs.NpcMinID)
                {
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(modeldir + "npc.3ds").GetMesh(0), mapNode, 10));
                    Npcs.Add(new NPC(mapNode.ID, mapNode.Position, mapNode.Rotation));
                }

                // The door's collision selector is built from the door's own mesh, taken from
                // doors[doors.Count - 1], which is the entry just added.
                if (root.Children[i].ID >= MapIDs.DoorMinID && root.Children[i].ID <= MapIDs.DoorMaxID)
                {
                    doors.Add(new Door(this, scene, root.Children[i], root.Children[i].ID, root.Children[i].Position,
                        root.Children[i].Rotation, root.Children[i].Scale));
                    AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(doors[doors.Count - 1].GetMesh(0), mapNode, 10));
                }
                // An opener node with ID D + 50 gives door D its open position, so door D must
                // already be listed when its opener is reached in child order.
                if (mapNode.ID >= MapIDs.DoorOpenerMinID && mapNode.ID <= MapIDs.DoorOpenerMaxID)
                {
                    GetDoorByID(mapNode.ID - 50).openPosition = mapNode.Position;
                }

                if (root.Children[i].ID >= MapIDs.BombMinID && root.Children[i].ID <= MapIDs.BombMaxID)
                {
                    Bombs.Add(new Bomb(root.Children[i].Position, root.Children[i].Scale, root.Children[i].ID));
                }

                if (mapNode.ID <= MapIDs.ExplosionMaxID && mapNode.ID >= MapIDs.ExplosionMinID)
                {
                    // Explosion records get the node ID minus 51 as their first constructor
                    // argument. Run later finds the node through explosionID, and ExplodeBomb
                    // matches on bombID.
                    Explosions.Add(new Explosion(mapNode.ID-51, mapNode.Position, mapNode.Scale));
                }

                if (mapNode.ID <= MapIDs.OfficerMaxID && mapNode.ID >= MapIDs.OfficerMinID)
                {
                    officers.Add(new CustomObject(mapNode.Name, CustomObject.ObjectTypes.Officer, module.Vector3DToVector(mapNode.Position),
                        module.Vector3DToVector(mapNode.Rotation), module.Vector3DToVector(mapNode.Scale), true,false));
                    // The ID is set after construction because the constructor takes none.
                    officers[officers.Count - 1].ID = mapNode.ID;

                    // Officers of an offline role are hidden in the scene and in their record
                    // alike; the role comes only from the name prefix.
                    if ((mapNode.Name.StartsWith("fire") && !firemanOnline) ||
                        (mapNode.Name.StartsWith("police") && !policeOnline) ||
                        (mapNode.Name.StartsWith("bomber") && !bomberOnline))
                    {
                        mapNode.Visible = false;
                        officers[officers.Count - 1].IsVisible = false;
                    }
                }
                if (mapNode.ID == MapIDs.PoliceLeaderID)
                {
                    // The leader record copies the node's transform as engine vectors, and
                    // UpdatePosition keeps it in step with later updates.
                    policeNode = new CustomObject(mapNode.Name, CustomObject.ObjectTypes.Character, module.Vector3DToVector(mapNode.Position),
                        module.Vector3DToVector(mapNode.Rotation), module.Vector3DToVector(mapNode.Scale), true, false);
                    policeNode.ID = mapNode.ID;
                    if (!policeOnline || playerType == UserTypes.Policeman) // hide own players in client side
                    {
                        mapNode.Visible = false;
                        policeNode.IsVisible = false;
                    }
                }
                if (mapNode.ID == MapIDs.FiremanLeaderID)
                {
                    firemanNode = new CustomObject(mapNode.Name, CustomObject.ObjectTypes.Character, module.Vector3DToVector(mapNode.Position),
                        module.Vector3DToVector(mapNode.Rotation), module.Vector3DToVector(mapNode.Scale), true, false);
                    firemanNode.ID = mapNode.ID;
                    if (!firemanOnline || playerType == UserTypes.Fireman)// hide own players in client side
                    {
                        mapNode.Visible = false;
                        firemanNode.IsVisible = false;
                    }
                }
                if (mapNode.ID == MapIDs.BombermanLeaderID)
                {
                    bomberNode = new CustomObject(mapNode.Name, CustomObject.ObjectTypes.Character, module.Vector3DToVector(mapNode.Position),
                        module.Vector3DToVector(mapNode.Rotation), module.Vector3DToVector(mapNode.Scale), true, false);
                    bomberNode.ID = mapNode.ID;
                    if (!bomberOnline || playerType == UserTypes.Bomberman)// hide own players in client side
                    {
                        mapNode.Visible = false;
                        bomberNode.IsVisible = false;
                    }
                }

                // Only the names box1 to box4 and boxpile1 get collision. Other nodes in the box
                // range are still in the dictionary but are not solid.
                if (mapNode.ID >= MapIDs.BoxMinID && mapNode.ID <= MapIDs.BoxMaxID)// boxes
                {
                    if (mapNode.Name == "box1")
                    {
                        AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "box1.3ds").GetMesh(0), mapNode, 10));
                    }
                    else if (mapNode.Name == "box2")
                    {
                        AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "box2.3ds").GetMesh(0), mapNode, 10));
                    }
                    else if (mapNode.Name == "box3")
                    {
                        AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "box3.3ds").GetMesh(0), mapNode, 10));
                    }
                    else if (mapNode.Name == "box4")
                    {
                        AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "box4.3ds").GetMesh(0), mapNode, 10));
                    }
                    else if (mapNode.Name == "boxpile1")
                    {
                        AddCollisionTriangle(scene.CreateOctTreeTriangleSelector(scene.GetMesh(path + "boxpile1.3ds").GetMesh(0), mapNode, 10));
                    }
                }

                // add waypoints
                if (root.Children[i].ID <= MapIDs.WaypointMaxID && root.Children[i].ID >= MapIDs.WaypointMinID)
                {
                    mapNode = root.Children[i];
                    WayPoint wp = new WayPoint(mapNode.ID, module.Vector3DToVector(mapNode.Position));

                    string name = mapNode.Name;
                    // The name is split on underscores. Each four-character piece is parsed as a
                    // neighbour ID, and any other piece loses its first character and the rest
                    // becomes ObjectID, the last such piece winning. For 1001_1002_o77 the
                    // neighbours are 1001 and 1002 and ObjectID is 77; a piece left non-numeric
                    // makes int.Parse throw.
                    string[] k = name.Split(new char[] { '_' });
                    for (int j = 0; j < k.Count(); j++)
                    {
                        if (k[j].Length == 4)
                        {
                            wp.NeighboursIDs.Add(int.Parse(k[j]));
                        }
                        else
                        {
                            k[j] = k[j].Substring(1);
                            wp.ObjectID = int.Parse(k[j]);
                        }
                    }
                    // Waypoint nodes stay in the scene but are hidden unless DrawWaypointNodes is
                    // on.
                    if (!Options.DrawWaypointNodes) mapNode.Visible = false;
                    
                    Waypoints.Add(wp);
                }
            }
            // Restores the base folder so later path + "media\\..." lookups resolve again.
            path = basePath;
        }

        /// <summary>
        /// Linear search by GetID; returns null when no door matches.
        /// </summary>
        private Door GetDoorByID(int id)
        {
            foreach (Door d in doors)
            {
                if (d.GetID() == id) return d;
            }
            return null;
        }


        /// <summary>
        /// Returns null for an unknown ID instead of letting KeyNotFoundException escape, so
        /// callers get null for any node not registered in LoadMap.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted = true)]
        public ISceneNode GetChildNodeByID(int ID)
        {
            try
            {
                return nodes[ID];
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Applies a received pose to a scene node and, for a leader, to its record. Records store
        /// the raw position and take only the yaw. The node sits 8 units below the given position
        /// and leaders are raised 5 again, 3 below in all; Y 100 puts a node at 92 and a leader at
        /// 97.
        /// </summary>
        internal void UpdatePosition(int ID, Vector position, Vector rotation)
        {
            // nd is null for an ID not registered in LoadMap.
            ISceneNode nd = GetChildNodeByID(ID);

            if (bomberNode != null && ID == bomberNode.ID)
            {
                bomberNode.Position = position.Clone;
                bomberNode.Rotation = new Vector(bomberNode.Rotation.X, rotation.Y, bomberNode.Rotation.Z);
            }
            if (firemanNode != null && ID == firemanNode.ID)
            {
                firemanNode.Position = position.Clone;
                firemanNode.Rotation = new Vector(firemanNode.Rotation.X, rotation.Y, firemanNode.Rotation.Z);
            }
            if (policeNode != null && ID == policeNode.ID)
            {
                policeNode.Position = position.Clone;
                policeNode.Rotation = new Vector(policeNode.Rotation.X, rotation.Y, policeNode.Rotation.Z);
            }
            nd.Position = module.VectorToVector3D(position - new Vector(0, 8, 0));
            if (nd.ID == MapIDs.PoliceLeaderID || nd.ID == MapIDs.FiremanLeaderID || nd.ID == MapIDs.BombermanLeaderID)
                nd.Position = nd.Position + new Irrlicht.Core.Vector3D(0, 5, 0);
            // Only the yaw comes from the update, plus 180; the node keeps its own X and Z
            // rotation.
            nd.Rotation = new Vector3D(nd.Rotation.X, (float)rotation.Y+180, nd.Rotation.Z);

        }

        /// <summary>
        /// Runs one frame and does nothing while the window is inactive. The order is input mode
        /// and panel tick, highlight countdown, doors, labels, explosions, network update, drawing,
        /// then picking, whose result the next click uses.
        /// </summary>
        public void Run()
        {
            if (device.WindowActive)
            {
                if (GamePaused)
                {
                    device.CursorControl.Visible = true;
                    cam.InputReceiverEnabled = false;
                }
                else
                {
                    // While mouse mode is on (Shift held), the camera stays frozen and the cursor
                    // visible even after unpausing.
                    if (!MouseEnabled)
                    {
                        cam.InputReceiverEnabled = true;
                        device.CursorControl.Visible = false;
                    }

                    // update facilitatorpanel
                    if (rightpanel !=null) rightpanel.Tick();
                    if (clientpanel != null) clientpanel.Tick();
                }
#region Secim animasyonu
                // Decreased only while positive, so once it goes below zero the wireframe is
                // cleared a single time. From 0.30 with a DeltaTime of 0.016 per frame, that
                // happens on the 19th frame.
                if (selectionAnimationTime>0.00)
                {
                    selectionAnimationTime -= Engine.Timer.DeltaTime;
                    if (selectionAnimationTime < 0.00)
                    {
                        ISceneNode nd = GetChildNodeByID(selectedNodeID);
                        if (nd != null)
                        {
                            nd.SetMaterialFlag(MaterialFlag.Wireframe, false);
                        }
                    }
                }
#endregion
            
                // update doors
                for (int i = 0; i < doors.Count; i++)
                {
                    // Each door advances its own open or close animation every frame.
                    doors[i].CheckAnimation();
                }

                // update cams coords
                if (st_camCoord != null) st_camCoord.Text = cam.AbsolutePosition.ToStr();

                // check explosions
                for (int i = 0; i < Explosions.Count; i++)
                {
                    // Visible explosions are re-shown and rescaled from their record every frame,
                    // so a change made by IncreaseExplosion appears on the next frame.
                    if (Explosions[i].visible)
                    {
                        GetChildNodeByID(Explosions[i].explosionID).Visible = true;
                        GetChildNodeByID(Explosions[i].explosionID).Scale = Explosions[i].scale;
                    }
                }

                // Only trainees in normal mode send updates, and only when IsPosOrRotChanged. The
                // baseline moves to the current pose only after sending, so the next update needs
                // another change.
                if (IsPosOrRotChanged() && playerType != UserTypes.Facilitator && Program.Mode == Program.Modes.Normal)
                {
                    // The local role's leader record supplies the ID, and the camera position is
                    // sent unchanged.
                    if (playerType == UserTypes.Fireman)
                        module.SendPositionUpdate(firemanNode.ID, cam.Position-new Vector3D(0,0,0), cam.Rotation);
                    else if (playerType == UserTypes.Bomberman)
                        module.SendPositionUpdate(bomberNode.ID, cam.Position - new Vector3D(0, 0, 0), cam.Rotation);
                    else if (playerType == UserTypes.Policeman)
                        module.SendPositionUpdate(policeNode.ID, cam.Position - new Vector3D(0, 0, 0), cam.Rotation);
                    else
                        AddLog("update request for undefined user type!");

                    Moving = false;
                    oldPosition = cam.Position;
                    oldRotation = cam.Rotation;
                }

                // Any exception in drawing, panel updates or picking is caught and dropped, ending
                // that frame's work at the failing step.
                try
                {
                    // Clears the colour and depth buffers to opaque black. The panels draw their
                    // overlays after the scene and GUI, from a fresh GetObjectsData snapshot each
                    // frame.
                    video.BeginScene(true, true, new Irrlicht.Video.Color(255, 0, 0, 0));
                    scene.DrawAll();
                    gui.DrawAll();

                    if (playerType == UserTypes.Facilitator)
                    {
                        rightpanel.updateobjects(GetObjectsData());
                        rightpanel.drawsquads();
                    }
                    else
                    {
                        clientpanel.updateobjects(GetObjectsData());
                        clientpanel.drawgui();
                    }
                    video.EndScene();
                    // Both run after EndScene, so their results show up in the next frame.
                    ShowMouseCoords();
                    RunPickingTest();
                }
                catch (Exception)
                {
                }

                
            }

        }
        
        /// <summary>
        /// Linear search; returns null when no waypoint has the ID.
        /// </summary>
        private WayPoint GetWaypointByID(int ID)
        {
            for (int i = 0; i < Waypoints.Count; i++)
            {
                if (Waypoints[i].ID == ID) return Waypoints[i];
            }
            return null;
        }

        #region Facilitator Commands
        
        /// <summary>
        /// Works only for the facilitator, the one role with st_mousePickCoord. It casts a
        /// 1000-unit ray from the active camera along its view direction against worldTriangle, and
        /// on a hit shows the point and moves the billboard there. With no hit, the label and
        /// billboard keep their last values.
        /// </summary>
        private void ShowMouseCoords()
        {
            if (st_mousePickCoord == null) return;
            ICameraSceneNode c3dcam = device.SceneManager.ActiveCamera;
            Line3D ray = new Line3D();
            ray.start = c3dcam.Position;
            ray.end = ray.start + (c3dcam.Target - ray.start).Normalize()*1000.0f;
            // tracks the current intersection point with the level or a mesh
            Vector3D intersection;
            // used to show with triangle has been hit
            Triangle3D hitTriangle;
            if (device.SceneManager.SceneCollisionManager.GetCollisionPoint(ray,
                worldTriangle, out intersection, out hitTriangle))
            {
                st_mousePickCoord.Text = intersection.ToString();
                bill.Position = intersection;
            }
        }
        /// <summary>
        /// Runs only in mouse mode, and for the facilitator only while the cursor is left of
        /// WResized(1000). A hit on the selector or the billboard returns without touching
        /// objectIDUnderMouse; no hit resets it to -1.
        /// </summary>
        private void RunPickingTest()
        {
            if (!MouseEnabled) return;
            if (playerType == UserTypes.Facilitator)
            {
                if (device.CursorControl.Position.X < module.WResized(1000)) { } else return;
            }
            Line3D ray = new Line3D();
            ray.start = cam.Position;
            ray.end = ray.start + (cam.Target - ray.start).Normalize() * 1000.0f;
            // The node is chosen by bounding boxes under the screen cursor, not by the ray built
            // above.
            ISceneNode selectedNode =
                device.SceneManager.SceneCollisionManager.GetSceneNodeFromScreenCoordinatesBB(
                    device.CursorControl.Position);
            if (selectedNode != null)
            {
                if (selectedNode.ID == selectorNode.ID || (bill != null && selectedNode.ID == bill.ID)) return;

                if (selectedNode.ID!=objectIDUnderMouse)
                {                    
                        objectIDUnderMouse = selectedNode.ID; // found object
                }
            }
            else
            {
                objectIDUnderMouse = -1;
            }
        }

        /// <summary>
        /// Ignores null, and a node at the exact origin hides the selector. Any other node gets the
        /// selector moved to it, omni placed 10 units above it and a wireframe look, and the
        /// countdown restarts at 0.30 for Run to end the highlight. The scale factor is only
        /// logged.
        /// </summary>
        public void SetSelector(ISceneNode node)
        {
            if (node == null) return;
            Vector3D ap = node.Position;
            selectorNode.Position = ap;
            AddLog("" + selectedNodeID);
            if (ap == new Vector3D(0, 0, 0)) selectorNode.Visible = false;
            else
            {
                float scaleFactor;
                scaleFactor = (float)(node.BoundingBox.MinEdge.Length / selectorNode.BoundingBox.MaxEdge.Length);
                AddLog("scale factor: " + scaleFactor);


                omni.Position = node.Position + new Vector3D(0, 10, 0);
                node.SetMaterialFlag(MaterialFlag.Wireframe, true);
                selectionAnimationTime = 0.30f;
            }
            
        }
        #endregion

        /// <summary>
        /// True when the two points are less than 30 units apart.
        /// </summary>
        private bool Near(Irrlicht.Core.Vector3D v1, Irrlicht.Core.Vector3D v2)
        {
            double d = v1.GetDistanceFrom(v2);
            return d < 30;
        }

        /// <summary>
        /// Until Resume, Run shows the cursor and disables camera input every frame.
        /// </summary>
        internal void Pause()
        {
            AddLog("Paused");
            GamePaused = true;
        }

        internal void Resume()
        {
            AddLog("Resumed");
            GamePaused = false;
        }

        /// <summary>
        /// Always returns false, so Irrlicht keeps passing each event on to the GUI and the active
        /// camera. The early returns only stop further checks for that event.
        /// </summary>
        public bool OnEvent(Event e)
        {
            if (e.Type == EventType.KeyInput)
            {
                // Holding Shift swaps the FPS camera for a free cursor; releasing it swaps back.
                if (e.Key == KeyCode.Shift)
                {
                    if (e.KeyPressedDown)
                    {
                        MouseEnabled = true;
                        device.CursorControl.Visible = true;
                        cam.InputReceiverEnabled = false;
                    }
                    else
                    {
                        MouseEnabled = false;
                        device.CursorControl.Visible = false;
                        cam.InputReceiverEnabled = true;
                    }
                }
                // Each arrow key sets Moving while pressed, and releasing any one clears it even
                // if another arrow is still held.
                if (e.Key == KeyCode.Up)
                {
                    if (e.KeyPressedDown)
                    {
                        Moving = true;
                    }
                    else
                        Moving = false;
                }
                if (e.Key == KeyCode.Down)
                {
                    if (e.KeyPressedDown)
                    {
                        Moving = true;
                    }
                    else
                        Moving = false;
                }
                if (e.Key == KeyCode.Left)
                {
                    if (e.KeyPressedDown)
                    {
                        Moving = true;
                    }
                    else
                        Moving = false;
                }
                if (e.Key == KeyCode.Right)
                {
                    if (e.KeyPressedDown)
                    {
                        Moving = true;
                    }
                    else
                        Moving = false;
                }
                // Has no KeyPressedDown check, so it runs on press and release alike. The police
                // leader record is moved to StartPosition and sent as an update; its scene node is
                // not moved here.
                if (e.Key == KeyCode.KeyJ)// test key
                {
                    if (policeNode != null)
                    {
                        policeNode.Position = module.Vector3DToVector(Options.StartPosition);
                     module.SendPositionUpdate(policeNode.ID, module.VectorToVector3D(policeNode.Position),
                         module.VectorToVector3D(policeNode.Rotation));
                    }
                }
                // Trainees only: opens or closes the selected door when the camera is within
                // InteractionDistance of it.
                if (e.Key == KeyCode.KeyE)
                {
                    if (e.KeyPressedDown)
                    {
                        if (playerType == UserTypes.Facilitator) return false;
                        for (int i = 0; i < doors.Count; i++)
                        {
                            if (doors[i].GetID() == selectedNodeID)
                            {

                                if (Engine.Vector.Distance(module.Vector3DToVector(cam.Position), module.Vector3DToVector(doors[i].GetPosition())) < Options.InteractionDistance)
                                {
                                    AddLog("interact door " + doors[i].GetID());
                                    module.OpenCloseDoor(doors[i].GetID());
                                }
                            }
                        }
                    }
                }
                // Trainees only: sends a break request for every door within 150 units of the
                // camera, selected or not, so two doors in range give two requests.
                if (e.Key == KeyCode.KeyR)
                {
                    if (e.KeyPressedDown)
                    {
                        if (playerType == UserTypes.Facilitator) return false;
                        for (int i = 0; i < doors.Count; i++)
                        {
                            if (Engine.Vector.Distance(module.Vector3DToVector(cam.Position), module.Vector3DToVector(doors[i].GetPosition())) < 150)
                            {
                                AddLog("break door");
                                module.SendBreakDoor(doors[i].GetID());
                            }
                        }
                    }
                }
                // Any role: marks a waypoint 75 units below the camera through module and drops a
                // marker mesh at the same point.
                if (e.Key == KeyCode.KeyT && e.KeyPressedDown)
                {
                    module.MarkWaypoint(cam.Position - new Vector3D(0, 75, 0));
                    AddWaypointObject();
                }
                // Facilitator only: orders the police squad to interact with the selected object;
                // N and M do the same for the fireman and bomber squads.
                if (e.Key == KeyCode.KeyB && e.KeyPressedDown)// isbirligi - sadece police
                {
                    if (playerType != UserTypes.Facilitator)
                    {
                        AddLog("This is not a client side command");
                        return false;
                    }
                    module.OrderSquadInteraction(selectedNodeID, UserTypes.Policeman);
                    if (bt_OrderPolice != null) bt_OrderPolice.Enabled = false;
                }
                if (e.Key == KeyCode.KeyN && e.KeyPressedDown)// isbirligi - sadece fireman
                {
                    if (playerType != UserTypes.Facilitator) 
                    {
                        AddLog("This is not a client side command");
                        return false;
                    }
                    module.OrderSquadInteraction(selectedNodeID, UserTypes.Fireman);
                    if (bt_OrderFireman != null) bt_OrderFireman.Enabled = false;
                }
                if (e.Key == KeyCode.KeyM && e.KeyPressedDown)// isbirligi - sadece bomber
                {
                    if (playerType != UserTypes.Facilitator)
                    {
                        AddLog("This is not a client side command");
                        return false;
                    }
                    module.OrderSquadInteraction(selectedNodeID, UserTypes.Bomberman);
                    if (bt_OrderBomber != null) bt_OrderBomber.Enabled = false;
                }
                
                // Trainees only: a selected door is tried first, then a selected bomb. The first
                // match sends a move order and stops, and any other selection sends nothing.
                if (e.Key == KeyCode.KeyQ && e.KeyPressedDown)// kapiya gel
                {
                    if (playerType == UserTypes.Facilitator) return false;
                    for (int i = 0; i < doors.Count; i++)
                    {
                        if (doors[i].GetID() == selectedNodeID)
                        {
                            AddLog("come to door " + doors[i].GetID());
                            module.SendMoveOrder(doors[i].GetID(), UserTypes.Undefined);
                            return false;
                        }
                    }
                    // bomba sec
                    for (int i2 = 0; i2 < Bombs.Count; i2++)
                    {
                        if (Bombs[i2].ID == selectedNodeID)
                        {
                            AddLog("come to bomb " + selectedNodeID);
                            module.SendMoveOrder(selectedNodeID, UserTypes.Undefined);
                            return false;
                        }
                    }
                }
                // Trainees only: asks for a squad interaction with the selected object, leaving
                // the squad type Undefined.
                if (e.Key == KeyCode.KeyZ && e.KeyPressedDown)
                {
                    if (playerType == UserTypes.Facilitator)
                    {
                        AddLog("This is a client side command");
                        return false;
                    }

                    AddLog("Ordering squad interaction..");
                    module.OrderSquadInteraction(selectedNodeID, UserTypes.Undefined);
                }
                // Facilitator only: keys 1, 2 and 3 toggle the ground floor nodes, the upper floor
                // nodes and the roof.
                if (e.Key == KeyCode.Key1 && e.KeyPressedDown)// fpanel
                {
                    if (playerType == UserTypes.Facilitator)
                    {
                        AddLog("Toggle 1st Floor");
                        Toggle1stFloor();
                    }
                }
                if (e.Key == KeyCode.Key2 && e.KeyPressedDown)
                {
                    if (playerType == UserTypes.Facilitator)
                    {
                        AddLog("Toggle 2nd Floor");
                        Toggle2ndFloor();
                    }
                }
                if (e.Key == KeyCode.Key3 && e.KeyPressedDown)
                {
                    if (playerType == UserTypes.Facilitator)
                    {
                        AddLog("Toggle Roof");
                        ToggleRoof();
                    }
                }
                // Needs PlacingFire. The fire gets area 3, density 3 and rotation 0 at the
                // billboard position; it is added locally first so its ID exists, then sent with
                // that same ID.
                if (e.Key == KeyCode.Return && PlacingFire && e.KeyPressedDown) // tus kombinasyonu tuttuktan sonra ..
                {
                    if (playerType == UserTypes.Facilitator)
                    {
                        Console.WriteLine("place fire");
                        int id = AddFire(bill.Position, 3, 3, 0);
                        bill.Visible = false;
                        PlacingFire = false;
                        module.SendAddFire(id, bill.Position, 3, 3, 0);
                    }
                }
                // Program.Exit runs before the device is closed.
                if (e.Key == KeyCode.Escape && e.KeyPressedDown)
                {
                    AddLog("Terminating simulation");
                    Program.Exit();
                    device.CloseDevice();
                }
            } // KEY INPUT BLOK
            // With camera input on, mouse motion counts as movement; with it off (Shift held), a
            // left click selects.
            if (e.Type == EventType.MouseInput)
            {
                if (cam.InputReceiverEnabled)
                {
                    if (e.MouseInputType == MouseInputEvent.MouseMoved)
                    {
                        Moving = true;
                    }
                }
                else
                {
                    if (e.MouseInputType == MouseInputEvent.LMousePressedDown)
                    {
                        // Facilitator clicks with X beyond WResized(900) are left to the panel and
                        // change no selection.
                        if (playerType == UserTypes.Facilitator && e.MousePos.X > module.WResized(900)) return false;
                        // Clicks on the four structure nodes are ignored, keeping the current
                        // selection.
                        if (objectIDUnderMouse == MapIDs.AltKatID||objectIDUnderMouse== MapIDs.UstKatID||objectIDUnderMouse==MapIDs.CatiID|| objectIDUnderMouse==MapIDs.ZeminID)return false;// harita objesi
                        ISceneNode node = GetChildNodeByID(objectIDUnderMouse);
                        AddLog("id ==== " + objectIDUnderMouse);
                        if (node != null)
                            AddLog("name: "+node.Name);
                        // A highlight still running on the previous node ends now.
                        if (selectionAnimationTime > 0 && GetChildNodeByID(selectedNodeID) != null)
                            GetChildNodeByID(selectedNodeID).SetMaterialFlag(MaterialFlag.Wireframe, false);
                        // With nothing under the cursor, selectedNodeID becomes -1 and SetSelector
                        // returns at once on the null node, so the selection clears while the
                        // selector stays where it was.
                        selectedNodeID = objectIDUnderMouse;
                        SetSelector(node);

                        if (rightpanel != null)
                        {
                            rightpanel.selectObjectByID(objectIDUnderMouse);                    
                        }
                        if (clientpanel != null)
                        {
                            clientpanel.selectObjectByID(objectIDUnderMouse);
                        }
                    }
                }
            }
            if (e.Type == EventType.GuiEvent)
            {
                if (playerType == UserTypes.Facilitator)
                {
                    // For each list, the panel turns the selected item's text into an ID and
                    // selects that object in the panel and on the scene. The order buttons are
                    // refreshed whichever list changed.
                    if (e.GUIEventType == GUIEvent.ListboxChanged) // listeler
                    {
                        if (e.GUIEventCaller.ID == rightpanel.l_bombs.ID)
                        {
                            string s = rightpanel.l_bombs.GetListItem(rightpanel.l_bombs.Selected);
                            int id = rightpanel.getIDFromString(s);
                            rightpanel.selectObjectByID(id);
                            rightpanel.selectObjeOnTheScene(id);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.l_doors.ID)
                        {
                            string s = rightpanel.l_doors.GetListItem(rightpanel.l_doors.Selected);
                            int id = rightpanel.getIDFromString(s);
                            rightpanel.selectObjectByID(id);
                            rightpanel.selectObjeOnTheScene(id);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.l_civils.ID)
                        {
                            string s = rightpanel.l_civils.GetListItem(rightpanel.l_civils.Selected);
                            int id = rightpanel.getIDFromString(s);
                            rightpanel.selectObjectByID(id);
                            rightpanel.selectObjeOnTheScene(id);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.l_fires.ID)
                        {
                            string s = rightpanel.l_fires.GetListItem(rightpanel.l_fires.Selected);
                            int id = rightpanel.getIDFromString(s);
                            rightpanel.selectObjectByID(id);
                            rightpanel.selectObjeOnTheScene(id);
                        }
                        rightpanel.updateOrderButtons();
                    }

                    if (e.GUIEventType == GUIEvent.ButtonClicked)// tikladiysa
                    {
                        if (e.GUIEventCaller.ID == rightpanel.bt_freemode.ID)// free mode
                        {
                            // Free mode drops every camera animator, so the camera no longer
                            // collides or falls.
                            ViewMode = FViewMode.Free;
                            MapCollisionAnimator = null;
                            cam.RemoveAnimators();
                            rightpanel.selectedview = rightpanel.bt_freemode;
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_walkthrough.ID)// walkthrough mode
                        {
                            ViewMode = FViewMode.Walkthrough;
                            // Walkthrough replaces the camera's animators with one collision
                            // animator, however often it is picked.
                            cam.RemoveAnimators();
                            AddCollisions();
                            rightpanel.selectedview = rightpanel.bt_walkthrough;
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_firstfloor.ID)// change map to first floor
                        {
                            // Only the panel's map view changes floor; the 3D scene is untouched,
                            // unlike keys 1 and 2.
                            rightpanel.map.changetoFirstFloor();

                            rightpanel.selectedfloor = rightpanel.bt_firstfloor;
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_secondfloor.ID)// change map to second floor
                        {

                            rightpanel.map.changetoSecondFloor();

                            rightpanel.selectedfloor = rightpanel.bt_secondfloor;
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_police.ID)// select police
                        {
                            rightpanel.selectPoliceman();
                            
                            }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_fireman.ID)// select fireman
                        {
                            rightpanel.selectFireman();

                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_bomberman.ID)// select bomberman
                        {

                            rightpanel.selectBomberman();
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_bombs.ID)
                        {
                            rightpanel.OpenBombsList();
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_civils.ID)
                        {
                            rightpanel.OpenCivilsList();

                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_doors.ID)
                        {
                            rightpanel.OpenDoorsList();

                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_fires.ID)
                        {
                            rightpanel.OpenFiresList();
                        }
                        
                        else if (e.GUIEventCaller.ID == rightpanel.bt_order1.ID)
                        {
                            // Buttons order1 to order5 map to interaction indexes 0 to 4.
                            rightpanel.DoInteraction(0);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_order2.ID)
                        {
                            rightpanel.DoInteraction(1);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_order3.ID)
                        {
                            rightpanel.DoInteraction(2);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_order4.ID)
                        {
                            rightpanel.DoInteraction(3);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_order5.ID)
                        {
                            rightpanel.DoInteraction(4);
                        }
                        else if (e.GUIEventCaller.ID== rightpanel.bt_bombdef.ID)
                        {
                            // The four cheat buttons pass a fixed squad order to the panel instead
                            // of an index.
                            rightpanel.DoFacilInteraction(Rescue.Engine.Characters.Squads.AbstractSquad.SquadOrders.DefuseBombWithCheat);
                        }
                        else if(e.GUIEventCaller.ID == rightpanel.bt_bombdec.ID)
                        {
                            rightpanel.decreasebomb();
                        }
                        else if(e.GUIEventCaller.ID == rightpanel.bt_bombinc.ID)
                        {
                            rightpanel.increasebomb();
                        }else if(e.GUIEventCaller.ID == rightpanel.bt_fireremove.ID)
                        {
                            rightpanel.DoFacilInteraction(Rescue.Engine.Characters.Squads.AbstractSquad.SquadOrders.ExtinguishWithCheat);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_doorbreak.ID)
                        {
                            rightpanel.DoFacilInteraction(Rescue.Engine.Characters.Squads.AbstractSquad.SquadOrders.OpenDoorWithCheat);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_savecivil.ID)
                        {
                            rightpanel.DoFacilInteraction(Rescue.Engine.Characters.Squads.AbstractSquad.SquadOrders.RescueCivilianWithCheat);
                        }
                        else if (e.GUIEventCaller.ID == rightpanel.bt_fireadd.ID)
                        {
                            // Starts fire placement: the billboard now shows where Return will put
                            // the fire.
                            Console.WriteLine("choose fire location");
                            PlacingFire = true;
                            bill.Visible = true;
                        }
                    }
                }
                else if (playerType == UserTypes.Bomberman || playerType == UserTypes.Fireman || playerType == UserTypes.Policeman)
                {
                    // The trainee panel maps order1 to order5 to indexes 0 to 4; other GUI events
                    // are ignored.
                    if (e.GUIEventType == GUIEvent.ButtonClicked)// tikladiysa client side
                    {
                        if (e.GUIEventCaller.ID == clientpanel.bt_order1.ID)
                        {
                            clientpanel.DoInteraction(0);
                        }
                        else if (e.GUIEventCaller.ID == clientpanel.bt_order2.ID)
                        {
                            clientpanel.DoInteraction(1);
                        }
                        else if (e.GUIEventCaller.ID == clientpanel.bt_order3.ID)
                        {
                            clientpanel.DoInteraction(2);
                        }
                        else if (e.GUIEventCaller.ID == clientpanel.bt_order4.ID)
                        {
                            clientpanel.DoInteraction(3);
                        }
                        else if (e.GUIEventCaller.ID == clientpanel.bt_order5.ID)
                        {
                            clientpanel.DoInteraction(4);
                        }
                    }
                }
                            
                
                
            }

            return false;
        }

        private void AddWaypointObject()
        {
            // Uses the same 75-unit offset below the camera as the KeyT handler.
            AddWaypointObject(cam.Position - new Vector3D(0, 75, 0));
        }
        /// <summary>
        /// Places an unlit marker mesh with lightmap-add material from the models folder. It takes
        /// the next id but is not in the nodes dictionary.
        /// </summary>
        public void AddWaypointObject(Vector3D position)
        {
            IAnimatedMeshSceneNode Waypoint = scene.
                AddAnimatedMeshSceneNode(scene.GetMesh(path + "media\\models\\waypoint_mark.3ds")
                , null, id++, position, 
                new Vector3D(0, 0, 0),
                new Vector3D(1f, 1f, 1f));
            Waypoint.SetMaterialFlag(MaterialFlag.Lighting, false);
            Waypoint.SetMaterialType(MaterialType.LightmapAdd);
        }
        /// <summary>
        /// Attaches a new collision animator over the whole meta selector without removing old
        /// ones; the walkthrough button clears the camera's animators first.
        /// </summary>
        private void AddCollisions()
        {            
            MapCollisionAnimator = scene.CreateCollisionResponseAnimator(worldTriangle, cam,
                           Options.EllipsoidRadius, Options.GravityPerSecond, Options.EllipsoidTranslation, Options.SlidingValue);
            cam.AddAnimator(MapCollisionAnimator);
        }

        internal void AddLog(string l)
        {
            // Writes to the console with the local long time as prefix.
            Console.WriteLine(DateTime.Now.ToLongTimeString() + " Simulation: " + l);
        }
        /// <summary>
        /// Only logs; no object is added.
        /// </summary>
        public void AddCustomObject(int id, CustomObject.ObjectTypes type, Vector3D position, Vector3D rotation, int parentID)
        {
            AddLog("using deprecated method: AddCustomObject");
        }


        /// <summary>
        /// Only logs, and pos is always a zero vector.
        /// </summary>
        internal void AddLeader(int id, Engine.Characters.Leaders.AbstractLeader.LeaderTypes LeaderType, out Vector3D pos)
        {
            AddLog("using deprecated method: AddLeader");
            pos = new Vector3D();
        }

        /// <summary>
        /// Only logs; no officer is added.
        /// </summary>
        internal void AddOfficer(int id, UserTypes type, Vector position)
        {
            AddLog("Using deprecated method: AddOfficer");
        }

        /// <summary>
        /// Opens or closes every door with the ID, as open says; an unknown ID does nothing.
        /// </summary>
        public void OpenDoor(int id, bool open)
        {
            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i].GetID() == id)
                {
                    if (open)
                    {
                        doors[i].Open();
                    }
                    else
                    {
                        doors[i].Close();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the door's scene node to (-12345, -12345, -12345) instead of removing it. The Door
        /// record, its dictionary entry and its collision selector stay.
        /// </summary>
        internal void BreakDoor(int id)
        {
            ISceneNode node = GetChildNodeByID(id);
            if (node != null)
            {
                node.Position = new Vector3D(-12345, -12345, -12345);
            }
        }

        /// <summary>
        /// Removes every camera animator, not just collision ones, and rebuilds one collision
        /// animator over the updated meta selector. LoadMap calls this for each solid node, so the
        /// camera ends with a single animator covering all of them. Does nothing while
        /// worldTriangle is null.
        /// </summary>
        public void AddCollisionTriangle(ITriangleSelector tri)
        {
            if (worldTriangle == null) return;
            worldTriangle.AddTriangleSelector(tri);
            cam.RemoveAnimators();
            
            MapCollisionAnimator = scene.CreateCollisionResponseAnimator(worldTriangle, cam,
                           Engine.Options.EllipsoidRadius, Options.GravityPerSecond, Options.EllipsoidTranslation, Options.SlidingValue);

            cam.AddAnimator(MapCollisionAnimator);
        }
        /// <summary>
        /// Rebuilds the animator after removal in the same way. The removal result is only logged,
        /// so a selector that was not present still causes a rebuild.
        /// </summary>
        public void RemoveCollisionTriangle(ITriangleSelector tri)
        {
            bool result = worldTriangle.RemoveTriangleSelector(tri);
            AddLog("remove triangle result: "+result);
            cam.RemoveAnimators();

            MapCollisionAnimator = scene.CreateCollisionResponseAnimator(worldTriangle, cam,
                           Engine.Options.EllipsoidRadius, Engine.Options.GravityPerSecond, Engine.Options.EllipsoidTranslation, Engine.Options.SlidingValue);

            cam.AddAnimator(MapCollisionAnimator);
        }
        /// <summary>
        /// Wraps the mesh in an octree selector with minimal polygons per node 10, as LoadMap does,
        /// then rebuilds the camera's single collision animator.
        /// </summary>
        public void AddCollisionObject(IMesh mesh, IAnimatedMeshSceneNode nod)
        {
            ITriangleSelector triangle = scene.CreateOctTreeTriangleSelector(mesh, nod, 10);
            worldTriangle.AddTriangleSelector(triangle);
            cam.RemoveAnimators();

            MapCollisionAnimator = scene.CreateCollisionResponseAnimator(worldTriangle, cam,
                           Engine.Options.EllipsoidRadius, Engine.Options.GravityPerSecond, Engine.Options.EllipsoidTranslation, Engine.Options.SlidingValue);

            cam.AddAnimator(MapCollisionAnimator);
        }

        public int GetSelectedObjectID()
        {
            return selectedNodeID;
        }

        /// <summary>
        /// Only sets the flag; Run shows the matching explosion nodes on the next frame, and
        /// several explosions may share one bombID.
        /// </summary>
        internal void ExplodeBomb(int bombID)
        {
            for (int i = 0; i < Explosions.Count; i++)
            {
                if (Explosions[i].bombID == bombID)
                {
                    Explosions[i].visible = true;
                }
            }
        }

        /// <summary>
        /// Builds a fresh list on every call, which Run does each frame, in the order civilians,
        /// officers, bombs, doors, active fires, leaders, ambulance. Civilians, doors and fires
        /// carry a zero scale.
        /// </summary>
        internal List<CustomObject> GetObjectsData()
        {
            List<CustomObject> result = new List<CustomObject>();
            foreach (NPC k in Npcs)
            {
                var kk = new CustomObject("npcc", CustomObject.ObjectTypes.Civilian, module.Vector3DToVector(k.position),
                    module.Vector3DToVector(k.rotation),new Vector(0,0,0),true,true);
                kk.ID = k.ID;
                result.Add(kk);
            }
            // Officers of offline roles are skipped. An officer whose name starts with none of the
            // three prefixes is kept with type Undefined.
            for (int i = 0; i < officers.Count; i++)
            {
                CustomObject.ObjectTypes officerType = CustomObject.ObjectTypes.Undefined;
                if (officers[i].Name.StartsWith("police"))
                {
                    officerType = CustomObject.ObjectTypes.PoliceOfficer;
                    if (!policeOnline) continue;
                }
                else if (officers[i].Name.StartsWith("fire"))
                {
                    if (!firemanOnline) continue;
                    officerType = CustomObject.ObjectTypes.FirefighterOfficer;
                }
                else if (officers[i].Name.StartsWith("bomber"))
                {
                    if (!bomberOnline) continue;
                    officerType = CustomObject.ObjectTypes.BombermanOfficer;
                }
                var p = new CustomObject(officers[i].Name, officerType, officers[i].Position, officers[i].Rotation, officers[i].Scale, true, false);
                p.ID = officers[i].ID;
                result.Add(p);              
            }
            for(int i=0;i<Bombs.Count;i++)
            {
                var k = new CustomObject("bombaa", CustomObject.ObjectTypes.Bomb, module.Vector3DToVector(Bombs[i].position),
                    new Vector(0,0,0), module.Vector3DToVector(Bombs[i].scale), true, false);
                k.ID = Bombs[i].ID;
                result.Add(k);
            }
            for (int i = 0; i < doors.Count;i++)
            {                
                var k = new CustomObject("kapii", CustomObject.ObjectTypes.Door, module.Vector3DToVector(doors[i].GetPosition()),
                    new Vector(0, 0, 0), new Vector(0, 0, 0), true, true);
                k.ID = doors[i].GetID();
                result.Add(k);
            }
            // Fires whose active flag is false are left out.
            foreach (Fire f in Fires)
            {
                if (!f.active) continue;
                var k = new CustomObject("firee", CustomObject.ObjectTypes.Fire, module.Vector3DToVector(f.center),
                    new Vector(0, 0, 0), new Vector(0, 0, 0), f.active, false);
                k.ID = f.ID;
                result.Add(k);
            }
            // Leaders are listed when their role is online, including the local player's own
            // leader that LoadMap hid.
            if (policeNode != null && policeOnline)
            {
                var k = new CustomObject(policeNode.Name, CustomObject.ObjectTypes.PoliceLeader, policeNode.Position, policeNode.Rotation, policeNode.Scale, true, false);
                k.ID = policeNode.ID;
                result.Add(k);
            }
            if (firemanNode != null && firemanOnline)
            {
                var k = new CustomObject(firemanNode.Name, CustomObject.ObjectTypes.FirefighterLeader, firemanNode.Position, firemanNode.Rotation, firemanNode.Scale, true, false);
                k.ID = firemanNode.ID;
                result.Add(k);
            }
            if (bomberNode != null && bomberOnline)
            {
                var k = new CustomObject(bomberNode.Name, CustomObject.ObjectTypes.BombermanLeader, bomberNode.Position, bomberNode.Rotation, bomberNode.Scale, true, false);
                k.ID = bomberNode.ID;
                result.Add(k);
            }
            
            // The ambulance is always last, with the fixed ID 20000 that LoadMap read its
            // transform from.
            var k2 = new CustomObject("ambulans", CustomObject.ObjectTypes.Vehicle, ambulance.Position, ambulance.Rotation, ambulance.Scale, true, false);
            k2.ID = 20000;
            result.Add(k2);
            return result;
        }

        /// <summary>
        /// Only hides the node; the Bomb record stays, so GetObjectsData still lists the bomb.
        /// </summary>
        internal void DefuseBomb(int bombID)
        {
            ISceneNode node = GetChildNodeByID(bombID);
            node.Visible = false;
            
        }

        /// <summary>
        /// Grows every explosion tied to this bomb; Run applies the new scale on the next frame.
        /// </summary>
        internal void IncreaseExplosion(int bombID)
        {
            for (int i = 0; i < Explosions.Count; i++)
            {
                if (Explosions[i].bombID == bombID)
                {
                    Explosions[i].IncreaseRadius();
                }
            }
        }

        /// <summary>
        /// Calls Extinguish on every fire with the ID.
        /// </summary>
        public void ExtinguishFire(int id)
        {
            foreach (Fire f in Fires)
            {
                if (f.ID == id)
                    f.Extinguish();
            }
        }

        /// <summary>
        /// Flips the visibility of the node with CatiID.
        /// </summary>
        private void ToggleRoof()
        {
            ISceneNode cat = GetChildNodeByID(MapIDs.CatiID);
            cat.Visible = !cat.Visible;
        }
        /// <summary>
        /// Flips the UstKatID node, then every root child at Y 20 or above; a child at Y 25 flips
        /// and one at Y 19.9 does not. Because visibility is flipped rather than set, nodes that
        /// were already out of step stay out of step.
        /// </summary>
        private void Toggle2ndFloor()
        {
            ISceneNode ust = GetChildNodeByID(MapIDs.UstKatID);
            ust.Visible = !ust.Visible;
            for(int i=0;i<scene.RootSceneNode.Children.Count();i++)
            {
                if (scene.RootSceneNode.Children[i].Position.Y >= 20)
                {
                    scene.RootSceneNode.Children[i].Visible = !scene.RootSceneNode.Children[i].Visible;
                }
            }
            bill.Visible = false;
        }
        /// <summary>
        /// Flips every root child below Y 20 except the UstKatID node, ID 666666 and IDs from
        /// OfficerMinID to BomberSquadID inclusive. It then forces the ZeminID node back on and
        /// hides the billboard and the selector.
        /// </summary>
        private void Toggle1stFloor()
        {
            for (int i = 0; i < scene.RootSceneNode.Children.Count(); i++)
            {
                if (scene.RootSceneNode.Children[i].Position.Y < 20 && scene.RootSceneNode.Children[i].ID != MapIDs.UstKatID
                    && scene.RootSceneNode.Children[i].ID != 666666 && (scene.RootSceneNode.Children[i].ID>MapIDs.BomberSquadID||scene.RootSceneNode.Children[i].ID<MapIDs.OfficerMinID))
                {
                    scene.RootSceneNode.Children[i].Visible = !scene.RootSceneNode.Children[i].Visible;
                }
            }
            bill.Visible = false;
            selectorNode.Visible = false;
            GetChildNodeByID(MapIDs.ZeminID).Visible = true;
        }

        public void Deneme()
        {
        }

        /// <summary>
        /// Flips the node's visibility on each call; an unknown ID does nothing.
        /// </summary>
        public void Deneme_BlinkObject(int objeID)
        {
            ISceneNode s = GetChildNodeByID(objeID);
            if (s != null)
                s.Visible = !s.Visible;
        }
        /// <summary>
        /// Makes the node visible again; an unknown ID does nothing.
        /// </summary>
        public void Deneme_UnblinkObject(int objeID)
        {
            ISceneNode s = GetChildNodeByID(objeID);
            if (s != null)
                s.Visible = true;
        }

        /// <summary>
        /// Hides the node and drops the civilian record so it disappears from GetObjectsData; the
        /// node stays in the dictionary.
        /// </summary>
        internal void CheatRescue(int id)
        {
            GetChildNodeByID(id).Visible = false;
            for (int i = 0; i < Npcs.Count; i++)
            {
                if (Npcs[i].ID == id) Npcs.RemoveAt(i);
            }

        }
    }
}
