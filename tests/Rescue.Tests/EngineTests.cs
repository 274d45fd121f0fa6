/*
 * Runs the program and its engine end to end: start-up by mode argument, leaving by Escape or
 * Program.Exit, error boxes that end the process, and the Timer and Vector helpers. Private state,
 * such as Program's static engine field and the engine's player and network fields, is read
 * through reflection and Sim.Get. Sim.Output is searched for the lines printed when sounds play.
 * The error-box cases start Rescue.exe under mono as a separate process and drive its windows with
 * xdotool, so they need that tool and a display.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Irrlicht;
using Rescue.Engine;
using Rescue.Engine.Characters.Squads;
using Xunit;

namespace Rescue.Tests
{
    public class EngineTests
    {
        [Fact]
        public void J19_ModeArgumentStartsASingleScenarioWithoutNetwork()
        {
            // Main is private, so it is found by reflection and run on its own thread with the
            // single argument TraineeSingle; the test thread stays free to inspect the engine and
            // later call Program.Exit.
            Thread main = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "TraineeSingle" } }));
            Sim.SetProgramEngine(null);
            // The length of Sim.Output is taken before Main starts, so the sound check below reads
            // only what this run printed.
            int from = Sim.Output.Length;
            main.Start();
            FieldInfo field = typeof(Program).GetField("engine", BindingFlags.NonPublic | BindingFlags.Static);
            // Program is given up to 10 seconds to fill its static engine field; every check after
            // this reads that engine.
            Assert.True(Sim.Until(() => field.GetValue(null) != null, 10));
            Engine.Engine e = (Engine.Engine)field.GetValue(null);
            Assert.Equal(Program.Modes.TraineeSingle, Program.Mode);
            Assert.Equal(Engine.Engine.States.Running, e.State);
            Assert.Equal(UserTypes.Policeman, Sim.Get<PlayingCharacter>(e, "player").UserType);
            Assert.Null(Sim.Get(e, "clientNetwork"));
            // Only lines that begin with irrKlang: play are kept. The last two must be the looped
            // usa_07 and ambulance sounds in that order, and no line from this run may name
            // usa_01.
            string[] sounds = Sim.Output.Substring(from).Split('\n').Where(l => l.StartsWith("irrKlang: play")).ToArray();
            Assert.Equal(new[] { "irrKlang: play ../../Media/audio/usa_07.wav looped", "irrKlang: play ../../Media/audio/ambulance.wav looped" }, sounds.Skip(sounds.Length - 2).Select(l => l.Trim()));
            Assert.DoesNotContain(sounds, l => l.Contains("usa_01"));
            Program.Exit();
            // Program.Exit must let Main return within 10 seconds, or the join fails.
            Assert.True(main.Join(10000));

            // A second scenario is started through Sim.Start in the same process to check that the
            // facilitator mode hosts without a host network and builds one squad of each kind.
            e = Sim.Start(Program.Modes.FacilitatorSingle);
            Assert.Equal(Engine.Engine.States.Running, e.State);
            Assert.True(e.IsHost);
            Assert.Null(Sim.Get(e, "hostNetwork"));
            Assert.IsType<PoliceSquad>(SquadTests.Squad(e, "policeman"));
            Assert.IsType<FireFighterSquad>(SquadTests.Squad(e, "firefighter"));
            Assert.IsType<BombermanSquad>(SquadTests.Squad(e, "bomberman"));
        }

        [Fact]
        public void J20_EscapeInTheScenarioEndsTheProgram()
        {
            Engine.Engine e = Sim.Start(Program.Modes.FacilitatorSingle);
            Sim.Key(e, KeyCode.Escape);
            Assert.Equal(Engine.Engine.States.Terminated, e.State);
        }

        /// <summary>
        /// An error box ends the whole program once it is closed, so this runs the program itself
        /// and answers its box with the Return key: once in an undefined mode, and once hosting a
        /// session whose port is taken.
        /// </summary>
        [Fact]
        public void J21_UnexpectedStateShowsAnErrorBoxAndEnds()
        {
            ErrorBoxEndsTheProgram("7", "Error@Rescue.Engine.Engine : undefined program mode", false);
            // Port 9798 is held by a listener so that the program's own hosting attempt fails; the
            // listener is stopped after the second run.
            TcpListener taken = new TcpListener(IPAddress.Any, 9798);
            try
            {
                taken.Start();
            }
            catch (SocketException)
            {
                // An earlier test's host holds the port already.
            }
            ErrorBoxEndsTheProgram("", "Error@Rescue.Network.CustomServer : Hosting this session has failed.", true);
            taken.Stop();
        }

        /// <summary>
        /// Returns only after the program has printed the expected error, is still running a second
        /// later, and exits within 15 seconds of Return being pressed; with host set it first
        /// clicks the menu until the error appears.
        /// </summary>
        static void ErrorBoxEndsTheProgram(string mode, string error, bool host)
        {
            // This process's own menus from earlier tests bear the same title, so the program's
            // window is the one that was not there before.
            string[] before = Windows("Start Interface");
            ProcessStartInfo start = new ProcessStartInfo("mono", "Rescue.exe " + mode) { WorkingDirectory = Sim.Bin, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process program = Process.Start(start))
            {
                StringBuilder output = new StringBuilder();
                // Output lines arrive on another thread, so every read and write of the buffer
                // takes its lock.
                program.OutputDataReceived += (s, a) => { lock (output) output.AppendLine(a.Data); };
                program.BeginOutputReadLine();
                Func<bool> shown = () => { lock (output) return output.ToString().Contains(error); };
                if (host)
                {
                    // With host set, the program must first print usa_01.wav and then open a new
                    // window titled Start Interface, each within 30 seconds; that window's id aims
                    // the clicks.
                    Assert.True(Sim.Until(() => { lock (output) return output.ToString().Contains("usa_01.wav"); }, 30));
                    string window = null;
                    Assert.True(Sim.Until(() => (window = Windows("Start Interface").Except(before).FirstOrDefault()) != null, 30));
                    // The menu shows a moment before its buttons take clicks, so New Simulation is
                    // clicked again until the box comes.
                    for (int i = 0; i < 10 && !shown(); i++)
                    {
                        // The click lands at 60,95 inside that window. After each click up to 3
                        // seconds are given for the error, so 10 clicks span about 30 seconds.
                        Process.Start("xdotool", "mousemove --window " + window + " 60 95 click 1").WaitForExit();
                        Sim.Until(shown, 3);
                    }
                }
                Assert.True(Sim.Until(shown, 30));
                // The pause and the HasExited check show that printing the error alone does not
                // end the process.
                Thread.Sleep(1000);
                Assert.False(program.HasExited);
                // The pointer is moved to screen point 320,240 and Return is then sent.
                Process.Start("xdotool", "mousemove 320 240 key Return").WaitForExit();
                bool ended = program.WaitForExit(15000);
                // The process is killed before the assertion, so a failing run does not leave it
                // behind.
                if (!ended)
                    program.Kill();
                Assert.True(ended);
            }
        }

        /// <summary>
        /// Gives the ids of windows whose names match title, one per line of xdotool output; empty
        /// lines are dropped, so no match gives an empty array.
        /// </summary>
        static string[] Windows(string title)
        {
            ProcessStartInfo search = new ProcessStartInfo("xdotool", "search --name \"" + title + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process xdotool = Process.Start(search))
            {
                string found = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return found.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void TimerFlagsATenthOfASecondAtMostOnceAWindow()
        {
            int flagged = 0;
            // In 0.55 seconds five whole tenths pass, so about five flags are expected; the range
            // 4 to 6 allows for the 5 ms sleeps and scheduling shifting the tenth boundaries.
            DateTime end = DateTime.Now.AddSeconds(0.55);
            Engine.Timer.Tick();
            while (DateTime.Now < end)
            {
                Engine.Timer.Tick();
                if (Engine.Timer.HasDotOneSecondPassed)
                    flagged++;
                Thread.Sleep(5);
            }
            Assert.InRange(flagged, 4, 6);
        }

        [Fact]
        public void VectorAngleAndDirectionAgree()
        {
            // The vectors lie in three XZ quadrants and one lies on the negative Z axis; Y is
            // dropped before comparing, so only the horizontal direction counts.
            foreach (Vector v in new[] { new Vector(3, 0, 4), new Vector(-2, 1, 5), new Vector(-1, 0, -1), new Vector(0, 0, -7) })
            {
                Vector d = Vector.GetDirectionVectorByAngle(v.AngleToPosXAxis);
                Vector flat = new Vector(v.X, 0, v.Z).Normalized;
                Assert.True(d.Distance(flat) < 1e-9);
                // The direction built from the angle must be a unit vector to nine decimal places.
                Assert.Equal(1, d.Magnitude, 9);
            }
            // Clone must give a vector that == finds equal, and a change in Z alone must make !=
            // true.
            Assert.True(new Vector(1, 2, 3) == new Vector(1, 2, 3).Clone);
            Assert.True(new Vector(1, 2, 3) != new Vector(1, 2, 4));
        }
    }
}
