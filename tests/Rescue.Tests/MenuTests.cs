/*
 * Checks the main menu on fresh engines. It covers the four buttons and menu music, the audio and
 * graphics option pages, and resolution changes that replace the Irrlicht device and its window.
 * It also checks that both the Exit button and Escape end the program. Each test starts its own
 * engine, and the resolution test sets the static Options back to windowed 800 by 600, so the
 * tests that follow start from those values.
 */
using System.Drawing;
using System.Windows.Forms;
using Irrlicht;
using Irrlicht.GUI;
using Rescue.Engine;
using Xunit;

namespace Rescue.Tests
{
    public class MenuTests
    {
        static object Menu(Engine.Engine e)
        {
            return Sim.Get(e.graphicsManager, "startInt");
        }

        [Fact]
        public void J01_StartOpensTheMainMenuWithMusic()
        {
            Engine.Engine e = Sim.Start(Program.Modes.Normal);
            Assert.Equal(Engine.Engine.States.Menu, e.State);
            object menu = Menu(e);
            Assert.Equal("New Simulation", Sim.Get<IGUIElement>(menu, "bt_hostSim").Text);
            Assert.Equal("Join Simulation", Sim.Get<IGUIElement>(menu, "bt_joinSim").Text);
            Assert.Equal("Options", Sim.Get<IGUIElement>(menu, "bt_options").Text);
            Assert.Equal("Exit", Sim.Get<IGUIElement>(menu, "bt_exit").Text);
            Assert.Contains("play ../../Media/audio/usa_01.wav looped", Sim.Output);
            // J03 shows this click terminates the engine, so it does not linger into later tests.
            Sim.Click(e, Sim.Get<IGUIElement>(menu, "bt_exit"));
        }

        [Fact]
        public void J02_OptionsChangeTheResolutionAndShowVolumes()
        {
            Engine.Engine e = Sim.Start(Program.Modes.Normal);
            object menu = Menu(e);
            Sim.Click(e, Sim.Get<IGUIElement>(menu, "bt_options"));
            Sim.Click(e, Sim.Get<IGUIElement>(menu, "bt_audOpt"));
            Assert.NotNull(Sim.Get(menu, "sb_masterVolume"));
            Assert.NotNull(Sim.Get(menu, "sb_voiceVolume"));
            Assert.NotNull(Sim.Get(menu, "sb_menuVolume"));

            Sim.Click(e, Sim.Get<IGUIElement>(menu, "bt_graphOpt"));
            IGUIListBox list = Sim.Get<IGUIListBox>(menu, "lb_resolution");
            // Four resolutions are listed. As the asserts below show, index 0 gives a 1024 by 768
            // window and index 3 gives a borderless 1280 by 800 fullscreen.
            Assert.Equal(4, list.ItemCount);
            // The old device is kept to show that a new one replaces it and that the old one's Run
            // now returns false.
            IrrlichtDevice old = Sim.Device(e);
            PickResolution(e, list, 0);
            Assert.NotSame(old, Sim.Device(e));
            Assert.False(old.Run());
            Assert.Equal(new Size(1024, 768), Window(e).ClientSize);

            menu = Menu(e);
            Sim.Click(e, Sim.Get<IGUIElement>(menu, "bt_options"));
            Sim.Click(e, Sim.Get<IGUIElement>(menu, "bt_graphOpt"));
            PickResolution(e, Sim.Get<IGUIListBox>(menu, "lb_resolution"), 3);
            Assert.False(Options.IsWindowed);
            Assert.Equal(new Size(1280, 800), Window(e).ClientSize);
            Assert.Equal(FormBorderStyle.None, Window(e).FormBorderStyle);
            Sim.Key(e, KeyCode.Escape);
            // Options is static and outlives this test, so window mode and size go back to
            // windowed 800 by 600 for the tests that follow.
            Options.IsWindowed = true;
            Options.ScreenWidth = 800;
            Options.ScreenHeight = 600;
        }

        /// <summary>
        /// The pick reaches the program through the device's Run(), which the engine's tick drives;
        /// the engine stays in the menu on the new device.
        /// </summary>
        static void PickResolution(Engine.Engine e, IGUIListBox list, int index)
        {
            // The index is set before the event is posted so that the handler reads the new
            // selection.
            list.Selected = index;
            Sim.Post(e, new Event { Type = EventType.GUIEvent, GUIEventType = GUIEvent.ListBoxChanged, GUIEventCaller = list });
            // 0.3 seconds of ticks gives the device change time to finish before the state is
            // checked.
            Sim.Run(0.3, e);
            Assert.Equal(Engine.Engine.States.Menu, e.State);
        }

        static Form Window(Engine.Engine e)
        {
            return Sim.Get<Form>(Sim.Device(e), "Window");
        }

        [Fact]
        public void J03_ExitButtonAndEscapeEndTheProgram()
        {
            Engine.Engine e = Sim.Start(Program.Modes.Normal);
            Sim.Click(e, Sim.Get<IGUIElement>(Menu(e), "bt_exit"));
            Assert.Equal(Engine.Engine.States.Terminated, e.State);

            // A second fresh engine checks Escape on the main menu.
            e = Sim.Start(Program.Modes.Normal);
            Sim.Key(e, KeyCode.Escape);
            Assert.Equal(Engine.Engine.States.Terminated, e.State);
        }
    }
}
