/*
 * Builds and runs the right-hand control panel of the game screen with Irrlicht GUI elements: a
 * minimap, four object lists (bombs, doors, fires, civilians) that share one spot, action buttons
 * for each list, squad selectors with status texts and progress bars, and five order buttons. The
 * caller feeds it the world's objects through updateobjects, pushes engine status into the texts
 * with Tick, and draws highlights and squad portraits each frame through drawsquads. Selecting an
 * object by ID switches the visible list, enables the matching actions and asks the engine,
 * through IHostUserInterface, which orders the chosen squad may give. DoInteraction and
 * DoFacilInteraction then send the chosen order back. The selected object, the selected squad and
 * the currently shown list are the state most methods read and change.
 */
using Irrlicht;

namespace Rescue.Graphics
{
    using System;
    using System.Collections.Generic;
    using Irrlicht;
    using Irrlicht.Core;
    using Irrlicht.GUI;
    using Irrlicht.Video;
    using Rescue.Engine;
    using Rescue.Engine.Characters.Squads;

    class FacilitatorPanel
    {
        /// <summary>
        /// Portrait image paths, relative to the process working directory; drawsquads loads them
        /// through GetTexture on every draw.
        /// </summary>
        private string policeman = @"..\..\media\GUI_Images\policeman2.png";
        private string fireman = @"..\..\media\GUI_Images\fireman2.jpg";
        private string bomberman = @"..\..\media\GUI_Images\bomberman2.jpg";

        /// <summary>
        /// Minimap drawn inside the bt_mapbody frame; updateobjects hands it the object list and
        /// the current selection each update.
        /// </summary>
        public MiniMap map;

        /// <summary>
        /// Source of squad status, order lists and bomb times, and the target of every Interact
        /// call made from this panel.
        /// </summary>
        private IHostUserInterface engine; // network

        private GraphicsManager manager;
        private IVideoDriver video;
        private IGUIEnvironment gui;   // 2D gui
        private GameGraphics graphic; // 3D graphic

        /// <summary>
        /// Object count seen at the last list rebuild; starts at 0, so the first non-empty update
        /// always fills the lists.
        /// </summary>
        private int objectcount;
        /// <summary>
        /// The five order buttons in order1..order5 order, so index i here matches index i in
        /// availableorders.
        /// </summary>
        private List<IGUIElement> orderbuttons = new List<IGUIElement>();
        /// <summary>
        /// Facilitator action buttons below the lists; every Open*List method hides all of them and
        /// then shows only its own.
        /// </summary>
        private List<IGUIElement> facorders = new List<IGUIElement>();
        /// <summary>
        /// The elements clearpanel removes: the panel body, the four list buttons and the two view
        /// buttons.
        /// </summary>
        private List<IGUIElement> objects = new List<IGUIElement>();
        /// <summary>
        /// Last object list passed to updateobjects; selectObjectByID and updateBombs search it, so
        /// before the first update lookups find nothing.
        /// </summary>
        private List<CustomObject> allobjects = new List<CustomObject>();
        /// <summary>
        /// Orders shown on the order buttons, filled by updateOrderButtons in the same order as the
        /// buttons, so DoInteraction can index it by button number.
        /// </summary>
        private List<AbstractSquad.SquadOrders> availableorders = new List<AbstractSquad.SquadOrders>();

        //list boxes
        public IGUIListBox l_bombs;
        public IGUIListBox l_doors;
        public IGUIListBox l_fires;
        public IGUIListBox l_civils;
        /// <summary>
        /// Whichever of the four list boxes is visible; each Open*List hides it before switching,
        /// so only one list shows at a time.
        /// </summary>
        private IGUIListBox l_currentlist;

        // buttons
        public IGUIElement bt_bombs;
        public IGUIElement bt_doors;
        public IGUIElement bt_fires;
        public IGUIElement bt_civils;
        public IGUIElement bt_freemode;
        public IGUIElement bt_walkthrough;
        public IGUIElement bt_police;
        public IGUIElement bt_fireman;
        public IGUIElement bt_bomberman;

        /// <summary>
        /// Two staggered rows: orders 1 to 3 at one height and orders 4 and 5 offset between them
        /// just below.
        /// </summary>
        public IGUIElement bt_order1;
        public IGUIElement bt_order2;
        public IGUIElement bt_order3;
        public IGUIElement bt_order4;
        public IGUIElement bt_order5;

        /// <summary>
        /// Object actions grouped by list type; several share the same rectangle, which works
        /// because only one group is visible at a time.
        /// </summary>
        public IGUIElement bt_fireadd;
        public IGUIElement bt_fireremove;
        public IGUIElement bt_bombinc;
        public IGUIElement bt_bombdec;
        public IGUIElement bt_bombdef;
        public IGUIElement bt_doorbreak;
        public IGUIElement bt_savecivil;

        public IGUIElement bt_body;
        public IGUIElement bt_mapbody;
        public IGUIElement bt_firstfloor;
        public IGUIElement bt_secondfloor;

