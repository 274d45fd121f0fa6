using System;
using System.Collections.Generic;
using System.Linq;
using Irrlicht.Core;
using Irrlicht.Scene;
using Irrlicht.Video;
using Irrlicht.GUI;
using GE = Irrlicht.GUI.GUIEvent;
using System.Windows.Forms;
using Irrlicht;
using Rescue.Graphics;

namespace Rescue.Graphics
{
    /// <summary>
    /// Lobby screen shown before the scenario starts; it receives all device events while active.
    /// </summary>
    class PreSimInterface : IEventReceiver
    {
        IGUIStaticText st_connectionStatus, st_myIP;  //simulation screen's text to display different connection stages.
        /// <summary>
        /// Incremented and decremented by ready messages; the start button is enabled only when it
        /// equals the trainee limit.
        /// </summary>
        int totalReadyClients = 0;                  //Counts total ready client for enabling start button.
        IrrlichtDevice device;                  //Device.
        ISceneManager smgr;                     //Scene manager.
        IVideoDriver video;                     //Video driver.
        IGUIEnvironment gui;                    //GUI Environment

        IGUIElement bt_startSimulation, bt_exitSimulation, im_logo, scenario;   //GUI Elements
        IGUIListBox roleslist;                                  //GUI List.
        bool run;                               //Running variable.
        IGUIElement clients_body, t_username, t_squadtype, t_isready;   //GUI Elements for Trainees.
        List<IGUIElement> objects;              //Owned GUI elements. To remove from memory when game starts.
        int currentuser;                        //User index to show the list for role selection.
        List<PreSimClientWindow> clientWindows;               //Keeps GUI Elements for trainee list..
        internal UserTypes type;                         //GUI form to draw.
        /// <summary>
        /// Next free GUI element id; every element created here takes one so button clicks can be
        /// matched by id.
        /// </summary>
        int id;                                 //unique id used for GUI element identification.

        GraphicsManager manager;                //Graphics manager for callbacks.

