/*
 * Runs a lone police trainee in TraineeSingle mode and drives it partly through the real display.
 * xdotool holds keys and Cursor.Position moves the mouse over the game window, while other keys
 * and the mouse press go straight to the device's event receiver. One test checks that a held
 * arrow key moves the camera and mouse motion turns it. The other selects door 2103 with a
 * shift-click and uses E, Q and Z on it.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Irrlicht;
using Irrlicht.Core;
using Rescue.Engine;
using Rescue.Engine.Characters.Squads;
using Rescue.Graphics;
using Xunit;
using Door = Rescue.Engine.Items.Door;

namespace Rescue.Tests
{
    /// <summary>
    /// The trainee's view and orders, in TraineeSingle mode (a lone police trainee).
    /// </summary>
    public class TraineeTests
    {
        static GameGraphics Game(Engine.Engine e)
        {
            return Sim.Get<GameGraphics>(e.graphicsManager, "game");
        }

        static Form Window()
        {
            // Last() throws if no open form carries that title.
            return Application.OpenForms.Cast<Form>().Last(f => f.Text == "-RESCUE-");
        }

        /// <summary>
        /// Holds or releases a key on the display, as a user does.
        /// </summary>
        static void Xdotool(string arguments)
        {
            // Blocks until xdotool exits, so the key is already held or released when the engine
            // is next ticked.
            System.Diagnostics.Process.Start("xdotool", arguments).WaitForExit();
        }

        [Fact]
        public void J15_CameraMovesWithTheArrowKeysAndTheMouse()
        {
            Engine.Engine e = Sim.Start(Program.Modes.TraineeSingle);
            GameGraphics game = Game(e);
            Form window = Window();
            Cursor.Position = window.PointToScreen(new Point(400, 300));
            // The cursor is placed over the window and given 0.3 seconds, so the later move of 50
            // pixels right is measured from this point.
            Sim.Run(0.3, e);
            Vector3D start = game.cam.Position;
            Xdotool("keydown Up");
            Sim.Run(0.5, e);
            Xdotool("keyup Up");
            Assert.NotEqual(start, game.cam.Position);
            float yaw = game.cam.Rotation.Y;
            Cursor.Position = window.PointToScreen(new Point(450, 300));
            Sim.Run(0.3, e);
            Assert.True(game.cam.Rotation.Y > yaw);
            Sim.Key(e, KeyCode.Escape);
        }

        [Fact]
        public void J16_ShiftClickSelectsAndQZEOrderTheSquad()
        {
            Engine.Engine e = Sim.Start(Program.Modes.TraineeSingle);
            GameGraphics game = Game(e);
            Door door = (Door)Sim.Get<System.Collections.Generic.Dictionary<int, CustomObject>>(e, "objects")[2103];
            // The camera is placed and aimed so that door 2103 lies under window point (400, 300),
            // where the cursor goes.
            game.cam.Position = new Vector3D(160, 5, 65);
            game.cam.Rotation = new Vector3D(0, 0, 0);
            Form window = Window();
            // Shift is held through the event receiver before the cursor moves; the test then
            // waits for the door to be reported under the mouse.
            Sim.Key(e, KeyCode.Shift);
            Cursor.Position = window.PointToScreen(new Point(400, 300));
            Assert.True(Sim.Until(() => Sim.Get<int>(game, "objectIDUnderMouse") == 2103, 5, e));
            Sim.Send(e, new Event { Type = EventType.MouseInput, MouseInputType = MouseInputEvent.LMousePressedDown, MousePos = new Position2D(400, 300) });
            Assert.Equal(2103, game.selectedNodeID);
            TraineePanel panel = Sim.Get<TraineePanel>(game, "clientpanel");
            // With the door selected, exactly four order buttons show, in this order: stop, go,
            // open/close, break.
            Assert.Equal(new[] { "stop", "go", "open/close", "break" }, new[] { panel.bt_order1, panel.bt_order2, panel.bt_order3, panel.bt_order4, panel.bt_order5 }.Where(b => b.Visible).Select(b => b.Text));

            Sim.Key(e, KeyCode.KeyE);
            // E opens the door inside the key handling, with no tick in between.
            Assert.Equal(Door.DoorStates.Open, door.DoorState);

            AbstractSquad squad = Sim.Get<PlayingCharacter>(e, "player").Character.Squad;
            // Q must bring the squad to the door's node within 40 seconds; Z must then close the
            // door within 5.
            Sim.Key(e, KeyCode.KeyQ);
            Assert.True(Sim.Until(() => squad.ObjectAtCurrentNode == door, 40, e));
            Sim.Key(e, KeyCode.KeyZ);
            Assert.True(Sim.Until(() => door.DoorState == Door.DoorStates.Closed, 5, e));
            Sim.Key(e, KeyCode.Escape);
        }
    }
}