        /// <summary>
        /// Label naming the selected object, set in selectObjectByID as its name followed by its
        /// ID.
        /// </summary>
        public IGUIElement st_selectedObject;
        /// <summary>
        /// Squad that order buttons and DoInteraction act for; set only by the three select*
        /// methods.
        /// </summary>
        public CustomObject.ObjectTypes selectedsquad;
        /// <summary>
        /// Object currently acted on; null until selectObjectByID finds a selectable object, and
        /// most actions return early or need it set.
        /// </summary>
        public CustomObject selectedobje;

        /// <summary>
        /// Three text rows per squad (status, health, resource), filled by Tick and redrawn by
        /// drawselecteds for the selected squad.
        /// </summary>
        private IGUIElement st_policestatus;
        private IGUIElement st_firemanstatus;
        private IGUIElement st_bomberstatus;
        private IGUIElement st_policehealth;
        private IGUIElement st_firemanhealth;
        private IGUIElement st_bomberhealth;
        private IGUIElement st_policeres;
        private IGUIElement st_firemanres;
        private IGUIElement st_bomberres;

        /// <summary>
        /// Scratch texture reused by drawsquads for each portrait in turn.
        /// </summary>
        private ITexture squad;

        /// <summary>
        /// Buttons to highlight in drawselecteds: the current view mode, floor and object list.
        /// </summary>
        public IGUIElement selectedview;
        public IGUIElement selectedfloor;
        public IGUIElement selectedlist;

        /// <summary>
        /// Disabled buttons used as frames for the action progress bars; drawselecteds shows each
        /// only while the engine reports a value for that squad.
        /// </summary>
        public IGUIElement policebar;
        public IGUIElement firebar;
        public IGUIElement bomberbar;

