/*
 * Builds and drives the Irrlicht start menu before a simulation begins. The constructor takes the
 * device from GraphicsManager, installs this object as the device's event receiver, sets the skin
 * and font, and adds the four main buttons. Run draws one frame and is meant to be called
 * repeatedly by the owner. OnEvent dispatches on the clicked element's ID: main buttons open
 * first-level menus (join, options), option buttons open second-level panels (graphics, sound),
 * and Host, Join or Return tear the GUI down, empty the scene and texture cache and pass control
 * to the manager. The menus are layered, so teardown closes the second level, then the first, then
 * the main buttons.
 */
using System;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.GUI;
using Irrlicht.Scene;
using Irrlicht.Video;
using Rescue.Engine;

namespace Rescue.Graphics
{
    /// <summary>
    /// This interface let us able to organize simulations.
    /// </summary>
    class StartInterface : IEventReceiver
    {
        #region VARIABLES
        /// <summary>
        /// Cached from the manager's device in the constructor and shared by every open and close
        /// method.
        /// </summary>
        private IrrlichtDevice device;
        private ISceneManager smgr;
        private IVideoDriver video;
        private IGUIEnvironment gui;
        //Support Contril Values
        private bool run;
        /// <summary>
        /// Source of the device, of the WResized and HResized coordinate scaling, and of the
        /// session transitions (HostSession, ConnectToServer, RestartStartInterface, Terminate).
        /// </summary>
        private GraphicsManager manager;
        //Main Buttons
        private IGUIElement bt_hostSim;
        private IGUIElement bt_joinSim;
        private IGUIElement bt_options;
        private IGUIElement bt_exit;
        //Gui Elements For Connection Info
        private IGUIStaticText st_IP;
        /// <summary>
        /// Internal rather than private, so other code in the assembly can reach the edit box
        /// holding the typed server address.
        /// </summary>
        internal IGUIElement et_IP;
        private IGUIStaticText st_username;
        internal IGUIElement et_username;
        private IGUIElement bt_joinPreSim;
        private IGUIElement bt_graphOpt;
        private IGUIElement bt_audOpt;
        //Options
        private IGUIElement st_resolution;
        private IGUIListBox lb_resolution;
        private IGUIElement st_masterVolume;
        private IGUIElement sb_masterVolume;
        private IGUIElement st_voiceVolume;
        private IGUIElement sb_voiceVolume;
        private IGUIElement st_menuVolume;
        private IGUIElement sb_menuVolume;
        private IGUIElement deneme;
        #endregion
        #region FUNCTIONS
        /// <summary>
        /// Construct's the interface with setting the device and
        /// calling the add main buttons method.
        /// </summary>
        public StartInterface(GraphicsManager g)
        {
            manager = g;
            device = g.device;
            device.WindowCaption = "-Rescue- Start Interface";
            smgr = device.SceneManager;
            video = device.VideoDriver;
            gui = device.GUIEnvironment;
            // From here on every input and GUI event reaches OnEvent, replacing whatever receiver
            // the device had before.
            device.EventReceiver = this;
            gui.Skin = gui.CreateSkin(SkinType.Irrlicht);
            // Per the Irrlicht signature the two 100s are rotate and move speeds; input is turned
            // off below, so the camera stays fixed while the menu is shown.
            ICameraSceneNode c = device.SceneManager.AddCameraSceneNodeFPS(null, 100, 100, -1);
            c.Position = new Vector3D(20, 0, -50);
            c.InputReceiverEnabled = false;
            IGUIFont f = null;
            // Only 800 and 1280 widths load a font. Any other width loads none, so the skin
            // keeps its default.
            if (Options.ScreenWidth == 800)
                f = gui.GetFont("..\\..\\media\\fonts\\verdana_10_alpha\\verdana_10_alpha.xml");
            else if (Options.ScreenWidth == 1280)
                f = gui.GetFont("..\\..\\media\\fonts\\verdana_12_alpha\\verdana_12_alpha.xml");
            // Also guards a font file that fails to load, leaving the skin's default font in
            // place.
            if (f != null)
                gui.Skin.Font = f;
            //Load buttons
            AddMainButtons();
            run = true;
            this.AddLog("Initialized..");
        }
        /// <summary>
        /// Adds the 4 main buttons in to the screen.
        /// </summary>
        private void AddMainButtons()
        {
            // Coordinates are laid out in reference units and scaled per screen axis by the
            // manager; the buttons are stacked in 60-unit rows: 100–160, 160–220, 220–280,
            // 280–340.
            bt_hostSim = gui.AddButton(new Rect(manager.WResized(20), manager.HResized(100), manager.WResized(200), manager.HResized(160)), null, 19, "New Simulation");
            bt_joinSim = gui.AddButton(new Rect(manager.WResized(20), manager.HResized(160), manager.WResized(200), manager.HResized(220)), null, 1, "Join Simulation");
            bt_options = gui.AddButton(new Rect(manager.WResized(20), manager.HResized(220), manager.WResized(200), manager.HResized(280)), null, 2, "Options");
            bt_exit = gui.AddButton(new Rect(manager.WResized(20), manager.HResized(280), manager.WResized(200), manager.HResized(340)), null, 3, "Exit");
        }
        /// <summary>
        /// Calls the drawall functions of irrlicht.
        /// </summary>
        public void Run()
        {
            // With the window inactive nothing is drawn and the call returns at once.
            if (device.WindowActive)
            {
                // Clears both color and depth buffers; the scene is drawn before the GUI so the
                // menu sits on top.
                device.VideoDriver.BeginScene(true, true, new Color(0, 100, 100, 100));
                device.SceneManager.DrawAll();
                device.GUIEnvironment.DrawAll();
                device.VideoDriver.EndScene();
            }
        }
        /// <summary>
        /// Clears the screen.
        /// </summary>
        public void ClearScene()
        {
            // Closing the deepest level first mirrors the layering; CloseFirstChildGUI closes the
            // second level again, which the null checks allow.
            this.CloseSecondChildGui();
            this.CloseFirstChildGUI();
            this.CloseMainGUI();
        }
        /// <summary>
        /// Manages all events.
        /// </summary>
        /// <param name="e">Event</param>
        /// <returns>False</returns>
        public bool OnEvent(Event e)
        {
            // Only GUI and key events are handled; everything else falls through to the final
            // return.
            if (e.Type == EventType.GUIEvent)
            {
                if (e.GUIEventType == GUIEvent.ButtonClicked)
                {
                    // Each case matches an ID assigned when the element was added; removed
                    // elements keep their IDs in these fields, but only on-screen ones can raise
                    // clicks.
                    switch (e.GUIEventCaller.ID)
                    {
                        //Main Buttons ID's
                        case 19:
                            {
                                //Host Simulation
                                this.CloseFirstChildGUI();
                                // OpenHostMenu only closes the first-level menu; ClearScene then
                                // removes everything, and textures and scene nodes are dropped
                                // before HostSession so the next view starts empty.
                                OpenHostMenu();
                                this.ClearScene();
                                manager.device = device;
                                video.RemoveAllTextures();
                                smgr.Clear();
                                this.run = false;
                                this.AddLog("Closing this interface");
                                manager.HostSession();
                                break;
                            }
                        case 1:
                            {
                                //Join Simulation
                                this.CloseFirstChildGUI();
                                // The current first-level menu is closed first so the join and
                                // options menus never overlap in the same area.
                                OpenJoinMenu();
                                break;
                            }
                        case 2:
                            {
                                //Options
                                this.CloseFirstChildGUI();
                                OpenOptionsMenu();
                                break;
                            }
                        case 3:
                            {
                                //Exit
                                this.ExitSimulation();
                                break;
                            }
                        //FirstChildGui buttons' ID's
                        case 8:
                            {
                                //JoinSim
                                manager.device = device;
                                this.CloseSecondChildGui();
                                this.CloseFirstChildGUI();
                                this.CloseMainGUI();
                                video.RemoveAllTextures();
                                smgr.Clear();
                                this.run = false;
                                this.AddLog("Closing this interface");
                                manager.ConnectToServer();
                                break;
                            }
                        case 9:
                            {
                                //OptionClicked -> Graphics
                                CloseSecondChildGui();
                                this.OpenGraphicOptionsMenu();
                                break;
                            }
                        case 10:
                            {
                                //OptionClicked -> Sound
                                CloseSecondChildGui();
                                OpenSoundOptionsMenu();
                                break;
                            }
                        // IDs 4 to 7 belong to the join menu's texts and edit boxes; clicks on
                        // them need no action.
                        case 4: break;
                        case 5: break;
                        case 6: break;
                        case 7: break;
                    }

                }
                else if (e.GUIEventType == GUIEvent.ListBoxChanged)
                {
                    // The selected index maps to a resolution in the order the items were added in
                    // OpenGraphicOptionsMenu: 0 gives 1024×768, 1 gives 800×600, 2 gives 1280×800,
                    // and 3, the full-screen entry, passes -1, -1; reordering the items changes
                    // this mapping.
                    if (e.GUIEventCaller.ID == this.lb_resolution.ID)
                    {
                        if (this.lb_resolution.Selected == 0)
                        {
                            manager.RestartStartInterface(1024, 768);
                        }
                        else if (this.lb_resolution.Selected == 1)
                        {
                            manager.RestartStartInterface(800, 600);
                        }
                        else if (this.lb_resolution.Selected == 2)
                        {
                            manager.RestartStartInterface(1280, 800);
                        }
                        else if (this.lb_resolution.Selected == 3)
                        {
                            manager.RestartStartInterface(-1, -1);
                        }
                    }
                }
            }
            else if (e.Type == EventType.KeyInput)
            {
                // Escape ends the program through the manager; Return acts like the Join button
                // whichever menu is open.
                if (e.Key == KeyCode.Escape)
                {
                    this.AddLog("terminating..");
                    manager.Terminate();
                }
                else if (e.Key == KeyCode.Return)
                {
                    manager.device = device;
                    this.CloseSecondChildGui();
                    this.CloseFirstChildGUI();
                    this.CloseMainGUI();
                    video.RemoveAllTextures();
                    smgr.Clear();
                    this.run = false;
                    this.AddLog("Closing this interface");
                    manager.ConnectToServer();
                }
            }
            // Returning false tells Irrlicht the event was not consumed, so the GUI environment
            // still processes it.
            return false;
        }

