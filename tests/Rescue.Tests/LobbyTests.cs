/*
 * Drives one shared session from the main menu to a running scenario. A fixture starts a host
 * engine, opens its lobby and voice room, and joins three trainee engines. The tests then run in
 * name order through ByName, and each builds on the state the earlier ones left. Engines advance
 * through Tick calls, so waits go through Until, which ticks them until a condition holds or time
 * runs out. Program's engine field decides which engine an exit ends, so any test that makes
 * another engine Program's engine sets it back to the host afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.GUI;
using Microsoft.DirectX.DirectPlay;
using Rescue.Engine;
using Rescue.Graphics;
using Rescue.Network;
using Sys.Net;
using Sys.Net.Services;
using Xunit;
using Door = Rescue.Engine.Items.Door;

namespace Rescue.Tests
{
    /// <summary>
    /// A host and three trainees on loopback, started from the main menu as their users start them.
    /// </summary>
    public class Lobby : IDisposable
    {
        public readonly Engine.Engine Host;
        public readonly List<Engine.Engine> Trainees = new List<Engine.Engine>();
        /// <summary>
        /// HostStatus and HostIP are read right after hosting, before any trainee joins.
        /// GeneratedName ends with the default user name from the last Join, Carol's, because each
        /// call overwrites it.
        /// </summary>
        public readonly string HostStatus, HostIP, GeneratedName;
        public readonly bool VoiceRoomOpen;
        /// <summary>
        /// Held so that Dispose can shut the voice room down once the test class is finished.
        /// </summary>
        private readonly AsyncServer voiceRoom;

        public Lobby()
        {
            Host = Sim.Start(Program.Modes.Normal);
            Sim.Click(Host, Sim.Get<IGUIElement>(Menu(Host), "bt_hostSim"));
            voiceRoom = Session.OpenSessions["voiceroom"];
            HostStatus = Sim.Get<IGUIElement>(PreSim(Host), "st_connectionStatus").Text;
            HostIP = Sim.Get<IGUIElement>(PreSim(Host), "st_myIP").Text;
            // TcpClient.Connect throws if the port refuses, so a closed voice room fails the
            // fixture rather than leaving VoiceRoomOpen false.
            using (TcpClient voice = new TcpClient())
            {
                voice.Connect("127.0.0.1", SharedCode.VoicePort);
                VoiceRoomOpen = voice.Connected;
            }
            foreach (string name in new[] { "Alice", "Bob", "Carol" })
            {
                Trainees.Add(Join(name, out GeneratedName));
                // Waiting for the host's row count to match keeps the joins one at a time; after
                // the third pass the host lists 3 rows.
                Until(() => Rows(Host).Count == Trainees.Count);
            }
        }

        /// <summary>
        /// Reflection through Sim.Get, which walks base types for a field or property of that name
        /// and throws MissingMemberException if there is none.
        /// </summary>
        internal static object Menu(Engine.Engine e)
        {
            return Sim.Get(e.graphicsManager, "startInt");
        }

        internal static PreSimInterface PreSim(Engine.Engine e)
        {
            return Sim.Get<PreSimInterface>(e.graphicsManager, "preSim");
        }

        internal static List<PreSimClientWindow> Rows(Engine.Engine e)
        {
            return Sim.Get<List<PreSimClientWindow>>(PreSim(e), "clientWindows");
        }

        /// <summary>
        /// Starts a fresh engine, which Sim.Start makes Program's engine, and walks it through Join
        /// Simulation under the given user name. It then sets Program's engine back to Host, so a
        /// later exit ends the host and not this trainee. generated receives the name the menu had
        /// filled in before it was replaced.
        /// </summary>
        public Engine.Engine Join(string name, out string generated)
        {
            Engine.Engine t = Sim.Start(Program.Modes.Normal);
            object menu = Menu(t);
            Sim.Click(t, Sim.Get<IGUIElement>(menu, "bt_joinSim"));
            IGUIElement user = Sim.Get<IGUIElement>(menu, "et_username");
            generated = user.Text;
            user.Text = name;
            Sim.Click(t, Sim.Get<IGUIElement>(menu, "bt_joinPreSim"));
            Sim.SetProgramEngine(Host);
            return t;
        }

        /// <summary>
        /// Host first, then trainees in join order, rebuilt on each read; J08's Dave is never added
        /// to Trainees, so he is not in it.
        /// </summary>
        public IEnumerable<Engine.Engine> All
        {
            get { return new[] { Host }.Concat(Trainees); }
        }

        /// <summary>
        /// Returns false on timeout; Until(() =&gt; false, s) is used to just run all engines for s
        /// seconds.
        /// </summary>
        public bool Until(Func<bool> condition, double seconds = 30)
        {
            return Sim.Until(condition, seconds, All.ToArray());
        }

        public void Dispose()
        {
            voiceRoom.ShutDown();
        }
    }

    /// <summary>
    /// ByName runs these in method-name order, J04 first and J20 last. Roles must come before
    /// ready, ready before start, and start before the in-game checks.
    /// </summary>
    [TestCaseOrderer("Rescue.Tests.ByName", "Rescue.Tests")]
    public class LobbyTests : IClassFixture<Lobby>
    {
        readonly Lobby lobby;
        readonly Engine.Engine host, alice, bob, carol;

        public LobbyTests(Lobby lobby)
        {
            this.lobby = lobby;
            host = lobby.Host;
            alice = lobby.Trainees[0];
            bob = lobby.Trainees[1];
            carol = lobby.Trainees[2];
        }

        static GameGraphics Game(Engine.Engine e)
        {
            return Sim.Get<GameGraphics>(e.graphicsManager, "game");
        }

        /// <summary>
        /// A trainee's player ID, which is also the userID that every lobby row carries for that
        /// trainee.
        /// </summary>
        static int ID(Engine.Engine trainee)
        {
            return Sim.Get<PlayingCharacter>(trainee, "player").ID;
        }

        [Fact]
        public void J04_HostOpensTheSessionLobbyAndVoiceRoom()
        {
            Assert.Equal("Session Created", lobby.HostStatus);
            Assert.StartsWith("My IP: ", lobby.HostIP);
            Assert.True(lobby.HostIP.Length > "My IP: ".Length);
            Assert.True(lobby.VoiceRoomOpen);
            Assert.Equal(Engine.Engine.States.Lobby, host.State);
        }

        [Fact]
        public void J05_TraineesJoinAndAppearInEveryLobby()
        {
            // GeneratedName is Carol's default name, read before "Carol" was typed over it.
            Assert.False(string.IsNullOrEmpty(lobby.GeneratedName));
            Assert.True(lobby.Until(() => lobby.All.All(e => Lobby.Rows(e).Count == 3)));
            Assert.Equal(new[] { "Alice", "Bob", "Carol" }, Lobby.Rows(host).Select(r => r.username).OrderBy(n => n));
            // The status text counts trainees, not engines, and starts with a space.
            Assert.Equal(" 3 trainees connected", Sim.Get<IGUIElement>(Lobby.PreSim(host), "st_connectionStatus").Text);
            // Ties Alice's lobby row to the ID her engine gave its player; J06 keys its role
            // checks on these IDs.
            Assert.Equal(ID(alice), Lobby.Rows(alice).First(r => r.username == "Alice").userID);

            // The host reads a role change through, drops a message that it cannot read, and goes on.
            Client connection = Sim.Get<Client>(Sim.Get(alice, "clientNetwork"), "connection");
            // Only output written after this point is searched, so earlier messages are not
            // counted.
            int from = Sim.Output.Length;
            // The XML is built by concatenation. The first string closes messagetype itself and
            // adds ID and Role elements; the second gives only the unknown type Hello. Both end
            // with </message>.
            foreach (string type in new[] { "ChangeRoleOfPlayer</messagetype><ID>" + ID(alice) + "</ID><Role>Policeman</Role>", "Hello</messagetype>" })
            {
                NetworkPacket packet = new NetworkPacket();
                packet.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><message><messagetype>" + type + "</message>");
                connection.Send(packet, 0, SendFlags.Guaranteed);
            }
            Assert.True(lobby.Until(() => Sim.Output.Substring(from).Contains("unreadable message")));
            // Exactly one match, so the role change must not be reported as unreadable as well.
            Assert.Single(Regex.Matches(Sim.Output.Substring(from), "unreadable message"));
        }

        [Fact]
        public void J06_FacilitatorGivesRolesThatEveryLobbyShows()
        {
            PreSimInterface pre = Lobby.PreSim(host);
            IGUIListBox roles = Sim.Get<IGUIListBox>(pre, "roleslist");
            // choice maps each username to a list index, and role maps each player ID to the name
            // that index gives. As the asserts pair them, 2 gives Policeman, 1 Fireman and 0
            // Bomberman.
            Dictionary<string, int> choice = new Dictionary<string, int> { { "Alice", 2 }, { "Bob", 1 }, { "Carol", 0 } };
            Dictionary<int, string> role = new Dictionary<int, string> { { ID(alice), "Policeman" }, { ID(bob), "Fireman" }, { ID(carol), "Bomberman" } };
            // Rows are read by position on each pass, and the index is looked up by the row's
            // username, so the host's row order does not matter.
            for (int row = 0; row < 3; row++)
            {
                Sim.Click(host, Lobby.Rows(host)[row].b_role);
                Assert.True(roles.Visible);
                // Pick sends ListBoxSelectedAgain when the list already highlights that index, so
                // a repeated choice still reaches the handler.
                Sim.Pick(host, roles, choice[Lobby.Rows(host)[row].username]);
            }
            // The host's row shows a display text, "police squad", while the trainees' rows are
            // compared against the role names.
            Assert.Equal("police squad", Lobby.Rows(host).First(r => r.username == "Alice").role);
            Assert.True(lobby.Until(() => lobby.Trainees.All(t => Lobby.Rows(t).All(r => r.role == role[r.userID]))));
            Assert.True(Lobby.Rows(alice).First(r => r.userID == ID(alice)).b_ready.Enabled);
        }

        [Fact]
        public void J07_ReadyStatesShowEverywhereAndEnableTheStart()
        {
            // The check at the top of each pass keeps start disabled until the last trainee's
            // ready has reached the host.
            IGUIElement start = Sim.Get<IGUIElement>(Lobby.PreSim(host), "bt_startSimulation");
            foreach (Engine.Engine t in lobby.Trainees)
            {
                Assert.False(start.Enabled);
                IGUIElement ready = Lobby.Rows(t).First(r => r.userID == ID(t)).b_ready;
                Sim.Click(t, ready);
                // Alice sends "ready" twice, as a double click does before the echo comes back.
                if (t == alice)
                    t.ChangePlayerReadyState(true);
                Assert.True(lobby.Until(() => Lobby.Rows(host).First(r => r.userID == ID(t)).isready));
                // The half-second run gives all engines more ticks before the next trainee clicks,
                // so Alice's second send is handled before Bob's ready.
                lobby.Until(() => false, 0.5);
            }
            Assert.True(start.Enabled);
            Assert.True(lobby.Until(() => lobby.Trainees.All(t => Lobby.Rows(t).All(r => r.isready))));
        }

        [Fact]
        public void J08_FourthTraineeIsRefused()
        {
            string ignored;
            Engine.Engine dave = lobby.Join("Dave", out ignored);
            // Join left Host as Program's engine; Dave is made Program's engine so that the
            // refusal's exit ends Dave and not the host.
            Sim.SetProgramEngine(dave);
            IGUIElement status = Sim.Get<IGUIElement>(Lobby.PreSim(dave), "st_connectionStatus");
            // Dave is ticked along with the lobby while the refusal arrives. In the next wait only
            // the lobby's engines are ticked until he reads Terminated.
            Assert.True(Sim.Until(() => status.Text == "Connection refused. Trainee limit reached", 30, lobby.All.Concat(new[] { dave }).ToArray()));
            Assert.True(Sim.Until(() => dave.State == Engine.Engine.States.Terminated, 10, lobby.All.ToArray()));
            // With Host restored as Program's engine, the host must still list only the three
            // first trainees.
            Sim.SetProgramEngine(host);
            Assert.Equal(3, Lobby.Rows(host).Count);
        }

        [Fact]
        public void J09_StartRunsTheScenarioEverywhereWithEachRolesView()
        {
            // Return on the host starts the scenario, and the host reads Running at once, before
            // any tick.
            Sim.Key(host, KeyCode.Return);
            Assert.Equal(Engine.Engine.States.Running, host.State);
            // Only the host is ticked while each trainee waits for its map.
            Assert.True(Sim.Until(() => lobby.Trainees.All(t => Sim.Get(t, "map") != null), 30, host));
            Assert.Equal(UserTypes.Facilitator, host.graphicsManager.playerType);
            // Trainees in join order must hold the roles that J06 gave: Alice Policeman, Bob
            // Fireman, Carol Bomberman.
            Assert.True(new[] { UserTypes.Policeman, UserTypes.Fireman, UserTypes.Bomberman }.SequenceEqual(lobby.Trainees.Select(t => Sim.Get<PlayingCharacter>(t, "player").UserType)));
            Assert.All(lobby.Trainees, t => Assert.NotNull(Sim.Get(Game(t), "clientpanel")));
            Assert.NotNull(Sim.Get(Game(host), "rightpanel"));
            Assert.Contains("play ../../Media/audio/usa_07.wav looped", Sim.Output);
            Assert.Contains("play ../../Media/audio/ambulance.wav looped", Sim.Output);
            lobby.Until(() => false, 0.5);
        }

        [Fact]
        public void J14_NewFireAppearsOnEveryTrainee()
        {
            FacilitatorPanel panel = Sim.Get<FacilitatorPanel>(Game(host), "rightpanel");
            // The host camera is tilted to 30 about X and given 0.3 seconds before the add-fire
            // button and Return are used.
            Game(host).cam.Rotation = new Vector3D(30, 0, 0);
            lobby.Until(() => false, 0.3);
            Sim.Click(host, panel.bt_fireadd);
            Sim.Key(host, KeyCode.Return);
            // The newest fire in the host's list is the one just added, and every trainee must
            // hold an object with its ID.
            int fire = Sim.Get<List<Engine.Items.Fire>>(host, "fires").Last().ID;
            Assert.True(lobby.Until(() => lobby.Trainees.All(t => Sim.Get<Dictionary<int, CustomObject>>(t, "objects").ContainsKey(fire))));
        }

        [Fact]
        public void J15_TraineesLeaderFollowsItsCameraElsewhere()
        {
            // Alice plays the policeman, so moving her camera 10 along Z must bring the police
            // leader node to that Z, within 0.01, on both the host and Bob.
            GameGraphics game = Game(alice);
            game.cam.Position = game.cam.Position + new Vector3D(0, 0, 10);
            float z = game.cam.Position.Z;
            Assert.True(lobby.Until(() => Math.Abs(Game(host).GetChildNodeByID(MapIDs.PoliceLeaderID).Position.Z - z) < 0.01
                && Math.Abs(Game(bob).GetChildNodeByID(MapIDs.PoliceLeaderID).Position.Z - z) < 0.01));
        }

        [Fact]
        public void J16_TraineesOrderReachesTheHostAndOtherTrainees()
        {
            // Bob's order to open door 2103 must return true, and the door must then read Open in
            // every engine's object table.
            Assert.True(bob.OrderSquadToInteractWithObject(2103, Engine.Characters.Squads.AbstractSquad.SquadOrders.OpenCloseDoor));
            Func<Engine.Engine, Door> door = e => (Door)Sim.Get<Dictionary<int, CustomObject>>(e, "objects")[2103];
            // Only the ordering trainee ticks, so its squad walks at full speed; the others take the change from the network.
            Assert.True(Sim.Until(() => lobby.All.All(e => door(e).DoorState == Door.DoorStates.Open), 40, bob));
        }

        [Fact]
        public void J20_TraineeEndsWhenItsHostGoesAway()
        {
            // Carol is made Program's engine so that her exit ends Carol. The host then drops her
            // client by her player ID, and she must terminate within 10 seconds.
            Sim.SetProgramEngine(carol);
            Sim.Get<CustomServer>(host, "hostNetwork").RemoveClient(ID(carol));
            Assert.True(lobby.Until(() => carol.State == Engine.Engine.States.Terminated, 10));
            Sim.SetProgramEngine(host);
        }
    }
}
