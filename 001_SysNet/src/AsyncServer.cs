using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sys.Net;

namespace Sys.Net {
	public enum ServerState {
        Running,
        ShuttingDown,
        Shutdown,
        NotStarted
    }
    public enum ClientState {
        Connected,
        Disconnecting,
        Disconnected,
        NotStarted
    }
    
    public class AsyncServer {
        private ManualResetEvent threadBlocker;
        private bool shuttingDown;

        /// <summary>
        /// Passed as the listen backlog; the operating system may cap it at a lower value.
        /// </summary>
        private int MAX_CONNECTION = 1000000;
        private Socket primarySocket;
        private int portNumber;
        private ConnectionManager connManager;
        private ServerState state;
        private ThreadEx asyncStart = new ThreadEx();

        private string serviceName;
        
        public event AsyncServerClientCallBack ClientConnected;
        public event AsyncServerClientCallBack ClientConnectFailure;
        public event AsyncServerClientCallBack ClientDisconnected;
        public event AsyncServerClientMessageCallBack RecievedClientMessage;
        public event AsyncServerClientMessageCallBack SentClientMessage;
        public event AsyncServerCallBack Started;
        public event AsyncServerCallBack Stopped;
        public event AsyncServerCallBack StartFailure;
        public event AsyncServerCallBack ServerError;
        public event AsyncServerStateCallback StateChanged;

        public delegate void AsyncServerClientCallBack(object sender, SocketManager socket);
        public delegate void AsyncServerClientMessageCallBack(object sender, SocketManager socket, byte[] message);
        public delegate void AsyncServerCallBack(object sender, string information);
        public delegate void AsyncServerStateCallback(object sender, ServerState state);

        public string ServiceName {
            get { return serviceName; }
            set { this.serviceName = value; }
        }

        public ServerState State {
            get { return state; }
        }

        public int Port {
            get { return portNumber; }
        }

        public void ShutDown() {
            shuttingDown = true;
            state = ServerState.ShuttingDown;
            if (StateChanged != null)
                StateChanged(this, state);

            // Closing the listening socket frees the port and ends the pending accept. Then the
            // accept loop wakes, sees shuttingDown and leaves; the flag must be set first or the
            // loop would just post another accept.
            this.primarySocket.Close();
            this.threadBlocker.Set();
            // With no clients left, nothing else will move the state to Shutdown, so it happens
            // here; otherwise the last client's disconnect, graceful or not, in OnRecieveData does it.
            if(this.connManager.Count == 0) {  // If there are no active connections
                state = ServerState.Shutdown;
                if (StateChanged != null) 
                    StateChanged(this, state);

                if (Stopped != null) 
                    Stopped(this, null); 
            } 
        }

        public ConnectionManager ConnectionManager {
            get { return connManager; }
        }

        public AsyncServer(int portNumber) {
            this.portNumber = portNumber;
            this.connManager = new ConnectionManager();
            this.threadBlocker = new ManualResetEvent(false);
            state = ServerState.NotStarted;
        }

        public bool StartServer() {
            try {
                IPEndPoint ipLocal = new IPEndPoint(IPAddress.Any, this.portNumber);
                // create the main server socket ...
                this.primarySocket = new Socket(AddressFamily.InterNetwork,
						       SocketType.Stream,
						       ProtocolType.Tcp);

                // bind to local ip address
                this.primarySocket.Bind(ipLocal);

                //start listening
                this.primarySocket.Listen(this.MAX_CONNECTION);

                state = ServerState.Running;
                if (StateChanged != null)
                    StateChanged(this, state);
                if (Started != null)
                    Started(this, null);

                // The accept loop runs on its own thread so StartServer returns right after
                // Started fires.
                asyncStart.CreateThread(false, () => {
                    Run();
                });
                return true;
            }
            catch (Exception exc) {
                // Bind or Listen failures, such as a port already in use, end up here with only
                // the message text passed on; the socket that failed is closed.
                if (this.primarySocket != null)
                    this.primarySocket.Close();
                if (StartFailure != null)
                    StartFailure(this, exc.Message);
                return false;
            }
        }

        private void Run() {
            while (!shuttingDown) {
                // Reset before BeginAccept so the wait only ends on a later accept callback or on
                // ShutDown; a Set left over from the previous accept would otherwise let the loop
                // post a second accept at once. A ShutDown that comes before BeginAccept has
                // closed the socket, so BeginAccept fails and the loop ends.
                threadBlocker.Reset();
                //Listen for an incoming client.  
                try {
                    primarySocket.BeginAccept(new AsyncCallback(OnClientAccept), primarySocket);
                } catch (ObjectDisposedException) {
                    break;
                }

                //Contine executions when a client connects, or when the primary socket is shut down
                threadBlocker.WaitOne();
            }

            // Shutdown on both directions makes each pending receive complete with zero bytes or
            // an exception, which drives the per-client cleanup in OnRecieveData. That cleanup
            // removes clients meanwhile, so the loop walks a copy taken under the list's lock. A
            // client whose socket the cleanup has already closed, or whose peer is gone, is passed
            // over.
            SocketHolder[] holders;
            lock (this.connManager)
                holders = this.connManager.ClientArray.ToArray();
            foreach (SocketHolder holder in holders) {
                try {
                    holder.Socket.Shutdown(SocketShutdown.Both);
                } catch (ObjectDisposedException) {
                } catch (SocketException) {
                }
            }
        }

