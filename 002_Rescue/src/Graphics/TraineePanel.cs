/*
 * Draws and updates the on-screen panel for one trainee's squad. The constructor lays out a
 * disabled background button, a portrait slot, three status texts, a selection label, a progress
 * bar and five hidden order buttons, numbering their IDs from a given start, and picks the
 * portrait and bar color by user type. Each frame drawgui paints the portrait and, while an action
 * runs, the progress bar; Tick copies the engine's status strings. updateobjects caches the scene
 * objects, selectObjectByID chooses an interactive one, updateOrderButtons shows one button per
 * order the engine offers for it, and DoInteraction sends the order at a button's index back to
 * the engine.
 */
using System;
using System.Collections.Generic;
using Rescue.Engine;
using Irrlicht.Video;
using Irrlicht.GUI;
using Rescue.Engine.Characters;
using Irrlicht.Core;
using Rescue.Engine.Characters.Squads;


namespace Rescue.Graphics
{
    class TraineePanel
    {
        /// <summary>
        /// Supplies squad status, health, resource and action progress, lists the orders allowed on
        /// an object, and receives the chosen order.
        /// </summary>
        private IClientUserInterface engine;

        private GraphicsManager manager;
        private IVideoDriver video;
        private IGUIEnvironment gui;
        private GameGraphics graphic;

        private string policeman = "..\\..\\media\\GUI_Images\\policeman3.jpg";
        private string fireman = "..\\..\\media\\GUI_Images\\fireman3.jpg";
        private string bomberman = "..\\..\\media\\GUI_Images\\bomberman3.jpg";

        private IGUIElement bt_guibody;
        private IGUIElement bt_guiimage;
        private IGUIElement st_status;
        private IGUIElement st_resource;
        private IGUIElement st_health;
        public IGUIElement bt_order1;
        public IGUIElement bt_order2;
        public IGUIElement bt_order3;
        public IGUIElement bt_order4;
        public IGUIElement bt_order5;

        private ITexture squad;
        private UserTypes trainetype;

        /// <summary>
        /// Holds the buttons in the order 1, 2, 3, 4, 5, so index i is button i+1: indices 0–2 form
        /// the top row and 3–4 the bottom row.
        /// </summary>
        private List<IGUIElement> orderbuttons = new List<IGUIElement>();

        private IGUIElement st_selectedobje;
        private CustomObject selectedobje;


        private IGUIElement bar;

        /// <summary>
        /// Cached object list searched by selectObjectByID; replaced only through updateobjects.
        /// </summary>
        private List<CustomObject> allobjects = new List<CustomObject>();

        /// <summary>
        /// Kept parallel to orderbuttons: entry i is the order shown on orderbuttons[i], and
        /// DoInteraction resolves a button index through it.
        /// </summary>
        private List<AbstractSquad.SquadOrders> availableorders = new List<AbstractSquad.SquadOrders>();

        /// <summary>
        /// Remains this default for any user type the constructor's switch does not handle.
        /// </summary>
        private Color barcolor = new Color(255, 255, 255, 255);

