/*
 * Keeps a static registry of named sessions, each either an AsyncServer this process opened or an
 * AsyncClient it joined, keyed by a session ID string. Init must run before any static member,
 * since each reaches its dictionaries through the static session field, which is null until then.
 * Create and Join build the server or client, hook its events to the private handlers here, and
 * store the caller's receive callback under the same ID. The handlers map an incoming event back
 * to its ID and invoke that callback, while SendData, Broadcast, Close and Leave look the ID up
 * again.
 */
using System;
using System.Collections.Generic;
using Sys.Net;

namespace Sys.Net.Services
{
    public class Session : IDisposable
    {
        private bool disposed = false;
        /// <summary>
        /// For each open server ID, the SocketManagers of its connected clients, kept current by
        /// the connect and disconnect handlers; those handlers and Broadcast lock on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, List<SocketManager>> serverClients = new Dictionary<string, List<SocketManager>>();
        /// <summary>
        /// Holds only IDs for which Create succeeded; Create adds the same key to serverReceives
        /// and serverClients, and Close removes it from all three.
        /// </summary>
        private Dictionary<string, AsyncServer> servers = new Dictionary<string, AsyncServer>();
        /// <summary>
        /// Join adds the same key to clientReceives, and Leave removes it from both.
        /// </summary>
        private Dictionary<string, AsyncClient> clients = new Dictionary<string, AsyncClient>();
        private Dictionary<string, SessionReceiveHandler> serverReceives = new Dictionary<string, SessionReceiveHandler>();
        private Dictionary<string, DataReceiveHandler> clientReceives = new Dictionary<string, DataReceiveHandler>();
        /// <summary>
        /// The instance every static member works on; it is null until Init runs.
        /// </summary>
        private static Session session;

        internal Session()
        {

        }

        /// <summary>
        /// Calling Init again closes nothing the previous instance opened; those servers and
        /// clients keep running but can only be reached again by disposing that instance.
        /// </summary>
        public static void Init()
        {
            session = new Session();
        }

        public static Dictionary<String, AsyncServer> OpenSessions
        {
            get { return session.servers; }
        }
        public static Dictionary<String, AsyncClient> JoinedSessions
        {
            get { return session.clients; }
        }
        public static Dictionary<String, List<SocketManager>> OpenSessionClients
        {
            get { return session.serverClients; }
        }

        /// <summary>
        /// Returns false when sessionID is already open or StartServer fails; the ID enters the
        /// three server dictionaries only after the server has started.
        /// </summary>
        public static bool Create(String sessionID, int port, SessionReceiveHandler dataCallback)
        {
            // A sessionID already open fails before a second server starts.
            if (session.servers.ContainsKey(sessionID))
                return false;
            AsyncServer server = new AsyncServer(port);
            server.RecievedClientMessage += new AsyncServer.AsyncServerClientMessageCallBack(server_RecievedClientMessage);
            server.ClientConnected += new AsyncServer.AsyncServerClientCallBack(server_ClientConnected);
            server.ClientDisconnected += new AsyncServer.AsyncServerClientCallBack(server_ClientDisconnected);
            // The connect and disconnect handlers use this name to find this server's client list.
            server.ServiceName = sessionID;
            if (server.StartServer())
            {
                session.servers.Add(sessionID, server);
                session.serverReceives.Add(sessionID, dataCallback);
                session.serverClients.Add(sessionID, new List<SocketManager>());
                return true;
            }
            else
            {
                // A delegate built anew from the same static method compares equal, so these
                // removals detach the handlers attached above.
                server.ClientConnected -= new AsyncServer.AsyncServerClientCallBack(server_ClientConnected);
                server.ClientDisconnected -= new AsyncServer.AsyncServerClientCallBack(server_ClientDisconnected);
                server.RecievedClientMessage -= new AsyncServer.AsyncServerClientMessageCallBack(server_RecievedClientMessage);
            }
            return false;
        }
        /// <summary>
        /// socket is the SocketManager the connect handler added; List.Remove finds it by reference
        /// and ignores one that is not there.
        /// </summary>
        private static void server_ClientDisconnected(object sender, SocketManager socket)
        {
            AsyncServer currentServer = sender as AsyncServer;
            // Looks up the client list by ServiceName, which Create sets to the sessionID key.
            // Several clients can disconnect at once on pool threads, so the lists are changed
            // under a lock.
            lock (session.serverClients)
                session.serverClients[currentServer.ServiceName].Remove(socket);
        }

        private static void server_ClientConnected(object sender, SocketManager socket)
        {
            AsyncServer currentServer = sender as AsyncServer;
            lock (session.serverClients)
                session.serverClients[currentServer.ServiceName].Add(socket);
        }

