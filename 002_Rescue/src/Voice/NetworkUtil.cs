/*
 * Wraps a single session named "voiceroom" that this object either hosts through Create or joins
 * through Join. Outgoing buffers get a 4-byte length prefix, and incoming ones are checked and
 * unwrapped before Receive fires. Client and server callbacks are turned into the same Start and
 * Stop events, so callers need not know which role is active.
 */
using System;
using System.Text;
using Sys.Net.Services;
using Sys.Net;

namespace Rescue.Voice
{
    public class NetworkUtil
    {
        public event EventHandler Start;
        public event EventHandler Stop;
        public event EventHandler Receive;
        public NetworkUtil()
        {            
            Session.Init();
        }
        public void Join(string ip, int port)
        {
            // The state handler is hooked only when Join returns true. On failure no handler is
            // attached and no event will fire.
            if (Session.Join("voiceroom", ip, port, delegate(byte[] data)
            {
                ReceiveData(data);
            }))
            {
                AsyncClient client = Session.JoinedSessions["voiceroom"];
                client.StateChanged += new AsyncClient.AsyncClientStateCallBack(client_StateChanged);
            }
        }
        void client_StateChanged(object sender, ClientState state)
        {
            switch (state)
            {
                case ClientState.Connected:
                    if (Start != null)
                        Start(this, new EventArgs());
                    break;
                case ClientState.Disconnected:
                    if (Stop != null)
                        Stop(this, new EventArgs());
                    break;
            }
        }
        public void Leave()
        {
            Session.Leave("voiceroom");
        }

        public void Create(int port)
        {
            // ReceiveClientData drops the sending socket, so host and client share the same
            // ReceiveData parsing.
            if (Session.Create("voiceroom", port, new Session.SessionReceiveHandler(ReceiveClientData)))
            {
                AsyncServer server = Session.OpenSessions["voiceroom"];
                server.StateChanged += new AsyncServer.AsyncServerStateCallback(server_StateChanged);
                server.ClientConnected += new AsyncServer.AsyncServerClientCallBack(server_ClientConnected);
                server.ClientDisconnected += new AsyncServer.AsyncServerClientCallBack(server_ClientDisconnected);
            }
        }

        /// <summary>
        /// Any one client leaving raises Stop, even if other clients are still connected.
        /// </summary>
        void server_ClientDisconnected(object sender, SocketManager socket)
        {
            if (Stop != null)
                Stop(this, new EventArgs());
        }

        void server_ClientConnected(object sender, SocketManager socket)
        {
            if(Start!= null)
                Start(this,new EventArgs());
        }

        void server_StateChanged(object sender, ServerState state)
        {
            switch (state)
            {
                // Running raises nothing. For the host, Start comes from ClientConnected instead.
                case ServerState.Running:
                    break;
                case ServerState.Shutdown:
                    if (Stop != null)
                        Stop(this, new EventArgs());
                    break;
            }
        }
        public void Close()
        {
            Session.Close("voiceroom");
        }

        public void Send(byte[] data, int length)
        {
            // The buffer is sized from data.Length, not length. With 100 bytes of data and length
            // 60, it holds 104 bytes: prefix 60, payload in bytes 4..63, zeros after. A length
            // above data.Length makes Array.Copy throw.
            byte[] senddata = new byte[data.Length + 4];
            // The prefix is in the machine's byte order, so both ends must share it.
            byte[] temp = BitConverter.GetBytes(length); 
            Array.Copy(temp, 0, senddata, 0, 4);
            Array.Copy(data, 0, senddata, 4, length);
            Session.SendData(senddata, "voiceroom");
        }
        public void ReceiveClientData(byte[] data, SocketManager client)
        {
            ReceiveData(data);
        }
        public void ReceiveData(byte[] data)
        {
            if (data == null || data.Length < 4)
                return;
            byte[] temp = new byte[4];
            Array.Copy(data, 0, temp, 0, 4);
            int length = BitConverter.ToInt32(temp, 0);
            // This rejects negative or too-large prefixes. A 10-byte packet allows a length of at
            // most 6.
            if (length < 0 || length > data.Length - 4)
                return;
            byte[] msgByte = new byte[length];
            Array.Copy(data, 4, msgByte, 0, length);
            // The payload array itself is passed as the sender, not this object.
            if (Receive != null)
                Receive(msgByte, new EventArgs());
        }
    }
}