        /// <summary>
        /// id is incremented once per element, so the panel takes twelve consecutive IDs: body,
        /// image, status, health, resource, selection label, bar, then order1, order4, order2,
        /// order5, order3; the caller's variable is unchanged because id is passed by value.
        /// </summary>
        public TraineePanel(IVideoDriver newv, GraphicsManager newmanager, IGUIEnvironment newgui, int id, IClientUserInterface newengine, GameGraphics newgraphic, UserTypes type)
        {
            manager = newmanager;
            video = newv;
            gui = newgui;
            graphic = newgraphic;
            trainetype = type;
            engine = newengine;

            bt_guibody = gui.AddButton(new Rect(manager.WResized(900), manager.HResized(500),
                                manager.WResized(1200), manager.HResized(750)), null, id++, " ");
            // Disabled so the body acts as a background frame and does not react to clicks.
            bt_guibody.Enabled = false;

            bt_guiimage = gui.AddButton(new Rect(manager.WResized(930), manager.HResized(630),
                                manager.WResized(1030), manager.HResized(720)), null, id++, " ");
            bt_guibody.Enabled = false;

            st_status = gui.AddStaticText("idle", new Rect(manager.WResized(1030), manager.HResized(630),
                                manager.WResized(1170), manager.HResized(660)), true, true, null, id++);

            st_health = gui.AddStaticText("idle", new Rect(manager.WResized(1030), manager.HResized(660),
                                manager.WResized(1170), manager.HResized(690)), true, true, null, id++);

            st_resource = gui.AddStaticText("idle", new Rect(manager.WResized(1030), manager.HResized(690),
                                manager.WResized(1170), manager.HResized(720)), true, true, null, id++);

            st_selectedobje = gui.AddStaticText("idle", new Rect(manager.WResized(950), manager.HResized(590),
                                manager.WResized(1150), manager.HResized(620)), true, true, null, id++);

            bar = gui.AddButton(new Rect(manager.WResized(950), manager.HResized(725),
                                manager.WResized(1150), manager.HResized(745)), null, id++, "");
            // Shown by drawgui only while the engine reports an action in progress.
            bar.Visible = false;

            // All order buttons start hidden; updateOrderButtons shows one per available order.
            bt_order1 = gui.AddButton(new Rect(manager.WResized(915), manager.HResized(515),
                                manager.WResized(1005), manager.HResized(545)), null, id++, "order1");
            bt_order1.Visible = false;

            bt_order4 = gui.AddButton(new Rect(manager.WResized(960), manager.HResized(545),
                                manager.WResized(1050), manager.HResized(575)), null, id++, "order4");
            bt_order4.Visible = false;

            bt_order2 = gui.AddButton(new Rect(manager.WResized(1005), manager.HResized(515),
                                manager.WResized(1095), manager.HResized(545)), null, id++, "order2");
            bt_order2.Visible = false;



            bt_order5 = gui.AddButton(new Rect(manager.WResized(1050), manager.HResized(545),
                                manager.WResized(1140), manager.HResized(575)), null, id++, "order5");
            bt_order5.Visible = false;


            bt_order3 = gui.AddButton(new Rect(manager.WResized(1095), manager.HResized(515),
                                manager.WResized(1185), manager.HResized(545)), null, id++, "order3");
            bt_order3.Visible = false;


            // Other user types keep a null portrait texture and the default bar color.
            switch (trainetype)
            {
                case UserTypes.Policeman:
                    squad = video.GetTexture(policeman);
                    barcolor = new Color(255, 0, 0, 255);
                    break;
                case UserTypes.Fireman:
                    squad = video.GetTexture(fireman);
                    barcolor = new Color(255, 255, 0, 0);
                    break;
                case UserTypes.Bomberman:
                    squad = video.GetTexture(bomberman);
                    barcolor = new Color(255, 0, 255, 0);
                    break;
            }
            // The insertion order sets the index mapping used by updateOrderButtons and
            // DoInteraction.
            orderbuttons.Add(bt_order1);
            orderbuttons.Add(bt_order2);
            orderbuttons.Add(bt_order3);
            orderbuttons.Add(bt_order4);
            orderbuttons.Add(bt_order5);
            
        }
        /// <summary>
        /// The bar's right edge moves left as degree grows, in reference units before scaling:
        /// degree 0 spans 952 to 1148, degree 0.5 ends at 1048; the (int) cast truncates before
        /// scaling. It draws immediately, so it has to be called while a frame is being drawn.
        /// </summary>
        public void drawbar(double degree)
        {
            
            video.Draw2DRectangle(barcolor,
                new Rect(manager.WResized(952), manager.HResized(727),
                         manager.WResized((int)(1148 - 200 * degree)), manager.HResized(743)));
        }
        public void drawgui()
        {
            // The source rectangle is scaled as well, so the portrait covers the image button's
            // 100×90 reference area; the final false draws it without its alpha channel.
            video.Draw2DImage(squad, new Position2D(manager.WResized(930), manager.HResized(630)),
                                 new Rect(manager.WResized(0), manager.HResized(0), manager.WResized(100), manager.HResized(90)),
                                 new Color(255, 255, 255, 255), false);

            
            // A null GUI_SquadAction means no action is running; otherwise the disabled bar button
            // serves as the frame and drawbar paints the fill over it.
            if (engine.GUI_SquadAction != null)
            {
                bar.Visible = true;
                bar.Enabled = false;
                drawbar((double)engine.GUI_SquadAction);
            }
            else
                bar.Visible = false;

           
        }
        public void updateobjects(List<CustomObject> objectslist)
        {
            // The cache is replaced only when the count differs, so a new list of the same length
            // is ignored; otherwise the caller's list is kept by reference.
            if (allobjects.Count == objectslist.Count)
                return;
            allobjects = objectslist;
        }

