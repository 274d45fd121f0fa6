/*
 * Drives the facilitator's right panel on a fresh FacilitatorSingle engine in each test, clicking
 * buttons, choosing list rows and pressing keys through Sim, then checks the engine's objects,
 * squads and scene nodes. The nested Scenario starts the engine, advances it for 0.3 seconds and
 * then reads the game graphics, the panel and the engine's object table by field name. Its Select,
 * Order and PlaceFire helpers chain these steps in the order a user would. The fixed object IDs
 * and list counts used here hold for the map this mode loads.
 */
using System.Collections.Generic;
using System.Linq;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.GUI;
using Irrlicht.Scene;
using Rescue.Engine;
using Rescue.Engine.Characters;
using Rescue.Engine.Characters.Squads;
using Rescue.Engine.Items;
using Rescue.Graphics;
using Xunit;
using Door = Rescue.Engine.Items.Door;
using Bomb = Rescue.Engine.Items.Bomb;
using Fire = Rescue.Engine.Items.Fire;

namespace Rescue.Tests
{
    /// <summary>
    /// The facilitator's view and orders, in FacilitatorSingle mode on the mall map.
    /// </summary>
    public class FacilitatorTests
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so E exists first; the other fields
        /// are read only after Sim.Run has advanced it by 0.3 seconds.
        /// </summary>
        internal class Scenario
        {
            public Engine.Engine E = Sim.Start(Program.Modes.FacilitatorSingle);
            public GameGraphics Game;
            public FacilitatorPanel Panel;
            /// <summary>
            /// Every CustomObject of the engine, keyed by object ID; Get throws when the ID is
            /// absent or the object is of another type.
            /// </summary>
            public Dictionary<int, CustomObject> Objects;

            public Scenario()
            {
                Sim.Run(0.3, E);
                Game = Sim.Get<GameGraphics>(E.graphicsManager, "game");
                Panel = Sim.Get<FacilitatorPanel>(Game, "rightpanel");
                Objects = Sim.Get<Dictionary<int, CustomObject>>(E, "objects");
            }

            public T Get<T>(int id) where T : CustomObject
            {
                return (T)Objects[id];
            }

            public void Select(IGUIListBox list, int id)
            {
                // Rows start with the object ID and a space. The space keeps ID 210 from matching
                // a row for 2101, and First throws if no row matches.
                Sim.Pick(E, list, Enumerable.Range(0, list.ItemCount).First(k => list.GetListItem(k).StartsWith(id + " ")));
            }

            public string[] Orders()
            {
                // Only visible order buttons are listed, in the panel's order, since the set shown
                // depends on the chosen squad.
                return Sim.Get<List<IGUIElement>>(Panel, "orderbuttons").Where(b => b.Visible).Select(b => b.Text).ToArray();
            }

            public void Order(IGUIElement squad, int id, string order)
            {
                Sim.Click(E, squad);
                // selectObjectByID gives null for an unknown ID, and the test then fails with that
                // ID in its message.
                if (Panel.selectObjectByID(id) == null)
                    Assert.True(false, "no object " + id);
                Sim.Click(E, Sim.Get<List<IGUIElement>>(Panel, "orderbuttons").First(b => b.Visible && b.Text == order));
            }

            public bool Until(System.Func<bool> condition, double seconds = 40)
            {
                // E is passed on to Sim.Until; the default wait is 40 seconds.
                return Sim.Until(condition, seconds, E);
            }

            /// <summary>
            /// Looks down from the start position and places a fire where the camera looks.
            /// </summary>
            public Fire PlaceFire()
            {
                // The camera is pitched 30 degrees and given 0.2 seconds before the add button is
                // clicked, so the fire is placed where this view looks; J14 expects its Z between
                // -115 and -105.
                Game.cam.Rotation = new Vector3D(30, 0, 0);
                Sim.Run(0.2, E);
                Sim.Click(E, Panel.bt_fireadd);
                Sim.Key(E, KeyCode.Return);
                // The new fire is taken as the last entry of the engine's fires list.
                return Sim.Get<List<Fire>>(E, "fires").Last();
            }
        }