        /// <summary>
        /// Opens host menu.
        /// </summary>
        private void OpenHostMenu()
        {
            // Closes the first-level menu and opens nothing; the host case in OnEvent does the
            // rest.
            this.CloseFirstChildGUI();
        }
        private void OpenSoundOptionsMenu()
        {
            // Three label and scroll bar rows, 36 units apart, placed to the right of the options
            // buttons.
            this.st_masterVolume = this.gui.AddStaticText("Master Volume", new Rect(manager.WResized(403), manager.HResized(254), manager.WResized(550), manager.HResized(284)), true, false, null, 13);
            this.sb_masterVolume = this.gui.AddScrollBar(true, new Rect(manager.WResized(555), manager.HResized(259), manager.WResized(866), manager.HResized(279)), null, 14);

            this.st_voiceVolume = this.gui.AddStaticText("Voice Volume", new Rect(manager.WResized(403), manager.HResized(290), manager.WResized(550), manager.HResized(320)), true, false, null, 15);
            this.sb_voiceVolume = this.gui.AddScrollBar(true, new Rect(manager.WResized(555), manager.HResized(295), manager.WResized(866), manager.HResized(315)), null, 16);

            this.st_menuVolume = this.gui.AddStaticText("Menu Volume", new Rect(manager.WResized(403), manager.HResized(325), manager.WResized(550), manager.HResized(355)), true, false, null, 17);
            this.sb_menuVolume = this.gui.AddScrollBar(true, new Rect(manager.WResized(555), manager.HResized(330), manager.WResized(866), manager.HResized(350)), null, 18);
        }
        private void OpenGraphicOptionsMenu()
        {
            this.st_resolution = this.gui.AddStaticText("Resolution", new Rect(manager.WResized(404), manager.HResized(222), manager.WResized(496), manager.HResized(248)), true, false, null, 11);
            // The item order below fixes the indices OnEvent uses to pick a resolution.
            this.lb_resolution = this.gui.AddListBox(new Rect(manager.WResized(497), manager.HResized(222), manager.WResized(767), manager.HResized(310)), null, 12, true);
            this.lb_resolution.AddItem("1024*768");
            this.lb_resolution.AddItem("800*600");
            this.lb_resolution.AddItem("1280*800 (wide)");
            this.lb_resolution.AddItem("1280*800 (FullScreen)");
        }