        private void OnClientAccept(IAsyncResult async) {
            Socket primarySock = null;
            Socket client = null;
            SocketManager ss = null;
            SocketHolder holder = null;

            try {
                //Stop the async call blocker
                threadBlocker.Set();
                primarySock = (Socket)async.AsyncState;
                //end the async call and get the new client socket
                client = primarySock.EndAccept(async);

                //Make a new socket data holder
                ss = new SocketManager(client);
                holder = new SocketHolder(client);
                // The holder is registered before the ClientConnected handlers run, so a handler
                // already sees the client in the count.
                this.connManager.AddClient(ref holder);

                //callback handler
                if (ClientConnected != null)
                    ClientConnected(this, ss);

                //begin recieving data
                client.BeginReceive(ss.Buffer, 0, SocketManager.BUFFER_SIZE, SocketFlags.None,
                                    new AsyncCallback(OnRecieveData), ss);
            }
            catch (Exception) {
                // ss may still be null here when EndAccept or the SocketManager constructor threw,
                // so handlers must accept a null socket.
                if (ClientConnectFailure != null)
                    ClientConnectFailure(this, ss);

                //sever connection
                this.connManager.RemoveClient(ref holder);
                holder = null;
                if (ss != null)
                    ss.Clear();
                ss = null;
            }
        }

        private void OnRecieveData(IAsyncResult async) {
            Socket client = null;
            SocketManager ss = null;

            try {
                int bytesRead = 0;
                ss  = (SocketManager)async.AsyncState;
                client = ss.Socket;
                //end the recieve
                bytesRead = client.EndReceive(async);
                
                //If the client was recieving data
                if (bytesRead > 0) {
                    if (RecievedClientMessage != null) {
                        // Handlers get only the bytes this read brought, not the whole buffer.
                        byte[] message = new byte[bytesRead];
                        Array.Copy(ss.Buffer, message, bytesRead);
                        this.RecievedClientMessage(this, ss, message);
                    }
                    //Begin recieving more data 
                    client.BeginReceive(ss.Buffer, 0, SocketManager.BUFFER_SIZE, SocketFlags.None,
                                        new AsyncCallback(this.OnRecieveData), ss);
                } else if (bytesRead == 0) {
                    //The client has disconnected
                    //Session is now Closed
                    if (ClientDisconnected != null)
                        ClientDisconnected(this, ss);
                    
                    // The socket is closed before the client leaves the count, so a finished
                    // shutdown has no socket left closing.
                    if (!connManager.IsConnected(ref ss)) {
                        ss.Clear();
                        this.connManager.RemoveClientBySocket(client);
                        ss = null;
                    }
                }
            }
            catch (Exception) {
                //Client disconnected ungracefully
                if(ClientDisconnected != null)
                    ClientDisconnected(this, ss);

                // ss is null when the cast of AsyncState failed, and then this line throws out of
                // the catch block.
                if (!connManager.IsConnected(ref ss)) {
                    ss.Clear();
                    this.connManager.RemoveClientBySocket(client);
                    ss = null;
                }
            }

            // A graceful or a failed disconnect of the last client finishes a pending shutdown.
            if (this.state == ServerState.ShuttingDown && this.connManager.Count == 0) {
                this.state = ServerState.Shutdown;
                if (StateChanged != null)
                    StateChanged(this, state);
                if (Stopped != null)
                    Stopped(this, null);
            }
        }

        public void Send(SocketManager sm, byte[] byteData) {
            try {
                // Blocking send on the caller's thread; SentClientMessage fires only after Send
                // returns without throwing.
                sm.Socket.Send(byteData);
                if (SentClientMessage != null)
                    SentClientMessage(this, sm, byteData);
            } catch (SocketException exc) {
                //Client disconnected ungracefully
                if (!connManager.IsConnected(ref sm)) {
                    Socket socket = sm.Socket;
                    sm.Clear();
                    this.connManager.RemoveClientBySocket(socket);
                    sm = null;
                }
                if (ServerError != null)
                    ServerError(this, exc.Message);
            }
            catch (Exception exc) {
                if (ServerError != null)
                    ServerError(this, exc.Message);
            }
        }
    }
}