        /// <summary>
        /// Linear search by ID; only bombs, doors, fires, civilians and vehicles become the
        /// selection. A match of another type returns the previous selection (possibly null)
        /// unchanged, and no match returns null while keeping the old selection.
        /// </summary>
        public CustomObject selectObjectByID(int id)
        {
            for (int i = 0; i < allobjects.Count; i++)
            {
                if (allobjects[i].ID == id)
                {
                    if (allobjects[i].ObjectType == CustomObject.ObjectTypes.Bomb ||
                                    allobjects[i].ObjectType == CustomObject.ObjectTypes.Door ||
                                    allobjects[i].ObjectType == CustomObject.ObjectTypes.Fire ||
                                    allobjects[i].ObjectType == CustomObject.ObjectTypes.Civilian ||
                                    allobjects[i].ObjectType == CustomObject.ObjectTypes.Vehicle)
                    {
                        selectedobje = allobjects[i];
                        st_selectedobje.Text = selectedobje.Name + " " + selectedobje.ID;
                        updateOrderButtons();
                        return allobjects[i];
                    }
                    return selectedobje;
                }

            }
            return null;
        }

        public void updateOrderButtons()
        {
            // With nothing selected the buttons keep whatever they last showed.
            if (selectedobje == null)
                return;
            // The engine's list may hold at most five orders, one per entry in orderbuttons.
            List<AbstractSquad.SquadOrders> availables = engine.GetAvaibleOrders(selectedobje.ID);
            availableorders.Clear();
            // Example: with two orders, buttons 1 and 2 show their labels and the second loop
            // hides buttons 3, 4 and 5.
            for (int i = 0; i < availables.Count; i++)
            {
                orderbuttons[i].Visible = true;
                availableorders.Add(availables[i]);
                orderbuttons[i].Text = convertOrderToString(availables[i]);
            }
            for (int i = availables.Count; i < 5; i++)
            {
                orderbuttons[i].Visible = false;
            }
            
        }

        public void Tick()
        {
            // Any exception from the engine's getters replaces all three texts with "loading" for
            // this tick.
            try
            {
                st_status.Text = engine.GUI_SquadStatus;
                st_health.Text = engine.GUI_SquadHealth;
                st_resource.Text = engine.GUI_SquadResource;
            }
            catch
            {
                st_status.Text = "loading";
                st_health.Text = "loading";
                st_resource.Text = "loading";
            }
        }

        /// <summary>
        /// i is a button index into availableorders; with three orders, i = 3 or any negative value
        /// returns false without sending anything.
        /// </summary>
        public bool DoInteraction(int i)
        {
            if (selectedobje == null )
                return false;
            if (i < 0 || i >= availableorders.Count)
                return false;
            engine.OrderSquadToInteractWithObject(selectedobje.ID, returnOrderByIndex(i));
            return true;
        }

        public AbstractSquad.SquadOrders returnOrderByIndex(int i)
        {
            return availableorders[i];
        }

        /// <summary>
        /// Orders not handled below are shown as "undefined".
        /// </summary>
        public string convertOrderToString(AbstractSquad.SquadOrders order)
        {
            string converted = "undefined";

            switch (order)
            {
                case AbstractSquad.SquadOrders.BreakDoor:
                    converted = "break";
                    break;
                case AbstractSquad.SquadOrders.DefuseBomb:
                    converted = "defuse";
                    break;
                case AbstractSquad.SquadOrders.ExplodeDoor:
                    converted = "explode";
                    break;
                case AbstractSquad.SquadOrders.ExtinguishFast:
                    converted = "ext. fast";
                    break;
                case AbstractSquad.SquadOrders.ExtinguishSlowly:
                    converted = "ext. slowly";
                    break;
                case AbstractSquad.SquadOrders.GotoObject:
                    converted = "go";
                    break;
                case AbstractSquad.SquadOrders.OpenCloseDoor:
                    converted = "open/close";
                    break;
                case AbstractSquad.SquadOrders.RescueCivilian:
                    converted = "rescue";
                    break;
                case AbstractSquad.SquadOrders.SeekBomb:
                    converted = "seek";
                    break;
                case AbstractSquad.SquadOrders.Stop:
                    converted = "stop";
                    break;
            }

            return converted;
        }
    }
}
