// Stand-in for DirectPlay's Server: hosts a session on a TCP port; each connected client is a player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Microsoft.DirectX.DirectPlay
{
    /// <summary>
    /// Serves each accepted connection on its own background thread and keeps the host as player 1
    /// with no socket, so sends and DestroyClient pass it by; PlayerCreated, PlayerDestroyed and
    /// Receive are raised one at a time under a single lock.
    /// </summary>
    public class Server
    {
        private class Player
        {
            public int ID;
            public string Name;
            public TcpClient Socket;
            public BinaryWriter Writer;
        }

        private const int HostPlayerID = 1;
        private readonly object sync = new object();
        private readonly object raising = new object();
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        private TcpListener listener;
        private ApplicationDescription description;
        private int lastID = HostPlayerID;

        public event ReceiveEventHandler Receive;
        public event PlayerCreatedEventHandler PlayerCreated;
        public event PlayerDestroyedEventHandler PlayerDestroyed;

        /// <summary>
        /// The host's own player and every connected client.
        /// </summary>
        public ICollection<int> Players
        {
            get { lock (sync) return players.Keys.ToList(); }
        }

        public void Host(ApplicationDescription applicationDescription, Address address)
        {
            description = applicationDescription;
            listener = new TcpListener(IPAddress.Any, address.Port);
            listener.Start();
            lock (sync)
                players.Add(HostPlayerID, new Player { ID = HostPlayerID, Name = applicationDescription.SessionName });
            Start(() =>
            {
                Created(HostPlayerID);
                while (true)
                {
                    TcpClient socket = listener.AcceptTcpClient();
                    Start(() => Serve(socket));
                }
            });
        }

        /// <summary>
        /// Only one address is returned, the first non-loopback IPv4 address or else loopback,
        /// while DirectPlay lists one for each local adapter.
        /// </summary>
        public Address[] GetLocalHostAddresses(LocalAddressFlags flags)
        {
            IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)) ?? IPAddress.Loopback;
            Address address = new Address();
            address.ServiceProvider = Address.ServiceProviderTcpIp;
            address.AddComponent(Address.KeyHostname, ip.ToString());
            address.AddComponent(Address.KeyPort, ((IPEndPoint)listener.LocalEndpoint).Port);
            return new Address[] { address };
        }

        public PlayerInformation GetClientInformation(int playerID)
        {
            lock (sync)
                return new PlayerInformation { Name = players[playerID].Name };
        }

        /// <summary>
        /// A playerID of 0 reaches every client but never the host, whatever NoLoopback says, while
        /// DirectPlay loops such a send back to the host unless that flag is set; the timeout and
        /// the other flags are ignored.
        /// </summary>
        public void SendTo(int playerID, NetworkPacket packet, int timeout, SendFlags flags)
        {
            List<Player> targets;
            lock (sync)
                targets = players.Values.Where(p => p.Socket != null && (playerID == 0 || p.ID == playerID)).ToList();
            foreach (Player p in targets)
            {
                try
                {
                    lock (p)
                    {
                        p.Writer.Write(Frames.Data);
                        packet.WriteTo(p.Writer);
                        p.Writer.Flush();
                    }
                }
                catch (Exception)
                {
                    Drop(p);
                }
            }
        }

        /// <summary>
        /// destroyData is never sent, so the client only sees its connection close.
        /// </summary>
        public void DestroyClient(int playerID, NetworkPacket destroyData)
        {
            Player p;
            lock (sync)
                players.TryGetValue(playerID, out p);
            if (p != null && p.Socket != null)
                Drop(p);
        }

        private void Serve(TcpClient socket)
        {
            Player player = null;
            try
            {
                BinaryReader reader = new BinaryReader(socket.GetStream());
                BinaryWriter writer = new BinaryWriter(socket.GetStream());
                byte kind = reader.ReadByte();
                if (kind == Frames.FindHost)
                {
                    writer.Write(Frames.HostFound);
                    writer.Write(description.GuidApplication.ToByteArray());
                    writer.Write(description.SessionName ?? "");
                    writer.Flush();
                    socket.Close();
                    return;
                }
                if (kind != Frames.Connect || new Guid(reader.ReadBytes(16)) != description.GuidApplication)
                {
                    socket.Close();
                    return;
                }
                string name = reader.ReadString();
                lock (sync)
                {
                    player = new Player { ID = ++lastID, Name = name, Socket = socket, Writer = writer };
                    players.Add(player.ID, player);
                }
                lock (player)
                {
                    writer.Write(Frames.Accepted);
                    writer.Write(player.ID);
                    writer.Flush();
                }
                Created(player.ID);
                while (reader.ReadByte() == Frames.Data)
                {
                    NetworkPacket packet = NetworkPacket.ReadFrom(reader);
                    lock (raising)
                        if (Receive != null)
                            Receive(this, new ReceiveEventArgs { Message = new ReceiveMessage { SenderID = player.ID, ReceiveData = packet } });
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            if (player != null)
                Drop(player);
        }

        /// <summary>
        /// Closes a client's connection and removes its player, once.
        /// </summary>
        private void Drop(Player p)
        {
            lock (sync)
            {
                if (!players.Remove(p.ID))
                    return;
            }
            p.Socket.Close();
            lock (raising)
                if (PlayerDestroyed != null)
                    PlayerDestroyed(this, new PlayerDestroyedEventArgs { Message = new PlayerMessage { PlayerID = p.ID } });
        }

        private void Created(int playerID)
        {
            lock (raising)
                if (PlayerCreated != null)
                    PlayerCreated(this, new PlayerCreatedEventArgs { Message = new PlayerMessage { PlayerID = playerID } });
        }

        internal static void Start(ThreadStart work)
        {
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
