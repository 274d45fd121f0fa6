/*
 * Draws and redraws one trainee row of the pre-simulation lobby, showing the name, the role, the
 * ready status and an action button. The constructor stores the client's data and draws the row at
 * position 0. The owner then calls updateclient with the row's list index, which first removes the
 * old widgets through removeclient and then builds new ones. Facilitators get a role button and a
 * kick button, while other user types see the role as text and get a ready button.
 */
using System.Collections.Generic;
using Irrlicht.Core;
using Irrlicht.Scene;
using Irrlicht.Video;
using Irrlicht.GUI;
using UT = Irrlicht.GUI.CheckBoxApperance;

namespace Rescue.Graphics
{
    class PreSimClientWindow
    {
        #region Instance Fields

        public string username;
        public bool isready;
        public int userID;
        public string role;
        public int windowid;
        /// <summary>
        /// This is the user type passed in by the creator, and updateclient compares it with
        /// Facilitator to choose between buttons and plain text.
        /// </summary>
        UserTypes t;
        GraphicsManager manager;
        IGUIEnvironment gui;

        IGUIElement t_name, t_rolename;
        public IGUIElement b_ready, b_role;
        IGUIElement t_isready;
        public IGUIElement b_kick;

        /// <summary>
        /// Holds the elements built by the latest updateclient call; removeclient removes each
        /// non-null entry and then empties the list.
        /// </summary>
        List<IGUIElement> objects = new List<IGUIElement>();

        #endregion Instance Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="PreSimClientWindow"/> class.
        /// </summary>
        /// <param name="newmanager">The new manager.</param>
        /// <param name="newgui">The new gui.</param>
        /// <param name="ID">The ID.</param>
        /// <param name="name">The name.</param>
        /// <param name="window">The window.</param>
        /// <param name="newt">The newt.</param>
        public PreSimClientWindow(GraphicsManager newmanager, IGUIEnvironment newgui,int ID, string name, int window,UserTypes newt)
        {
            manager = newmanager;
            gui = newgui;
            t = newt;
            username = name;
            userID = ID;
            role = "no role";
            isready = false;
            windowid = window;
            // Draws the row at offset 0; the owner moves it later by calling updateclient with the
            // row's index in its list.
            updateclient(0);
        }

        /// <summary>
        /// Updateclient Method.
        /// </summary>
        public void updateclient(int offset)
        {
            // Removing first keeps repeated calls from stacking a second set of widgets on the
            // same row.
            removeclient();
            // Each row is 30 design pixels tall and starts at 580, so offset 2 spans 640 to 670
            // before WResized and HResized scale it to the window. IDs windowid through windowid+3
            // tag the four cells.
            t_name = gui.AddStaticText(username, new Rect(manager.WResized(50), manager.HResized(580 + offset * 30), manager.WResized(350), manager.HResized(610 + offset * 30)), true, false, null, windowid);
            if (t == UserTypes.Facilitator)
                b_role = gui.AddButton(new Rect(manager.WResized(350), manager.HResized(580 + offset * 30), manager.WResized(650), manager.HResized(610 + offset * 30)), null, windowid + 1, role);
            else
                t_rolename = gui.AddStaticText(role, new Rect(manager.WResized(350), manager.HResized(580 + offset * 30), manager.WResized(650), manager.HResized(610 + offset * 30)), true, false, null, windowid + 1);
            t_isready = gui.AddStaticText("", new Rect(manager.WResized(650), manager.HResized(580 + offset * 30), manager.WResized(850), manager.HResized(610 + offset * 30)), true, false, null, windowid+2);
            if (isready) t_isready.Text = "ready";
            else t_isready.Text = "not ready";
            if (t == UserTypes.Facilitator)
                b_kick = gui.AddButton(new Rect(manager.WResized(850), manager.HResized(580 + offset * 30), manager.WResized(950), manager.HResized(610 + offset * 30)), null, windowid + 3, "kick");
            else
            {
                b_ready = gui.AddButton(new Rect(manager.WResized(850), manager.HResized(580 + offset * 30), manager.WResized(950), manager.HResized(610 + offset * 30)), null, windowid + 3, "ready");
                // The ready button stays disabled while role still holds the initial "no role"
                // text, so a trainee cannot report ready without a squad.
                if (role == "no role") b_ready.Enabled = false;
                else b_ready.Enabled = true;
            }
            // Fields that were not built for this user type are added as they stand, and
            // removeclient skips any null entries.
            objects.Add(t_isready);
            objects.Add(t_name);
            objects.Add(b_kick);
            objects.Add(b_role);
            objects.Add(b_ready);
            objects.Add(t_rolename);
        }

        /// <summary>
        /// Remove Client
        /// </summary>
        public void removeclient()
        {
            // Calls Remove on each stored element and then clears the list, so the next
            // updateclient starts empty.
            for (int a = 0; a < objects.Count; a++)
            {
                if (objects[a] != null)
                {
                    objects[a].Remove();
                }
            }
            objects.Clear();
        }
    }
}