        /// <summary>
        /// Closes the main buttons.
        /// </summary>
        private void CloseMainGUI()
        {
            // The null checks let each close method run before its menu was ever opened.
            if (this.bt_hostSim != null) this.bt_hostSim.Remove();
            if (this.bt_joinSim != null) this.bt_joinSim.Remove();
            if (this.bt_options != null) this.bt_options.Remove();
            if (this.bt_exit != null) this.bt_exit.Remove();
        }
        /// <summary>
        /// Closes the first level child gui box.
        /// </summary>
        private void CloseFirstChildGUI()
        {
            // Second-level panels belong to the options menu, so closing the first level closes
            // them too.
            this.CloseSecondChildGui();
            this.CloseJoinMenu();
            this.CloseOptionsMenu();
        }

        private void CloseSecondChildGui()
        {
            if (this.st_resolution != null) this.st_resolution.Remove();
            if (this.lb_resolution != null) this.lb_resolution.Remove();
            if (this.st_masterVolume != null) this.st_masterVolume.Remove();
            if (this.st_voiceVolume != null) this.st_voiceVolume.Remove();
            if (this.st_menuVolume != null) this.st_menuVolume.Remove();
            if (this.sb_masterVolume != null) this.sb_masterVolume.Remove();
            if (this.sb_voiceVolume != null) this.sb_voiceVolume.Remove();
            if (this.sb_menuVolume != null) this.sb_menuVolume.Remove();
        }
        /// <summary>
        /// Closes the join menu if it's open.
        /// </summary>
        private void CloseJoinMenu()
        {
            if (this.st_IP != null) this.st_IP.Remove();
            // The IP edit box is hidden rather than removed, so the element and its text remain in
            // the GUI environment.
            if (this.et_IP != null) this.et_IP.Visible = false;
            if (this.st_username != null) this.st_username.Remove();
            if (this.et_username != null) this.et_username.Remove();
            if (this.bt_joinPreSim != null) this.bt_joinPreSim.Remove();
        }
        /// <summary>
        /// Closes the option menu if it's open.
        /// </summary>
        private void CloseOptionsMenu()
        {
            if (this.bt_audOpt != null) this.bt_audOpt.Remove();
            if (this.bt_graphOpt != null) this.bt_graphOpt.Remove();
        }
        /// <summary>
        /// Closes the game.
        /// </summary>
        private void ExitSimulation()
        {
            // The device is closed before the manager is told to terminate.
            device.CloseDevice();
            manager.Terminate();
        }
        /// <summary>
        /// Opens the option menu.
        /// </summary>
        private void OpenOptionsMenu()
        {
            // Placed beside the Options row (222–284) and given IDs 9 and 10, which OnEvent maps
            // to the graphics and sound panels.
            bt_graphOpt = gui.AddButton(new Rect(manager.WResized(202), manager.HResized(222), manager.WResized(402), manager.HResized(252)), null, 9, "Graphic Options");
            bt_audOpt = gui.AddButton(new Rect(manager.WResized(202), manager.HResized(254), manager.WResized(402), manager.HResized(284)), null, 10, "Sound Options");
        }
        /// <summary>
        /// Opens join menu.
        /// </summary>
        private void OpenJoinMenu()
        {
            // The address box starts as "localhost" and the username box is prefilled from
            // NameGenerator.Name; the Join button, ID 8, spans both rows to their right.
            st_IP = gui.AddStaticText("Server IP: ", new Rect(manager.WResized(202), manager.HResized(160), manager.WResized(320), manager.HResized(184)), true, false, null, 4);
            et_IP = gui.AddEditBox("localhost", new Rect(manager.WResized(322), manager.HResized(160), manager.WResized(532), manager.HResized(184)), true, null, 5);
            st_username = gui.AddStaticText("Username: ", new Rect(manager.WResized(202), manager.HResized(185), manager.WResized(320), manager.HResized(210)), true, false, null, 6);
            et_username = gui.AddEditBox(NameGenerator.Name, new Rect(manager.WResized(322), manager.HResized(185), manager.WResized(532), manager.HResized(210)), true, null, 7);
            bt_joinPreSim = gui.AddButton(new Rect(manager.WResized(533), manager.HResized(160), manager.WResized(623), manager.HResized(211)), null, 8, "Join");
        }
      
        private void AddLog(string l)
        {
        }
        #endregion
    }
}