        /// <summary>
        /// Finds the ID by comparing the sender with each registered server; an unregistered
        /// sender, or an ID whose callback is null, delivers nothing.
        /// </summary>
        private static void server_RecievedClientMessage(object sender, SocketManager socket, byte[] message)
        {
            AsyncServer currentServer = sender as AsyncServer;
            foreach (String key in session.servers.Keys)
            {
                if (currentServer.Equals(session.servers[key]))
                {
                    if (session.serverReceives[key] != null)
                        session.serverReceives[key](message, socket);
                }
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for an ID that is not open, before anything is shut down.
        /// </summary>
        public static void Close(String sessionID)
        {
            AsyncServer server = session.servers[sessionID];
            if (server.State != ServerState.Shutdown)
            {
                server.ShutDown();
            }
            // Waits, with no timeout, until the server reports Shutdown, blocking the calling
            // thread.
            while (server.State != ServerState.Shutdown) { System.Threading.Thread.Sleep(1); }
            // Once detached and dropped from all three dictionaries, the ID can be passed to
            // Create again.
            server.ClientConnected -= new AsyncServer.AsyncServerClientCallBack(server_ClientConnected);
            server.ClientDisconnected -= new AsyncServer.AsyncServerClientCallBack(server_ClientDisconnected);
            server.RecievedClientMessage -= new AsyncServer.AsyncServerClientMessageCallBack(server_RecievedClientMessage);
            session.serverClients.Remove(sessionID);
            session.serverReceives.Remove(sessionID);
            session.servers.Remove(sessionID);
        }
        /// <summary>
        /// Returns whether ConnectToServer succeeded; data then reaches dataCallback through
        /// client_RecievedMessage.
        /// </summary>
        public static bool Join(String sessionID, String ip, int port, DataReceiveHandler dataCallback)
        {
            AsyncClient client = new AsyncClient(ip, port);
            client.RecievedMessage += new AsyncClient.AsyncClientCallBack(client_RecievedMessage);
            // The client is registered before connecting, so a failed connect still leaves the
            // entry; Leave removes it, and a later Join with the same sessionID replaces it.
            session.clients[sessionID] = client;
            session.clientReceives[sessionID] = dataCallback;
            return client.ConnectToServer();

        }

        private static void client_RecievedMessage(object sender, byte[] message)
        {
            AsyncClient client = sender as AsyncClient;
            foreach (String key in session.clients.Keys)
            {
                {
                    {
                        if (client.Equals(session.clients[key]))
                        {
                            if (session.clientReceives[key] != null)
                                session.clientReceives[key](message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID; a client already Disconnected, as after
        /// the server closed the connection, is not disconnected again.
        /// </summary>
        public static void Leave(String sessionID)
        {
            AsyncClient client = session.clients[sessionID];
            if(client.State != ClientState.Disconnected)
                client.Disconnect();
            session.clientReceives.Remove(sessionID);
            session.clients.Remove(sessionID);
        }
        /// <summary>
        /// Sends to one client of an open server; a null destination or an ID that is not an open
        /// server sends nothing.
        /// </summary>
        public static void SendData(byte[] packet, String sessionID, SocketManager destination)
        {
            if (destination == null || !session.servers.ContainsKey(sessionID)) return;
            AsyncServer target = session.servers[sessionID];
            target.Send(destination, packet);
        }
        /// <summary>
        /// Does nothing when sessionID is not an open server; otherwise sends to each client in
        /// list order.
        /// </summary>
        public static void Broadcast(byte[] packet, String sessionID)
        {
            if (!session.servers.ContainsKey(sessionID)) return;
            AsyncServer target = session.servers[sessionID];
            // Connect and disconnect events change the live list on other threads, so the loop
            // walks a copy taken under its lock.
            List<SocketManager> clientSockets;
            lock (session.serverClients)
                clientSockets = new List<SocketManager>(session.serverClients[sessionID]);
            for (int i = 0; i < clientSockets.Count; ++i)
            {
                target.Send(clientSockets[i], packet);
            }
        }
        /// <summary>
        /// A joined ID takes precedence: if an ID was both created and joined, the packet goes to
        /// the joined server, not to this process's clients; an ID that is neither sends nothing.
        /// </summary>
        public static void SendData(byte[] packet, String sessionID)
        {
            if (!session.clients.ContainsKey(sessionID))
            {//if server
                if (session.servers.ContainsKey(sessionID))
                {
                    Broadcast(packet, sessionID);
                }
                return;
            }
            AsyncClient targetClient = session.clients[sessionID];
            targetClient.Send(packet);
        }

        public delegate void DataReceiveHandler(byte[] packet);

        /// <summary>
        /// The SocketManager identifies the sending client and can be passed to SendData to reply
        /// to it alone.
        /// </summary>
        public delegate void SessionReceiveHandler(byte[] packet, SocketManager sender);


        ~Session()
        {
            if (!disposed)
            {
                Dispose();
            }
        }

        /// <summary>
        /// A second call finds servers and clients already null and only resets fields;
        /// serverClients is never nulled, but Close removes each ID it closes.
        /// </summary>
        public void Dispose()
        {
            // Close and Leave work on the shared instance, so an instance that Init has replaced
            // stands in for it while its own sessions end.
            Session shared = session;
            session = this;
            if (servers != null)
            {
                // Keys are copied first because Close removes entries from servers, which would
                // end a live enumeration with InvalidOperationException.
                foreach (String key in new List<String>(servers.Keys))
                    Close(key);
            }
            servers = null;
            serverReceives = null;

            if (clients != null)
            {
                foreach (String key in new List<String>(clients.Keys))
                    Leave(key);
            }
            clients = null;
            clientReceives = null;
            disposed = true;
            // If this was the shared instance, session still refers to it with null dictionaries,
            // so Init must run again before the static members are used.
            session = shared;
        }
    }
}
