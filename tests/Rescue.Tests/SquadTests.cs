/*
 * Tests squad movement and orders. One test builds a four-waypoint graph by hand to see where
 * PathFinder starts a new order. The others load FacilitatorTests.Scenario, give orders through
 * its facilitator panel, and tick until the world shows the result. Each scenario test builds its
 * own Scenario, so no state passes between them.
 */
using System.Collections.Generic;
using Rescue.AI;
using Rescue.Engine;
using Rescue.Engine.Map;
using Rescue.Engine.Characters;
using Rescue.Engine.Characters.Squads;
using Xunit;
using Door = Rescue.Engine.Items.Door;
using Bomb = Rescue.Engine.Items.Bomb;

namespace Rescue.Tests
{
    /// <summary>
    /// What each squad can do, and what blocks it, on the mall map.
    /// </summary>
    public class SquadTests
    {
        /// <summary>
        /// Reads the PlayingCharacter held in the engine's field of that name and returns its
        /// character's squad.
        /// </summary>
        internal static AbstractSquad Squad(Engine.Engine e, string field)
        {
            return Sim.Get<PlayingCharacter>(e, field).Character.Squad;
        }

        /// <summary>
        /// A new order starts at the waypoint that the squad snaps to, whatever the last order left.
        /// </summary>
        [Fact]
        public void PathFinderStartsEachOrderFromTheNodeItSnapsTo()
        {
            // a, b and c lie 10 apart on the X axis, and d lies 10 along Z from a. The links form
            // the chain c-b-a-d, so any path between c's side and d passes through a.
            WayPoint a = new WayPoint(1, new Vector(0, 0, 0)), b = new WayPoint(2, new Vector(10, 0, 0)), c = new WayPoint(3, new Vector(20, 0, 0)), d = new WayPoint(4, new Vector(0, 0, 10));
            a.NeighboursIDs.AddRange(new[] { 2, 4 });
            b.NeighboursIDs.AddRange(new[] { 1, 3 });
            c.NeighboursIDs.Add(2);
            d.NeighboursIDs.Add(1);
            List<WayPoint> wps = new List<WayPoint> { a, b, c, d };
            WayPoint.ConstructGraph(wps);
            PathFinder finder = new PathFinder(a);
            Vector rotation;

            // The first order heads from a toward c and is cut off after a single Tick(4),
            // somewhere along the way.
            finder.GoTo(c, a.Point, wps);
            Vector partWay = finder.Tick(4, out rotation);
            // The new order toward d is given partWay as the position. Yet one Tick(1) ends at
            // (0,0,1), one unit from a toward d, so the path restarts at a and not at partWay.
            finder.GoTo(d, partWay, wps);
            Assert.True(finder.Tick(1, out rotation).Distance(a.Point + new Vector(0, 0, 1)) < 1e-9);

            // From (0,0,1) toward a, one Tick(1) lands on a within 1e-9, and the finder reports
            // arrival.
            finder.GoTo(a, a.Point + new Vector(0, 0, 1), wps);
            Assert.True(finder.Tick(1, out rotation).Distance(a.Point) < 1e-9);
            Assert.True(finder.HasReachedDestination);
        }

        [Fact]
        public void J17_PoliceOpensADoorRescuesACivilianAndCarriesItToTheAmbulance()
        {
            FacilitatorTests.Scenario s = new FacilitatorTests.Scenario();
            PoliceSquad police = (PoliceSquad)Squad(s.E, "policeman");
            // Each order is waited on before the next: open door 2103, rescue civilian 2620, then
            // go to 20000. After that the civilian counts as rescued and the squad no longer
            // carries it.
            s.Order(s.Panel.bt_police, 2103, "open/close");
            Assert.True(s.Until(() => s.Get<Door>(2103).DoorState == Door.DoorStates.Open));
            s.Order(s.Panel.bt_police, 2620, "rescue");
            Assert.True(s.Until(() => police.rescuedCivilian != null));
            s.Order(s.Panel.bt_police, 20000, "go");
            Assert.True(s.Until(() => s.Get<Civilian>(2620).HasRescued));
            Assert.Null(police.rescuedCivilian);
        }

        [Fact]
        public void J17_ClosedDoorBlocksTheWay()
        {
            FacilitatorTests.Scenario s = new FacilitatorTests.Scenario();
            PoliceSquad police = (PoliceSquad)Squad(s.E, "policeman");
            // The police have no break order here. Ordered to rescue civilian 2621, the squad
            // stops at door 2107 and is still there, without the civilian, two seconds later.
            Assert.DoesNotContain("break", s.Orders());
            s.Order(s.Panel.bt_police, 2621, "rescue");
            Assert.True(s.Until(() => police.ObjectAtCurrentNode != null && police.ObjectAtCurrentNode.ID == 2107));
            Sim.Run(2, s.E);
            Assert.Null(police.rescuedCivilian);
            Assert.Equal(2107, police.ObjectAtCurrentNode.ID);
        }

        [Fact]
        public void J17_BombSquadDefusesBehindAnOpenedDoorAndBlowsUpDoors()
        {
            FacilitatorTests.Scenario s = new FacilitatorTests.Scenario();
            BombermanSquad bomber = (BombermanSquad)Squad(s.E, "bomberman");
            // The dog node's position is recorded so the test can show it has moved once the
            // defuse order has run.
            Irrlicht.Core.Vector3D dog = s.Game.GetChildNodeByID(3200).Position;
            s.Order(s.Panel.bt_bomberman, 2000, "defuse");
            Sim.Run(1.5, s.E);
            // 1.5 seconds into the defuse order, the facilitator breaks door 2101 from the doors
            // list.
            s.Select(s.Panel.l_doors, 2101);
            Sim.Click(s.E, s.Panel.bt_doorbreak);
            Assert.True(s.Until(() => s.Get<Bomb>(2000).BombState == Bomb.BombStates.Defused));
            // The kit holds 9 after the defuse, and exploding door 2107 takes one more, leaving 8.
            Assert.Equal(9, bomber.DefuseKitBombCount);
            Assert.NotEqual(dog, s.Game.GetChildNodeByID(3200).Position);

            s.Order(s.Panel.bt_bomberman, 2107, "explode");
            Assert.True(s.Until(() => s.Get<Door>(2107).DoorState == Door.DoorStates.Open));
            Assert.Equal(8, bomber.DefuseKitBombCount);
        }

        [Fact]
        public void J17_FireSquadPutsOutFiresSlowlyOrFast()
        {
            FacilitatorTests.Scenario s = new FacilitatorTests.Scenario();
            FireFighterSquad fire = (FireFighterSquad)Squad(s.E, "firefighter");
            var f = s.PlaceFire();
            // The fire gets 0.2 seconds of ticks before the order.
            Sim.Run(0.2, s.E);
            s.Order(s.Panel.bt_fireman, f.ID, "ext. fast");
            Assert.True(s.Until(() => f.FireRatio == CustomObject.FireRatios.Medium));
            // Fast extinguishing lowers the fire to Medium with 5 fast extinguishers left. Slow
            // extinguishing then lowers it to Low and leaves that count at 5.
            Assert.Equal(5, fire.FastExtinguisherAmount);
            s.Order(s.Panel.bt_fireman, f.ID, "ext. slowly");
            Assert.True(s.Until(() => f.FireRatio == CustomObject.FireRatios.Low));
            Assert.Equal(5, fire.FastExtinguisherAmount);
        }
    }
}