        /// <summary>
        /// Initializes a new instance of the <see cref="PreSimInterface"/> class.
        /// </summary>
        /// <param name="t">The t.</param>
        /// <param name="g">The g.</param>
        public PreSimInterface(UserTypes t,GraphicsManager g)
        {
            manager = g;                                    //Set graphics manager.
            device = g.device;                              //set device.
            type = t;                                       //set gui type
            device.WindowCaption = "Pre Simulation GUI";    //set window caption
            // From here on this object gets all key and GUI events from the device.
            device.EventReceiver = this;                    //set GUIEventReceiver to itself.
            smgr = device.SceneManager;                     //Set scene manager reference
            video = device.VideoDriver;                     //Set video manager reference
            gui = device.GUIEnvironment;                    //Set GUI manager reference
            id = 0;                                         //Set GUI Ids to 0
            clientWindows = new List<PreSimClientWindow>();       //Create client windows list
            objects = new List<IGUIElement>();              //Create list for holding GUI elements on display.

            // Stays null for user types other than Trainee and Facilitator, so later uses of the
            // status text depend on the type.
            st_connectionStatus = null;                 //Set connection status intially null for deciding UI element properties
            
            if (type == UserTypes.Trainee)              //Connection status text initialization.
                st_connectionStatus = gui.AddStaticText("Connecting..", new Rect(manager.WResized( 400), manager.HResized( 20), manager.WResized(800), manager.HResized(40)), true, false, null, id++);
            else if(type == UserTypes.Facilitator)
                st_connectionStatus = gui.AddStaticText("Creating Session..", new Rect(manager.WResized(400), manager.HResized(20), manager.WResized(800), manager.HResized(40)), true, false, null, id++);
            st_myIP = gui.AddStaticText("Acquiring IP address..", new Rect(manager.WResized(400), manager.HResized(45), manager.WResized(800), manager.HResized(65)), true, false, null, id++);
            // Trainees never see the IP line; it is shown only to the side that creates the
            // session.
            if (type == UserTypes.Trainee) st_myIP.Visible = false;
            bt_exitSimulation = gui.AddButton(new Rect(manager.WResized( 1000), manager.HResized( 620), manager.WResized( 1280), manager.HResized(670)), null, id++, "Exit Simulation");
                                                        //Exit simulation button ul: (1000,620) br: (1280,670)
            bt_startSimulation = gui.AddButton(new Rect(manager.WResized(1000), manager.HResized(570), manager.WResized(1280), manager.HResized(620)), null, id++, "Start Simulation");
                                                        //start simulation button ul: (1000,570) br: (1280,620)
            bt_startSimulation.Enabled = false;         //Start button intially disabled
            //start simulation button is invisible to trainees.
            if (type == UserTypes.Trainee) bt_startSimulation.Visible = false;
            // The path is relative to the working directory, so the program must be started from
            // its usual folder for the font to load.
            gui.Skin.Font = gui.GetFont("..\\..\\media\\fonts\\palatino_bold_12\\palatino_bold_12.xml");
            SetSkinColors();                    //Changes colors of the Skin used for GUI.
            // The edit box starts with placeholder text that is then cleared, leaving it empty.
            scenario = gui.AddEditBox("jdoe", new Rect(manager.WResized(700), manager.HResized(100), manager.WResized(1200), manager.HResized(500)), true, null, id++);          //Scenario text
            scenario.Text = "";
            im_logo = gui.AddImage(video.GetTexture("..\\..\\media\\Pictures\\logo.jpg"), new Position2D(manager.WResized(400) - 125, manager.HResized(300) - 125), true, null, id++);
            //ul: (400-125,300-125) logo
            clients_body = gui.AddEditBox("", new Rect(manager.WResized( 50), manager.HResized( 550), manager.WResized( 950), manager.HResized(670)), true, null, id++);
                                                        //disabled textbox for trainee list background
            clients_body.Enabled = false;           //disable gui element
            // A single role list is shared by all rows; it is moved under the row whose role
            // button was clicked.
            roleslist = gui.AddListBox(new Rect(manager.WResized(350), manager.HResized(610), manager.WResized(650), manager.HResized(715)), null, id++, true);
                        //ul: (350,610) roles scrollbox ul: (350,610)
            roleslist.AddItem("bomb squad");            //add first role
            // The item order sets the index sent by SendClientRoleChange, so reordering changes
            // what the other side receives.
            roleslist.AddItem("fire squad");            //add second role
            roleslist.AddItem("police squad");          //add third role
            roleslist.Enabled = true;
            // Hidden until a facilitator clicks a role button.
            roleslist.Visible = false;
            t_username = gui.AddStaticText("clients name", new Rect(manager.WResized( 50), manager.HResized( 550), manager.WResized(350), manager.HResized(580)), true, true, null, id++);
                                                        //trainee list column (client name)  ul: (50,550) br: (350,580)
            t_squadtype = gui.AddStaticText("squad type", new Rect(manager.WResized(350), manager.HResized(550), manager.WResized(650), manager.HResized(580)), true, true, null, id++);
                                                        //trainee list column (role type)  ul: (350,550) br: (650,580)
            t_isready = gui.AddStaticText("status", new Rect(manager.WResized(650), manager.HResized(550), manager.WResized(950), manager.HResized(580)), true, true, null, id++);
                                                        //trainee list column (ready-or-not) ul: (650,550) br: (950,580)
            run = true;                             //Set running flag true.

            //Add GUI elements to list for removal when game starts.
            objects.Add(bt_exitSimulation); objects.Add(bt_startSimulation); objects.Add(im_logo); objects.Add(scenario); objects.Add(t_isready);
            // The connection status and IP texts are not in this list; ClearScene removes them on
            // their own.
            objects.Add(t_squadtype); objects.Add(t_username); objects.Add(clients_body); objects.Add(roleslist);

            // AddLog has no body, so log calls have no effect.
            AddLog("Initialized");                  //Write event to logger.
        }

        /// <summary>
        /// Changes GUI skin colors
        /// </summary>
        private void SetSkinColors()
        {
            // Sets the colour of editable text in the GUI skin.
            gui.Skin.SetColor(SkinColor.EditableTextColor, new Color(255, 255, 255, 255));
            Color col = new Color();
            col = gui.Skin.GetColor(SkinColor.ButtonTextColor);
            // Full alpha keeps button text opaque; the same colour is reused for highlighted text.
            col.Alpha = 255;
            gui.Skin.SetColor(SkinColor.ButtonTextColor, col);
            gui.Skin.SetColor(SkinColor.HighlightTextColor, col);
        }

