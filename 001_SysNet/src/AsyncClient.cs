using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.CompilerServices;

namespace Sys.Net
{
    /// <summary>
    /// A client class used to connect to a server using BSD sockets.  
    /// </summary>
    public class AsyncClient
    {
        public delegate void AsyncClientCallBack(Object sender, byte[] message);
        public delegate void AsyncClientStateCallBack(Object sender, ClientState state);

        public event AsyncClientCallBack Connected;
        public event AsyncClientCallBack Disconnected;

        public event AsyncClientCallBack RecievedMessage;
        public event AsyncClientCallBack SentMessage;

        public event AsyncClientCallBack ConnectError;
        public event AsyncClientCallBack LostConnectionToServer;
        public event AsyncClientCallBack DataRecieveError;
        public event AsyncClientCallBack DataSendError;

        public event AsyncClientStateCallBack StateChanged;


        private Socket primarySocket;
        private String sourceIP;
        private int portNumber;
        SocketManager socketManager;
        ClientState state;

        public SocketManager SocketManager
        {
            get { return socketManager; }
        }
        public ClientState State
        {
            get { return state; }
        }

        /// <summary>
        /// Creates a client that will connect to the specified ip address and port number
        /// </summary>
        /// <param name="sourceIP"> ip address you want to connect to </param>
        /// <param name="port"> port number you want to connect to </param>
        public AsyncClient(String sourceIP, int port)
        {
            this.sourceIP = sourceIP;
            portNumber = port;
            state = ClientState.NotStarted;
        }

        /// <summary>
        /// Connects the client to the server
        /// </summary>
        /// <returns> true if it succesfully connected, false otherwise </returns>
        public bool ConnectToServer()
        {
            try
            {
                // The socket comes first so that Disconnect has one even when the name fails; a
                // host name connects to the first IPv4 address it resolves to.
                primarySocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPAddress ip = Array.Find(Dns.GetHostAddresses(sourceIP), a => a.AddressFamily == AddressFamily.InterNetwork);
                IPEndPoint endPoint = new IPEndPoint(ip, portNumber);
                primarySocket.Connect(endPoint);
                state = ClientState.Connected;

                if (StateChanged != null)
                    StateChanged(this, state);

                if (Connected != null)
                    Connected(this, null);

                // Receiving starts only after Connected fires, so handlers are in place before the
                // first message.
                Recieve(primarySocket);
                return primarySocket.Connected;
            }
            catch (Exception error)
            {
                primarySocket.Close();
                if (ConnectError != null)
                {
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(error.Message);
                    ConnectError(this, temporaryBuffer);
                }
                return false;
            }
        }

        /// <summary>
        /// Asyncronously recieves data from the server
        /// </summary>
        /// <param name="client"> socket to recieve the data from </param>
        private void Recieve(Socket client)
        {
            // The field, which the SocketManager property hands out; it stays null if the
            // SocketManager constructor throws, which makes the SocketException handler
            // dereference null.
            socketManager = null;
            try
            {

                socketManager = new SocketManager(client);
                // Reads up to the current BUFFER_SIZE; the buffer was sized from the same value
                // when created.
                client.BeginReceive(socketManager.Buffer, 0, SocketManager.BUFFER_SIZE, SocketFlags.None, new AsyncCallback(OnDataRecieve), socketManager);
            }
            catch (SocketException exception)
            {
                if (!socketManager.Socket.Connected)
                    socketManager.Clear();
                if (LostConnectionToServer != null)
                {
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(exception.Message);
                    LostConnectionToServer(this, temporaryBuffer);
                }
            }
            catch (Exception error)
            {
                if (DataRecieveError != null)
                {
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(error.Message);
                    DataRecieveError(this, temporaryBuffer);
                }
            }
        }

        /// <summary>
        /// Function that is called when data is recieved from the server asynchronously 
        /// </summary>
        private void OnDataRecieve(IAsyncResult async)
        {
            SocketManager socketManager = null;
            Socket remote = null;
            try
            {
                socketManager = (SocketManager)async.AsyncState;
                remote = socketManager.Socket;
                // EndReceive returns 0 when the peer closes the connection gracefully.
                int bytesRead = remote.EndReceive(async);

                if (bytesRead > 0)
                {
                    // Handlers get only the bytes this read brought, not the whole buffer.
                    byte[] message = new byte[bytesRead];
                    Array.Copy(socketManager.Buffer, message, bytesRead);
                    if (RecievedMessage != null)
                        RecievedMessage(this, message);

                    // The next read is issued only after handlers return, so a slow handler delays
                    // all further receives, and the same buffer is overwritten.
                    remote.BeginReceive(socketManager.Buffer, 0, SocketManager.BUFFER_SIZE, SocketFlags.None, new AsyncCallback(OnDataRecieve), socketManager);
                }
                else if (bytesRead == 0)
                {

                    // Graceful close: LostConnectionToServer gets a null message, unlike the error
                    // path which passes text.
                    if (LostConnectionToServer != null)
                        LostConnectionToServer(this, null);

                    Disconnect();
                }

            }
            catch (SocketException exception)
            {
                if (!socketManager.Socket.Connected)
                    socketManager.Clear();
                socketManager = null;
                if (LostConnectionToServer != null)
                {
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(exception.Message);
                    LostConnectionToServer(this, temporaryBuffer);
                }
                // Disconnect on an already closed socket can throw again from inside this
                // callback.
                Disconnect();
            }
            catch (Exception error)
            {
                socketManager = null;
                if (DataRecieveError != null)
                {
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(error.Message);
                    DataRecieveError(this, temporaryBuffer);
                }
            }
        }
        /// <summary>
        /// Sends a message to the server
        /// </summary>
        /// <param name="byteData">  the message to send to the server </param>
        public void Send(byte[] byteData)
        {
            try
            {
                // Uses the blocking synchronous Send, unlike the asynchronous receive path.
                primarySocket.Send(byteData, byteData.Length, SocketFlags.None);

                if (SentMessage != null)
                    SentMessage(this, byteData);
            }
            catch (SocketException exception)
            {
                if (LostConnectionToServer != null)
                {
                    // Error text is passed as UTF-16 bytes, so handlers must decode with
                    // Encoding.Unicode.
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(exception.Message);
                    LostConnectionToServer(this, temporaryBuffer);
                }
            }
            catch (Exception error)
            {
                if (DataSendError != null)
                {
                    byte[] temporaryBuffer = System.Text.Encoding.Unicode.GetBytes(error.Message);
                    DataSendError(this, temporaryBuffer);
                }
            }
        }

        /// <summary>
        /// Disconnects the client's session 
        /// </summary>
        public void Disconnect()
        {
            // StateChanged fires twice, once for Disconnecting and once for Disconnected.
            state = ClientState.Disconnecting;

            if (StateChanged != null)
                StateChanged(this, state);

            // Shutdown only while connected; calling it on an unconnected socket throws.
            if (primarySocket.Connected)
                primarySocket.Shutdown(SocketShutdown.Both);
            primarySocket.Close();

            state = ClientState.Disconnected;

            if (StateChanged != null)
                StateChanged(this, state);

            if (Disconnected != null)
                Disconnected(this, null);
        }
    }
}
