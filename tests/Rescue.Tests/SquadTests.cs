using Rescue.Engine;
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
        internal static AbstractSquad Squad(Engine.Engine e, string field)
        {
            return Sim.Get<PlayingCharacter>(e, field).Character.Squad;
        }

        [Fact]
        public void J17_PoliceOpensADoorRescuesACivilianAndCarriesItToTheAmbulance()
        {
            FacilitatorTests.Scenario s = new FacilitatorTests.Scenario();
            PoliceSquad police = (PoliceSquad)Squad(s.E, "policeman");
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
            Irrlicht.Core.Vector3D dog = s.Game.GetChildNodeByID(3200).Position;
            s.Order(s.Panel.bt_bomberman, 2000, "defuse");
            Sim.Run(1.5, s.E);
            s.Select(s.Panel.l_doors, 2101);
            Sim.Click(s.E, s.Panel.bt_doorbreak);
            Assert.True(s.Until(() => s.Get<Bomb>(2000).BombState == Bomb.BombStates.Defused));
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
            Sim.Run(0.2, s.E);
            s.Order(s.Panel.bt_fireman, f.ID, "ext. fast");
            Assert.True(s.Until(() => f.FireRatio == CustomObject.FireRatios.Medium));
            Assert.Equal(5, fire.FastExtinguisherAmount);
            s.Order(s.Panel.bt_fireman, f.ID, "ext. slowly");
            Assert.True(s.Until(() => f.FireRatio == CustomObject.FireRatios.Low));
            Assert.Equal(5, fire.FastExtinguisherAmount);
        }
    }
}