        /// <summary>
        /// Every element gets its own GUI id, counting up from id: 42 elements take id to id+41.
        /// Since id is a value parameter, the caller's variable is not advanced.
        /// </summary>
        public FacilitatorPanel(IVideoDriver newv, GraphicsManager newmanager, IGUIEnvironment newgui, int id, IHostUserInterface engine, GameGraphics newgraphic)
        {
            // The minimap is created before this panel's own elements.
            map = new MiniMap(newmanager, newgui, newv);

            manager = newmanager;
            video = newv;
            gui = newgui;
            graphic = newgraphic;
            objectcount = 0;
            this.engine = engine;

            // Rectangles are written in a layout where the panel spans x 900 to 1280 and y 0 to
            // 800, and each value goes through manager.WResized or HResized. The full-panel button
            // is disabled and serves as the background.
            this.bt_body = gui.AddButton(new Rect(manager.WResized(900), manager.HResized(0), manager.WResized(1280), manager.HResized(800)), null, id++, " "); // panel body
            this.bt_body.Enabled = false;

            // All four list boxes share one rectangle; only the bomb list starts visible, and
            // l_currentlist points at it so OpenBombsList can hide it and switch.
            this.l_bombs = gui.AddListBox(new Rect(manager.WResized(1050), manager.HResized(300), manager.WResized(1250), manager.HResized(450)), null, id++, true);
            this.l_currentlist = this.l_bombs;
            this.l_doors = gui.AddListBox(new Rect(manager.WResized(1050), manager.HResized(300), manager.WResized(1250), manager.HResized(450)), null, id++, true);
            this.l_doors.Visible = false;
            this.l_fires = gui.AddListBox(new Rect(manager.WResized(1050), manager.HResized(300), manager.WResized(1250), manager.HResized(450)), null, id++, true);
            this.l_fires.Visible = false;
            this.l_civils = gui.AddListBox(new Rect(manager.WResized(1050), manager.HResized(300), manager.WResized(1250), manager.HResized(450)), null, id++, true);
            this.l_civils.Visible = false;

            // The bomb actions start disabled and are enabled only once a bomb is selected.
            this.bt_bombinc = gui.AddButton(new Rect(manager.WResized(1050), manager.HResized(450), manager.WResized(1110), manager.HResized(470)), null, id++, "inc.");
            this.bt_bombinc.Enabled = false;
            this.bt_bombdec = gui.AddButton(new Rect(manager.WResized(1110), manager.HResized(450), manager.WResized(1170), manager.HResized(470)), null, id++, "dec.");
            this.bt_bombdec.Enabled = false;
            this.bt_bombdef = gui.AddButton(new Rect(manager.WResized(1170), manager.HResized(450), manager.WResized(1250), manager.HResized(470)), null, id++, "def.");
            this.bt_bombdef.Enabled = false;
            this.bt_fireadd = gui.AddButton(new Rect(manager.WResized(1050), manager.HResized(450), manager.WResized(1150), manager.HResized(470)), null, id++, "new.");
            this.bt_fireadd.Visible = false;
            this.bt_fireremove = gui.AddButton(new Rect(manager.WResized(1150), manager.HResized(450), manager.WResized(1250), manager.HResized(470)), null, id++, "ext.");
            this.bt_fireremove.Visible = false;
            this.bt_savecivil = gui.AddButton(new Rect(manager.WResized(1050), manager.HResized(450), manager.WResized(1150), manager.HResized(470)), null, id++, "rescue");
            this.bt_savecivil.Visible = false;
            this.bt_doorbreak = gui.AddButton(new Rect(manager.WResized(1050), manager.HResized(450), manager.WResized(1150), manager.HResized(470)), null, id++, "open");
            this.bt_fireadd.Visible = false;

            // List selector buttons stacked 30 units apart at the left of the lists.
            this.bt_bombs = gui.AddButton(new Rect(manager.WResized(930), manager.HResized(300), manager.WResized(1050), manager.HResized(330)), null, id++, "bombs");
            this.bt_doors = gui.AddButton(new Rect(manager.WResized(930), manager.HResized(330), manager.WResized(1050), manager.HResized(360)), null, id++, "doors");
            this.bt_fires = gui.AddButton(new Rect(manager.WResized(930), manager.HResized(360), manager.WResized(1050), manager.HResized(390)), null, id++, "fires");
            this.bt_civils = gui.AddButton(new Rect(manager.WResized(930), manager.HResized(390), manager.WResized(1050), manager.HResized(420)), null, id++, "civils");

            this.bt_freemode = gui.AddButton(new Rect(manager.WResized(900), manager.HResized(0), manager.WResized(1090), manager.HResized(30)), null, id++, "free mode");
            this.bt_walkthrough = gui.AddButton(new Rect(manager.WResized(1090), manager.HResized(0), manager.WResized(1280), manager.HResized(30)), null, id++, "walk through");

            this.bt_police = gui.AddButton(new Rect(manager.WResized(950), manager.HResized(560), manager.WResized(1025), manager.HResized(630)), null, id++, "policeman");
            this.bt_fireman = gui.AddButton(new Rect(manager.WResized(950), manager.HResized(630), manager.WResized(1025), manager.HResized(700)), null, id++, "fireman");
            this.bt_bomberman = gui.AddButton(new Rect(manager.WResized(950), manager.HResized(700), manager.WResized(1025), manager.HResized(770)), null, id++, "bomber");

            // Order buttons stay hidden until updateOrderButtons has orders to show.
            this.bt_order1 = gui.AddButton(new Rect(manager.WResized(910), manager.HResized(510), manager.WResized(1030), manager.HResized(530)), null, id++, "order1");
            this.bt_order1.Visible = false;
            this.bt_order4 = gui.AddButton(new Rect(manager.WResized(970), manager.HResized(530), manager.WResized(1090), manager.HResized(550)), null, id++, "order4");
            this.bt_order4.Visible = false;
            this.bt_order2 = gui.AddButton(new Rect(manager.WResized(1030), manager.HResized(510), manager.WResized(1150), manager.HResized(530)), null, id++, "order2");
            this.bt_order2.Visible = false;
            this.bt_order5 = gui.AddButton(new Rect(manager.WResized(1090), manager.HResized(530), manager.WResized(1210), manager.HResized(550)), null, id++, "order5");
            this.bt_order5.Visible = false;
            this.bt_order3 = gui.AddButton(new Rect(manager.WResized(1150), manager.HResized(510), manager.WResized(1270), manager.HResized(530)), null, id++, "order3");
            this.bt_order3.Visible = false;

            // Disabled frame marking the minimap area.
            this.bt_mapbody = gui.AddButton(new Rect(manager.WResized(920), manager.HResized(80), manager.WResized(1220), manager.HResized(280)), null, id++, "minimap");
            this.bt_mapbody.Enabled = false;

            this.bt_firstfloor = gui.AddButton(new Rect(manager.WResized(920), manager.HResized(60), manager.WResized(1020), manager.HResized(80)), null, id++, "1.floor");
            this.bt_secondfloor = gui.AddButton(new Rect(manager.WResized(1020), manager.HResized(60), manager.WResized(1120), manager.HResized(80)), null, id++, "2.floor");

            this.st_selectedObject = gui.AddStaticText("selected obje", new Rect(manager.WResized(1000), manager.HResized(480), manager.WResized(1180), manager.HResized(500)), true, true, null, id++);

            // Placeholder texts that Tick overwrites with engine status.
            this.st_policestatus = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(560), manager.WResized(1200), manager.HResized(590)), true, true, null, id++);
            this.st_policehealth = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(590), manager.WResized(1200), manager.HResized(610)), true, true, null, id++);
            this.st_policeres = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(610), manager.WResized(1200), manager.HResized(630)), true, true, null, id++);
            this.policebar = gui.AddButton(new Rect(manager.WResized(1210), manager.HResized(560), manager.WResized(1230), manager.HResized(630)), null, id++, "");
            this.policebar.Enabled = false;

            this.st_firemanstatus = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(630), manager.WResized(1200), manager.HResized(660)), true, true, null, id++);
            this.st_firemanhealth = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(660), manager.WResized(1200), manager.HResized(680)), true, true, null, id++);
            this.st_firemanres = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(680), manager.WResized(1200), manager.HResized(700)), true, true, null, id++);
            this.firebar = gui.AddButton(new Rect(manager.WResized(1210), manager.HResized(630), manager.WResized(1230), manager.HResized(700)), null, id++, "");
            this.firebar.Enabled = false;

            this.st_bomberstatus = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(700), manager.WResized(1200), manager.HResized(730)), true, true, null, id++);
            this.st_bomberhealth = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(730), manager.WResized(1200), manager.HResized(750)), true, true, null, id++);
            this.st_bomberres = gui.AddStaticText("idle", new Rect(manager.WResized(1025), manager.HResized(750), manager.WResized(1200), manager.HResized(770)), true, true, null, id++);
            this.bomberbar = gui.AddButton(new Rect(manager.WResized(1210), manager.HResized(700), manager.WResized(1230), manager.HResized(770)), null, id++, "");
            this.bomberbar.Enabled = false;

            // Default highlights: first floor, walk-through view, bomb list.
            this.selectedfloor = this.bt_firstfloor;
            this.selectedview = this.bt_walkthrough;
            this.selectedlist = this.bt_bombs;

            this.objects.Add(this.bt_body);
            this.objects.Add(this.bt_bombs);
            this.objects.Add(this.bt_doors);
            this.objects.Add(this.bt_fires);
            this.objects.Add(this.bt_civils);
            this.objects.Add(this.bt_freemode);
            this.objects.Add(this.bt_walkthrough);

            this.orderbuttons.Add(this.bt_order1);
            this.orderbuttons.Add(this.bt_order2);
            this.orderbuttons.Add(this.bt_order3);
            this.orderbuttons.Add(this.bt_order4);
            this.orderbuttons.Add(this.bt_order5);

            this.facorders.Add(this.bt_fireadd);
            this.facorders.Add(this.bt_fireremove);
            this.facorders.Add(this.bt_bombdec);
            this.facorders.Add(this.bt_bombdef);
            this.facorders.Add(this.bt_bombinc);
            this.facorders.Add(this.bt_savecivil);
            this.facorders.Add(this.bt_doorbreak);

            // Puts the panel into its starting state: bomb list and bomb actions visible, other
            // action buttons hidden.
            this.OpenBombsList();
        }

        /// <summary>
        /// degree is the fraction of the bar to fill, growing upward from the bar's bottom inner
        /// edge. For example, 0.5 gives a top of 632 - 35 = 597, so the fill runs 597 to 628; 1.0
        /// gives 562 to 628, 2 units inside the 560 to 630 frame.
        /// </summary>
        public void drawpolicebar(double degree)
        {
            this.video.Draw2DRectangle(new Color(255, 0, 0, 255), new Rect(manager.WResized(1212), manager.HResized((int)(632.0 - 70.0 * degree)), manager.WResized(1228), manager.HResized(628)));
        }

        /// <summary>
        /// Same fill rule as the police bar, shifted down 70 units to the fireman row.
        /// </summary>
        public void drawfirebar(double degree)
        {
            this.video.Draw2DRectangle(new Color(255, 255, 0, 0), new Rect(manager.WResized(1212), manager.HResized((int)(702.0 - 70.0 * degree)), manager.WResized(1228), manager.HResized(698)));
        }

        /// <summary>
        /// Same fill rule, shifted down 140 units to the bomber row.
        /// </summary>
        public void drawbomberbar(double degree)
        {
            this.video.Draw2DRectangle(new Color(255, 0, 255, 0), new Rect(manager.WResized(1212), manager.HResized((int)(772.0 - 70.0 * degree)), manager.WResized(1228), manager.HResized(768)));
        }

        /// <summary>
        /// Called each frame from drawsquads. A filled rectangle is drawn over each selected
        /// button's area and the button is then drawn again on top, so it shows as highlighted;
        /// swapping the two steps would cover the button.
        /// </summary>
        public void drawselecteds()
        {
            this.video.Draw2DRectangle(new Color(255, 0, 255, 255), this.selectedview.AbsolutePosition);
            this.selectedview.Draw();

            this.video.Draw2DRectangle(new Color(255, 0, 255, 255), this.selectedlist.AbsolutePosition);
            this.selectedlist.Draw();

            this.video.Draw2DRectangle(new Color(255, 0, 255, 255), this.selectedfloor.AbsolutePosition);
            this.selectedfloor.Draw();

            // The selected squad's whole row is shaded and its three texts drawn again above the
            // shade; no row is shaded for any other squad value.
            switch (this.selectedsquad)
            {
                case CustomObject.ObjectTypes.PoliceLeader:
                    this.video.Draw2DRectangle(new Color(255, 240, 200, 240), new Rect(manager.WResized(950), manager.HResized(560), manager.WResized(1200), manager.HResized(630)));
                    this.st_policestatus.Draw();
                    this.st_policehealth.Draw();
                    this.st_policeres.Draw();
                    break;
                case CustomObject.ObjectTypes.FirefighterLeader:
                    this.video.Draw2DRectangle(new Color(255, 240, 200, 240), new Rect(manager.WResized(950), manager.HResized(630), manager.WResized(1200), manager.HResized(700)));
                    this.st_firemanstatus.Draw();
                    this.st_firemanhealth.Draw();
                    this.st_firemanres.Draw();
                    break;
                case CustomObject.ObjectTypes.BombermanLeader:
                    this.video.Draw2DRectangle(new Color(255, 240, 200, 240), new Rect(manager.WResized(950), manager.HResized(700), manager.WResized(1200), manager.HResized(770)));
                    this.st_bomberstatus.Draw();
                    this.st_bomberhealth.Draw();
                    this.st_bomberres.Draw();
                    break;
            }

            // The bars follow the engine's nullable action values: a value shows the frame and
            // fills it, and null hides the frame.
            if (this.engine.GUI_PoliceAction.HasValue)
            {
                this.policebar.Visible = true;
                this.drawpolicebar(this.engine.GUI_PoliceAction.Value);
            }
            else
                this.policebar.Visible = false;

            if (this.engine.GUI_FiremanAction.HasValue)
            {
                this.firebar.Visible = true;
                this.drawfirebar(this.engine.GUI_FiremanAction.Value);
            }
            else
                this.firebar.Visible = false;

            if (this.engine.GUI_BombermanAction.HasValue)
            {
                this.bomberbar.Visible = true;
                this.drawbomberbar(this.engine.GUI_BombermanAction.Value);
            }
            else
                this.bomberbar.Visible = false;
        }

        /// <summary>
        /// Draws the highlights first and then the three portraits over the left part of each squad
        /// row, so the portraits stay on top of any row shading.
        /// </summary>
        public void drawsquads()
        {
            drawselecteds();
            
            this.squad = this.video.GetTexture(policeman);
            // Source rectangle 0,0 to 75,70 takes the top-left part of each texture, matching the
            // 75 by 70 squad button beneath it.
            this.video.Draw2DImage(squad, new Position2D(manager.WResized(950), manager.HResized(560)), new Rect(manager.WResized(0), manager.HResized(0), manager.WResized(75), manager.HResized(70)), new Color(255, 255, 255, 255), false);
            this.squad = this.video.GetTexture(this.fireman);
            this.video.Draw2DImage(squad, new Position2D(manager.WResized(950), manager.HResized(630)), new Rect(manager.WResized(0), manager.HResized(0), manager.WResized(75), manager.HResized(70)), new Color(255, 255, 255, 255), false);
            this.squad = this.video.GetTexture(this.bomberman);
            this.video.Draw2DImage(squad, new Position2D(manager.WResized(950), manager.HResized(700)), new Rect(manager.WResized(0), manager.HResized(0), manager.WResized(75), manager.HResized(70)), new Color(255, 255, 255, 255), false);
        }

        /// <summary>
        /// Switches the panel to the bomb list. A selection in the list is dropped when the
        /// selected object is not a bomb, and the bomb actions are shown but enabled only for a
        /// selected bomb.
        /// </summary>
        public void OpenBombsList()
        {
            this.selectedlist = this.bt_bombs;
            this.l_currentlist.Visible = false;
            this.l_bombs.Visible = true;
            this.l_currentlist = this.l_bombs;
            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType != CustomObject.ObjectTypes.Bomb)
                    this.l_currentlist.Selected = -1;

            for (int i = 0; i < this.facorders.Count; i++)
                this.facorders[i].Visible = false;

            this.bt_bombinc.Visible = true;
            this.bt_bombdec.Visible = true;
            this.bt_bombdef.Visible = true;

            this.bt_bombinc.Enabled = false;
            this.bt_bombdec.Enabled = false;
            this.bt_bombdef.Enabled = false;

            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType == CustomObject.ObjectTypes.Bomb)
                {
                    this.bt_bombinc.Enabled = true;
                    this.bt_bombdec.Enabled = true;
                    this.bt_bombdef.Enabled = true;
                }
        }

        /// <summary>
        /// Door version of OpenBombsList: shows the door list and its open button, enabled only
        /// when the selected object is a door.
        /// </summary>
        public void OpenDoorsList()
        {
            this.selectedlist = this.bt_doors;
            this.l_currentlist.Visible = false;
            this.l_doors.Visible = true;
            this.l_currentlist = this.l_doors;
            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType != CustomObject.ObjectTypes.Door)
                    this.l_currentlist.Selected = -1;

            for (int i = 0; i < this.facorders.Count; i++)
                this.facorders[i].Visible = false;

            this.bt_doorbreak.Visible = true;

            this.bt_doorbreak.Enabled = false;

            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType == CustomObject.ObjectTypes.Door)
                {
                    this.bt_doorbreak.Enabled = true;
                }
        }

        /// <summary>
        /// Fire version: shows both fire buttons. The remove button is enabled only for a selected
        /// fire, and the add button is enabled here only in that case.
        /// </summary>
        public void OpenFiresList()
        {
            this.selectedlist = this.bt_fires;
            this.l_currentlist.Visible = false;
            this.l_fires.Visible = true;
            this.l_currentlist = this.l_fires;
            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType != CustomObject.ObjectTypes.Fire)
                    this.l_currentlist.Selected = -1;

            for (int i = 0; i < this.facorders.Count; i++)
                this.facorders[i].Visible = false;

            this.bt_fireadd.Visible = true;
            this.bt_fireremove.Visible = true;

            this.bt_fireremove.Enabled = false;

            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType == CustomObject.ObjectTypes.Fire)
                {
                    this.bt_fireremove.Enabled = true;
                    this.bt_fireadd.Enabled = true;
                }

        }

        /// <summary>
        /// Civilian version: shows the rescue button, enabled only when the selected object is a
        /// civilian.
        /// </summary>
        public void OpenCivilsList()
        {
            this.selectedlist = this.bt_civils;
            this.l_currentlist.Visible = false;
            this.l_civils.Visible = true;
            this.l_currentlist = this.l_civils;
            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType != CustomObject.ObjectTypes.Civilian)
                    this.l_currentlist.Selected = -1;

            for (int i = 0; i < this.facorders.Count; i++)
                this.facorders[i].Visible = false;

            this.bt_savecivil.Visible = true;
            this.bt_savecivil.Enabled = false;
            if (this.selectedobje != null)
                if (this.selectedobje.ObjectType == CustomObject.ObjectTypes.Civilian)
                {
                    this.bt_savecivil.Enabled = true;
                }

        }

        /// <summary>
        /// Copies the nine squad status strings from the engine into the panel texts. If reading
        /// any of them throws, all nine are set to "loading", which also replaces any already
        /// copied in this call.
        /// </summary>
        public void Tick()
        {
            try
            {
                this.st_policestatus.Text = this.engine.GUI_PoliceStatus;
                this.st_firemanstatus.Text = this.engine.GUI_FirefighterStatus;
                this.st_bomberstatus.Text = this.engine.GUI_BombermanStatus;
                this.st_policeres.Text = this.engine.GUI_PoliceResource;
                this.st_firemanres.Text = this.engine.GUI_FirefighterResource;
                this.st_bomberres.Text = this.engine.GUI_BombermanResource;
                this.st_policehealth.Text = this.engine.GUI_PoliceHealth;
                this.st_firemanhealth.Text = this.engine.GUI_FirefighterHealth;
                this.st_bomberhealth.Text = this.engine.GUI_BombermanHealth;
            }
            catch
            {
                this.st_policestatus.Text = "loading";
                this.st_firemanstatus.Text = "loading";
                this.st_bomberstatus.Text = "loading";
                this.st_policeres.Text = "loading";
                this.st_firemanres.Text = "loading";
                this.st_bomberres.Text = "loading";
                this.st_policehealth.Text = "loading";
                this.st_firemanhealth.Text = "loading";
                this.st_bomberhealth.Text = "loading";
            }
        }

        /// <summary>
        /// Shows one button per order the engine allows the selected squad against the selected
        /// object. If either is unset it returns at once and the buttons keep their last state.
        /// There are only five buttons, so the engine's list is expected to hold at most five
        /// orders.
        /// </summary>
        public void updateOrderButtons()
        {
            if (this.selectedsquad == CustomObject.ObjectTypes.Undefined)
                return;
            if(this.selectedobje == null)
                return;

            List<AbstractSquad.SquadOrders> allorder = engine.GetAvaibleOrders(this.selectedsquad, this.selectedobje.ID);

            this.availableorders.Clear();

            for (int i = 0; i < allorder.Count; i++)
            {
                this.orderbuttons[i].Visible = true;
                this.availableorders.Add(allorder[i]);
                this.orderbuttons[i].Text = convertOrderToString(allorder[i]);
            }

            // Hides the buttons left over after the last order; for example, 2 orders leave
            // buttons 3, 4 and 5 hidden.
            for (int i = allorder.Count; i < 5; i++)
            {
                this.orderbuttons[i].Visible = false;
            }
        }

        /// <summary>
        /// Removes only the seven elements held in objects; every other element this panel created
        /// stays in the GUI environment.
        /// </summary>
        public void clearpanel()
        {
            for (int i = 0; i < this.objects.Count; i++)
                if (this.objects[i] != null)
                    this.objects[i].Remove();
        }

        /// <summary>
        /// Called with the world's current objects. The minimap and the bomb timers refresh on
        /// every call, but the four lists are rebuilt only when the object count changes, so a
        /// change that keeps the count leaves their items as they were.
        /// </summary>
        public void updateobjects(List<CustomObject> objectslist)
        {
            this.map.updatemap(objectslist, this.selectedobje, this.selectedsquad);

            // updateBombs reads allobjects, so it is reassigned first and the bomb list shows this
            // frame's objects.
            this.allobjects = objectslist;

            updateBombs();

            if (this.objectcount == objectslist.Count)
                return;

            this.objectcount = objectslist.Count;

            // Clearing all four lists drops their selections before they are refilled.
            this.l_doors.Clear();
            this.l_bombs.Clear();
            this.l_civils.Clear();
            this.l_fires.Clear();

            for (int i = 0; i < objectslist.Count; i++)
            {
                this.addnewobject(objectslist[i]);
            }
            // The selection is put back by the selected object's ID; the other three lists lose
            // theirs.
            if (this.selectedobje != null)
                this.findIndexInList(this.selectedobje.ID, this.l_currentlist);
        }

        /// <summary>
        /// Adds one list item in the form "ID Name" to the list matching the object's type. Other
        /// types are not listed, and getIDFromString relies on the ID coming first.
        /// </summary>
        public void addnewobject(CustomObject newobje)
        {
            switch (newobje.ObjectType)
            {
                case CustomObject.ObjectTypes.Bomb:
                    this.l_bombs.AddItem(newobje.ID.ToStr() + " " + newobje.Name);
                    break;
                case CustomObject.ObjectTypes.Door:
                    this.l_doors.AddItem(newobje.ID.ToStr() + " " + newobje.Name);
                    break;
                case CustomObject.ObjectTypes.Fire:
                    this.l_fires.AddItem(newobje.ID.ToStr() + " " + newobje.Name);
                    break;
                case CustomObject.ObjectTypes.Civilian:
                    this.l_civils.AddItem(newobje.ID.ToStr() + " " + newobje.Name);
                    break;
            }
        }

        /// <summary>
        /// Only runs while the bomb list is shown, so the other lists never hold timers. Its items
        /// read "ID time", still with the ID first.
        /// </summary>
        public void updateBombs()
        {
            if (this.allobjects == null)
                return;
            if (this.l_currentlist != this.l_bombs)
                return;

            // The bomb list is rebuilt every call, because its items hold the remaining time from
            // GetBombTime, not the name. The selection is restored by index.
            int selected_temp = l_bombs.Selected;
            l_bombs.Clear();

            for (int i = 0; i < this.allobjects.Count; i++)
            {
                if (this.allobjects[i].ObjectType == CustomObject.ObjectTypes.Bomb)
                {
                    l_bombs.AddItem(this.allobjects[i].ID.ToStr() + " " + this.engine.GetBombTime(this.allobjects[i].ID));
                }
            }

            // Restoring by index means the highlight moves to another bomb if bombs before the
            // selected one were added or removed.
            l_bombs.Selected = selected_temp;
        }

        /// <summary>
        /// Finds the object with this ID in the last update's list. Bombs, doors, fires, civilians
        /// and vehicles become the selection: the label is updated, the matching list is opened,
        /// and its row is highlighted. Any other type leaves the selection as it was and returns
        /// it. Returns null when no object has the ID.
        /// </summary>
        public CustomObject selectObjectByID(int id)
        {
            for (int i = 0; i < this.allobjects.Count; i++)
            {
                if (this.allobjects[i].ID == id)
                {
                    if (this.allobjects[i].ObjectType != CustomObject.ObjectTypes.Bomb && this.allobjects[i].ObjectType != CustomObject.ObjectTypes.Door && this.allobjects[i].ObjectType != CustomObject.ObjectTypes.Fire && this.allobjects[i].ObjectType != CustomObject.ObjectTypes.Civilian && this.allobjects[i].ObjectType != CustomObject.ObjectTypes.Vehicle)
                        return this.selectedobje;
                    else
                    {
                        this.selectedobje = this.allobjects[i];
                        this.st_selectedObject.Text = this.selectedobje.Name + " " + this.selectedobje.ID.ToString();
                        // A vehicle matches no case here, so it becomes selected without any list
                        // switch.
                        switch (this.selectedobje.ObjectType)
                        {
                            case CustomObject.ObjectTypes.Bomb:
                                
                                this.bt_bombinc.Enabled = true;
                                this.bt_bombdec.Enabled = true;
                                this.bt_bombdef.Enabled = true;

                                // The list is opened after the actions are enabled; OpenBombsList
                                // sets the same enabled states again from the new selection.
                                this.OpenBombsList();
                                // Highlights the row by ID because the selected object's position
                                // in allobjects is not its row index in the filtered list.
                                this.findIndexInList(this.selectedobje.ID, this.l_bombs);
                                break;
                            case CustomObject.ObjectTypes.Door:

                                this.bt_doorbreak.Enabled = true;

                                this.OpenDoorsList();
                                this.findIndexInList(this.selectedobje.ID, this.l_doors);
                                break;
                            case CustomObject.ObjectTypes.Fire:
                                this.bt_fireremove.Enabled = true;
                                this.bt_fireadd.Enabled = true;

                                this.OpenFiresList();
                                this.findIndexInList(this.selectedobje.ID, this.l_fires);
                                break;
                            case CustomObject.ObjectTypes.Civilian:
                                this.bt_savecivil.Enabled = true;

                                this.OpenCivilsList();
                                this.findIndexInList(this.selectedobje.ID, this.l_civils);
                                break;  
                        }
                        // Refreshes the order buttons for the newly selected object and the
                        // current squad.
                        this.updateOrderButtons();
                        return this.allobjects[i]; // ha megtalalta azt a targyat amit kerestunk
                    }
                }
            }
            return null; // nem talalta meg
        }

        /// <summary>
        /// Each squad selector stores its squad and refreshes the order buttons; with no object
        /// selected the buttons keep their last state.
        /// </summary>
        public void selectPoliceman()
        {
            this.selectedsquad = CustomObject.ObjectTypes.PoliceLeader;
            this.updateOrderButtons();
        }

        public void selectFireman()
        {
            this.selectedsquad = CustomObject.ObjectTypes.FirefighterLeader;
            this.updateOrderButtons();
        }

        public void selectBomberman()
        {
            this.selectedsquad = CustomObject.ObjectTypes.BombermanLeader;
            this.updateOrderButtons();
        }

        /// <summary>
        /// Returns the number before the first space of a list item, e.g. "12 something" gives 12.
        /// int.Parse throws FormatException when that text is not a number.
        /// </summary>
        public int getIDFromString(String listelement)
        {
            int id;
            String[] var = listelement.Split(' ');
            id = int.Parse(var[0]);
            return id;
        }

        /// <summary>
        /// i must be below availableorders.Count; the List indexer throws otherwise.
        /// </summary>
        public AbstractSquad.SquadOrders returnOrderByIndex(int i)
        {
            return this.availableorders[i];
        }

        /// <summary>
        /// i is the index of a clicked order button. It returns false without contacting the engine
        /// when there is no selected object or squad, or when that button has no order behind it.
        /// </summary>
        public Boolean DoInteraction(int i)
        {
            if(this.selectedobje == null) return false;

            if (this.selectedsquad == CustomObject.ObjectTypes.Undefined)
                return false;

            if (availableorders.Count <= i)
                return false;

            this.engine.Interact(this.selectedsquad, this.selectedobje.ID, this.returnOrderByIndex(i));
            return true;
        }

        /// <summary>
        /// Sends an order as the facilitator itself rather than a squad, so only a selected object
        /// is required.
        /// </summary>
        public Boolean DoFacilInteraction(AbstractSquad.SquadOrders order)
        {
            if (this.selectedobje == null)
                return false;

            this.engine.Interact(CustomObject.ObjectTypes.Facilitator, this.selectedobje.ID, order);
            return true;
        }

        /// <summary>
        /// Records the ID only when a scene node exists for it, but always passes the lookup result
        /// to SetSelector, null included.
        /// </summary>
        public void selectObjeOnTheScene(int ID)
        {
            Irrlicht.Scene.ISceneNode selectorNode = this.graphic.GetChildNodeByID(ID);
            if (selectorNode != null)
                this.graphic.selectedNodeID = ID;
            this.graphic.SetSelector(selectorNode);
        }

        /// <summary>
        /// Needs a selected object: with selectedobje null the ID read throws
        /// NullReferenceException.
        /// </summary>
        public void decreasebomb()
        {
            this.engine.DecreaseBombTime(this.selectedobje.ID);
        }

        /// <summary>
        /// Same precondition as decreasebomb.
        /// </summary>
        public void increasebomb()
        {
            this.engine.IncreaseBombTime(this.selectedobje.ID);
        }

        /// <summary>
        /// Linear scan that selects the first row whose leading ID matches and returns its index.
        /// Returns -1 and leaves the list's selection unchanged when no row matches.
        /// </summary>
        public int findIndexInList(int objeid, IGUIListBox list)
        {
            int id;
            for (int i = 0; i < list.ItemCount; i++)
            {
                id = getIDFromString(list.GetListItem(i));
                if (id == objeid)
                {
                    list.Selected = i;
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Short button captions for squad orders; any order not listed gets "undefined".
        /// </summary>
        public String convertOrderToString(AbstractSquad.SquadOrders order)
        {
            string st = "undefined";
            switch (order)
            {
                case AbstractSquad.SquadOrders.BreakDoor: st = "break";                   break;
                case AbstractSquad.SquadOrders.DefuseBomb: st = "defuse";                   break;
                case AbstractSquad.SquadOrders.ExplodeDoor: st = "explode";                   break;
                case AbstractSquad.SquadOrders.ExtinguishFast: st = "ext. fast";                    break;
                case AbstractSquad.SquadOrders.ExtinguishSlowly: st = "ext. slowly";              break;
                case AbstractSquad.SquadOrders.GotoObject: st = "go";                  break;
                case AbstractSquad.SquadOrders.OpenCloseDoor: st = "open/close";                  break;
                case AbstractSquad.SquadOrders.RescueCivilian: st = "rescue";                 break;
                case AbstractSquad.SquadOrders.SeekBomb: st = "seek";                   break;
                case AbstractSquad.SquadOrders.Stop: st = "stop";                   break;
            }
            return st;
        }
    }
}