        /// <summary>
        /// Writes new connection status.
        /// </summary>
        /// <param name="IP">The IP.</param>
        public void SessionCreated(string IP)
        {
            // Called once the session exists; it assumes the status text was created, which
            // happens only for Trainee or Facilitator.
            st_connectionStatus.Text = "Session Created";               //Writes new connecton status.
            st_myIP.Text = "My IP: " + IP;                              //Writes current IP.
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public void Run()
        {
            // Nothing is drawn while the window is out of focus, which saves work when it is in
            // the background.
            if (device.WindowActive)                                    //If the window is in focus.
            {
                //Render GUI.
                video.BeginScene(true, true, new Color(0, 100, 100, 100));
                smgr.DrawAll();
                gui.DrawAll();
                video.EndScene();
            }
        }

        /// <summary>
        /// Updates Trainee list.
        /// </summary>
        public void updateclientsmenu()
        {
            int a;
            // Rows are redrawn in list order, so each row's place follows its index.
            for (a = 0; a < clientWindows.Count; a++)
            {
                clientWindows[a].updateclient(a);
            }
            // Ready buttons are removed from every row except the local player's, so a user can
            // only toggle their own ready state.
            for (a = 0; a < clientWindows.Count; a++) { if (clientWindows[a].b_ready == null) { } else { if (manager.playerID == clientWindows[a].userID) continue; clientWindows[a].b_ready.Remove(); } }
        }

        /// <summary>
        /// Watch for events
        /// </summary>
        /// <param name="e">Event that has been fired by another event watching class.</param>
        /// <returns>If the event has been handled properly, return true, otherwise false.</returns>
        public bool OnEvent(Irrlicht.Event e)
        {

            // GUI events are matched by the element id each control was given at creation.
            if (e.Type == Irrlicht.EventType.GUIEvent)                                              //If an event has been fired by a GUI element.
            {
                int a;
                if (e.GUIEventType == GE.ButtonClicked)                                             //If a button has been clicked.
                {
                    if (e.GUIEventCaller.ID == bt_startSimulation.ID)                               //If the button is the start simulation button.
                    {
                        AddLog("Sending Start Signal..");                                           //Write log.
                        // The running flag is cleared before the scene is torn down so the lobby
                        // is no longer treated as active.
                        run = false;
                        video.RemoveAllTextures();
                        smgr.Clear();
                        AddLog("Closing this interface..");                                         //Write log.
                        // Lobby elements must be gone before the game takes over the same GUI
                        // environment.
                        ClearScene();                                                               //Remove all held scene vars.
                        manager.SendGameStart();                                                    //Call back athe graphics manager.
                    }
                    else if (e.GUIEventCaller.ID == bt_exitSimulation.ID)                           //If the button is the exit simulation button.
                    {
                        AddLog("Terminating..");                                                    //Write log.
                        video.RemoveAllTextures();
                        smgr.Clear();
                        // The device is closed before the manager is told to terminate.
                        device.CloseDevice();
                        manager.Terminate();
                    }
                    else                                                                            //All other buttons..
                    {
                        for (a = 0; a < clientWindows.Count; a++)
                        {
                            // Rows without a role button, as on the trainee side, are skipped.
                            if (clientWindows[a].b_role == null) continue;
                            if (e.GUIEventCaller.ID == clientWindows[a].b_role.ID)                  //If the button is a role button..
                            {
                                currentuser = a;                                                    //Set current user
                                //Display new list for new user.
                                roleslist.RelativePosition = new Rect(manager.WResized(350), manager.HResized(610 + a * 30), manager.WResized(650), manager.HResized(715 + a * 30));
                                if (!roleslist.Visible)
                                {
                                    roleslist.Visible = true;
                                    // The loop reuses a, so only rows below the clicked one are
                                    // hidden, where the open list covers them.
                                    for (a++; a < clientWindows.Count; a++) { clientWindows[a].b_role.Visible = false; } //Hide all other buttons ( to order the list)
                                }
                                else
                                {
                                    roleslist.Visible = false;
                                    for (a++; a < clientWindows.Count; a++) { clientWindows[a].b_role.Visible = true; } //show all other buttons ( to shadow the list)
                                }
                                // Returning here stops the ready-button check below from running
                                // for the same click.
                                return true;
                            }
                        }
                    }
                    for (a = 0; a < clientWindows.Count; a++)
                    {
                        if (clientWindows[a].b_ready == null) continue;
                        if (e.GUIEventCaller.ID == clientWindows[a].b_ready.ID)                         //Ready Buton pressed.
                        {
                            // Sends the opposite of the current state; the local flag changes only
                            // when ReceiveClientReadyChange comes back.
                            manager.SendClientReadyChange(!clientWindows[a].isready);                   //Network send
                            return true;
                        }
                    }
                }
                if (e.GUIEventType == GE.ListBoxChanged || e.GUIEventType == GE.ListBoxSelectedAgain)   //Role Scrollbox..
                {
                    if (e.GUIEventCaller.ID == roleslist.ID)
                    {
                        // currentuser is the row whose role button was clicked last; the list is
                        // only visible after such a click.
                        clientWindows[currentuser].role = roleslist.GetListItem(roleslist.Selected);     //set role
                        clientWindows[currentuser].updateclient(currentuser);                            //make updates
                        // The list index (0 bomb, 1 fire, 2 police) is sent, not the role text.
                        manager.SendClientRoleChange(clientWindows[currentuser].userID, roleslist.Selected);      //network send
                        // All role buttons are shown again now that the list is closed.
                        for (a = 0; a < clientWindows.Count; a++) { clientWindows[a].b_role.Visible = true; }     //Hide list and allow buttons.
                        roleslist.Visible = false;
                    }
                }
            }
            if (e.Type == Irrlicht.EventType.KeyInput)                                                      //Keyboard events
            {
                // Escape ends the program straight from the lobby, without the exit button's
                // texture and scene cleanup.
                if (e.Key == Irrlicht.KeyCode.ESCAPE)
                {
                    AddLog("terminating..");                                                                //Write log.
                    manager.Terminate();                                                                     //terminate
                }
                else if (e.Key == Irrlicht.KeyCode.RETURN && bt_startSimulation.Enabled)                    //Start simulation event ( done in same way)
                {
                    run = false;
                    video.RemoveAllTextures();
                    smgr.Clear();
                    AddLog("Closing this interface..");
                    ClearScene();
                    manager.SendGameStart();
                }
            }
            // Always false, so the device goes on handling every event itself as well.
            return false;
        }

        /// <summary>
        /// Clears all managed objects..
        /// </summary>
        internal void ClearScene()
        {
            // These two texts are not in objects and are removed here on their own; the status
            // text may be null.
            if (st_connectionStatus != null) st_connectionStatus.Remove();
            if (st_myIP != null) st_myIP.Remove();
            int a;
            for (a = 0; a < objects.Count; a++)
            {
                if (objects[a] != null) objects[a].Remove();
            }
            // Each row removes its own elements, which this interface does not hold.
            for (a = 0; a < clientWindows.Count; a++) clientWindows[a].removeclient();
        }

        /// <summary>
        /// Adds the new client window.
        /// </summary>
        /// <param name="NewID">The new ID.</param>
        /// <param name="username">The username.</param>
        /// <returns></returns>
        public bool NewClientWindow(int NewID, string username)
        {
            // No more than NumberOfTrainees rows; the caller gets false and can reject the
            // connection.
            if (clientWindows.Count >= Constants.NumberOfTrainees) return false;                               //Return false if limit reached.
            if (clientWindows.Count == 0)
            {                               //If first client.
                clientWindows.Add(new PreSimClientWindow(manager, gui, NewID, username, id++, type));    //Add new client
                // Together with id++ this reserves 10 ids per row, enough for the windowid+0..+3
                // elements it uses.
                id += 9;
                // The first client to join is taken as the local player; that id decides whose
                // ready button stays.
                manager.playerID = NewID;                                                                   //Set current player id.
            }
            else                                                                                                //not first client
            {
                clientWindows.Add(new PreSimClientWindow(manager, gui, NewID, username, id++, type));   //Add new client
                id += 9;
            }
            //set new connection status.
            st_connectionStatus.Text = " " + clientWindows.Count + " trainees connected";
            updateclientsmenu();                //make updates
            AddLog("New Client Window Initialized..");      //write log
            return true;
        }

        /// <summary>
        /// Changes the role.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="role">The role.</param>
        public void ChangeRole(int id, string role)
        {
            // Used only to log when no row had the given id.
            bool flag = false;
            for (int a = 0; a < clientWindows.Count; a++)
            {
                if (clientWindows[a].userID == id)
                {
                    AddLog("Changing role for " + clientWindows[a].username + " to " + role);
                    clientWindows[a].role = role;
                    // The whole list is redrawn so the new role shows and, for trainees, the ready
                    // button's enabled state is updated.
                    updateclientsmenu();
                    flag = true;
                }
            }
            if(!flag)AddLog("Role change request for unknown user");
        }

        /// <summary>
        /// Adds the log.
        /// </summary>
        /// <param name="l">The l.</param>
        private void AddLog(string l)
        {
        }

        /// <summary>
        /// Receives the client ready change.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="b_ready">if set to <c>true</c> [b_ready].</param>
        internal void ReceiveClientReadyChange(int id, bool b_ready)
        {
            // Only a change of a trainee's state moves the counter.
            for (int a = 0; a < clientWindows.Count; a++)
            {
                if (clientWindows[a].userID == id && clientWindows[a].isready != b_ready)
                {
                    if (b_ready) 
                    { 
                        clientWindows[a].isready = true; 
                        totalReadyClients++;
                    }
                    else
                    {
                        clientWindows[a].isready = false;
                        totalReadyClients--;
                    }
                }
            }

            // With 3 trainees the start button turns on only when the counter is exactly 3.
            if (totalReadyClients == Constants.NumberOfTrainees) bt_startSimulation.Enabled = true;
            else bt_startSimulation.Enabled = false;
            updateclientsmenu();
        }

        /// <summary>
        /// Connections the refused.
        /// </summary>
        public void ConnectionRefused()
        {
            // Shown when the trainee limit has been reached.
            st_connectionStatus.Text = "Connection refused. Trainee limit reached";
        }
    }
}