        [Fact]
        public void J10_FacilitatorViewShowsObjectsSquadsMapAndFloors()
        {
            Scenario s = new Scenario();
            // The starting panel shows three bombs with bomb 2000 first, nine doors and three
            // civilians, the police idle, and resource counts of 10 and 6 for the bomb and fire
            // squads.
            Assert.Equal(3, s.Panel.l_bombs.ItemCount);
            Assert.StartsWith("2000 5", s.Panel.l_bombs.GetListItem(0));
            Assert.Equal(9, s.Panel.l_doors.ItemCount);
            Assert.Equal(3, s.Panel.l_civils.ItemCount);
            Assert.Equal("Idle", Sim.Get<IGUIElement>(s.Panel, "st_policestatus").Text);
            Assert.Equal("10", Sim.Get<IGUIElement>(s.Panel, "st_bomberres").Text);
            Assert.Equal("6", Sim.Get<IGUIElement>(s.Panel, "st_firemanres").Text);
            Assert.Equal("No civ", Sim.Get<IGUIElement>(s.Panel, "st_policeres").Text);
            Assert.False(s.Panel.policebar.Visible);

            // The second-floor button changes the map image. Each view button becomes the selected
            // view, and a second walkthrough click must leave exactly one animator on the camera.
            Sim.Click(s.E, s.Panel.bt_secondfloor);
            Assert.EndsWith("secondfloor.jpg", Sim.Get<string>(s.Panel.map, "currentfloor"));
            Sim.Click(s.E, s.Panel.bt_freemode);
            Assert.Same(s.Panel.bt_freemode, s.Panel.selectedview);
            Sim.Click(s.E, s.Panel.bt_walkthrough);
            Assert.Same(s.Panel.bt_walkthrough, s.Panel.selectedview);
            Sim.Click(s.E, s.Panel.bt_walkthrough);
            Assert.Single(Sim.Get<List<ISceneNodeAnimator>>(s.Game.cam, "animators"));

            // Key2 hides the upper floor and roof and shows both again on a second press, Key3
            // hides the roof, and Key1 hides and shows door 2101.
            ISceneNode roof = s.Game.GetChildNodeByID(MapIDs.CatiID), upper = s.Game.GetChildNodeByID(MapIDs.UstKatID), door = s.Game.GetChildNodeByID(2101);
            Sim.Key(s.E, KeyCode.Key2);
            Assert.False(upper.Visible);
            Assert.False(roof.Visible);
            Sim.Key(s.E, KeyCode.Key2);
            Assert.True(upper.Visible && roof.Visible);
            Sim.Key(s.E, KeyCode.Key3);
            Assert.False(roof.Visible);
            Sim.Key(s.E, KeyCode.Key1);
            Assert.False(door.Visible);
            Sim.Key(s.E, KeyCode.Key1);
            Assert.True(door.Visible);
        }

        [Fact]
        public void J11_OrderButtonsFitTheSquadAndTheSquadCarriesTheOrderOut()
        {
            Scenario s = new Scenario();
            Sim.Click(s.E, s.Panel.bt_police);
            s.Select(s.Panel.l_doors, 2101);
            // Every squad shows stop, go and open/close for a door. Police add break and bombermen
            // add explode, while firefighters add nothing.
            Assert.Equal(new[] { "stop", "go", "open/close", "break" }, s.Orders());
            Sim.Click(s.E, s.Panel.bt_fireman);
            Assert.Equal(new[] { "stop", "go", "open/close" }, s.Orders());
            Sim.Click(s.E, s.Panel.bt_bomberman);
            Assert.Equal(new[] { "stop", "go", "open/close", "explode" }, s.Orders());

            s.Order(s.Panel.bt_police, 2101, "break");
            Assert.True(s.Until(() => s.Get<Door>(2101).DoorState == Door.DoorStates.Open));
            // A broken door's node is moved to -12345 on every axis rather than hidden.
            Assert.Equal(new Vector3D(-12345, -12345, -12345), s.Game.GetChildNodeByID(2101).Position);

            AbstractSquad police = SquadTests.Squad(s.E, "policeman"), bomber = SquadTests.Squad(s.E, "bomberman");
            s.Order(s.Panel.bt_police, 2103, "go");
            // The police walk for 3 seconds before the bombermen are ordered; both must then stand
            // at their doors within the default wait.
            Sim.Run(3, s.E);
            s.Order(s.Panel.bt_bomberman, 2113, "go");
            Assert.True(s.Until(() => At(police, 2103) && At(bomber, 2113)));
        }

        /// <summary>
        /// True only while the squad's current node carries an object and that object has the given
        /// ID.
        /// </summary>
        static bool At(AbstractSquad squad, int id)
        {
            return squad.ObjectAtCurrentNode != null && squad.ObjectAtCurrentNode.ID == id;
        }

        [Fact]
        public void J12_CheatsActAtOnce()
        {
            Scenario s = new Scenario();
            s.Select(s.Panel.l_bombs, 2001);
            // Each cheat acts within its click: a defused bomb's node is hidden, a broken door is
            // open, and a saved civilian is marked rescued and hidden.
            Sim.Click(s.E, s.Panel.bt_bombdef);
            Assert.Equal(Bomb.BombStates.Defused, s.Get<Bomb>(2001).BombState);
            Assert.False(s.Game.GetChildNodeByID(2001).Visible);

            s.Select(s.Panel.l_doors, 2102);
            Sim.Click(s.E, s.Panel.bt_doorbreak);
            Assert.Equal(Door.DoorStates.Open, s.Get<Door>(2102).DoorState);

            s.Select(s.Panel.l_civils, 2620);
            Sim.Click(s.E, s.Panel.bt_savecivil);
            Assert.True(s.Get<Civilian>(2620).HasRescued);
            Assert.False(s.Game.GetChildNodeByID(2620).Visible);
            // After 0.2 seconds the civilian list has no selection, so the next civilian must be
            // chosen again.
            Sim.Run(0.2, s.E);
            Assert.Equal(-1, s.Panel.l_civils.Selected);
            s.Select(s.Panel.l_civils, 2621);
            Sim.Click(s.E, s.Panel.bt_savecivil);
            Assert.True(s.Get<Civilian>(2621).HasRescued);

            // The engine runs 0.2 seconds before the fire's row is chosen; removing it must clear
            // IsOnFire.
            Fire fire = s.PlaceFire();
            Sim.Run(0.2, s.E);
            s.Select(s.Panel.l_fires, fire.ID);
            Sim.Click(s.E, s.Panel.bt_fireremove);
            Assert.False(fire.IsOnFire);
        }

        [Fact]
        public void J13_BombTimersChangeAndAnExpiredBombExplodes()
        {
            Scenario s = new Scenario();
            Bomb bomb = s.Get<Bomb>(2000);
            s.Select(s.Panel.l_bombs, 2000);
            double before = bomb.ExplosionTime;
            Sim.Click(s.E, s.Panel.bt_bombinc);
            // One increase adds 60 seconds, checked to one decimal place.
            Assert.Equal(before + 60, bomb.ExplosionTime, 1);
            // Eleven decreases after that increase must leave the bomb exploding within 5 seconds.
            for (int i = 0; i < 11; i++)
                Sim.Click(s.E, s.Panel.bt_bombdec);
            Assert.True(s.Until(() => bomb.BombState == Bomb.BombStates.Exploding, 5));
            // Half a second into the explosion, node 2051 must be visible and scaled above 0.1,
            // and the explosion sound must have played once.
            ISceneNode explosion = s.Game.GetChildNodeByID(2051);
            Sim.Run(0.5, s.E);
            Assert.True(explosion.Visible);
            Assert.True(explosion.Scale.X > 0.1f);
            Assert.Contains("play ../../Media/audio/explosion.wav once", Sim.Output);
        }

        [Fact]
        public void J14_NewFireIsPlacedWhereTheCameraLooksAndBlocksSquads()
        {
            Scenario s = new Scenario();
            Fire fire = s.PlaceFire();
            // A new fire starts at High and is the first row of the fire list after 0.2 seconds.
            Assert.Equal(CustomObject.FireRatios.High, fire.FireRatio);
            Assert.InRange(fire.Position.Z, -115, -105);
            Sim.Run(0.2, s.E);
            Assert.StartsWith(fire.ID + " ", s.Panel.l_fires.GetListItem(0));

            AbstractSquad police = SquadTests.Squad(s.E, "policeman");
            // Object 20000 is the go target. After 4 seconds the police must stay outside 1.2
            // times the fire's radius, less one unit, and more than 20 units from point
            // 160,5,-105.
            s.Order(s.Panel.bt_police, 20000, "go");
            Sim.Run(4, s.E);
            Assert.True(police.Position.Distance(fire.Position) >= fire.Radius * 1.2 - 1);
            Assert.True(police.Position.Distance(new Engine.Vector(160, 5, -105)) > 20);
        }
    }
}
