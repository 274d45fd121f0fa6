// Stand-in for managed DirectX's DirectPlay (Microsoft.DirectX.DirectPlay namespace): the
// members that the program's client and server call, carried over TCP sockets.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.DirectX.DirectPlay
{
    /// <summary>
    /// The enums carry only a few of DirectPlay's values, and message and event-argument fields can
    /// be set only from inside this assembly; the frame kinds have no DirectPlay counterpart and
    /// set the order of what Client and Server exchange.
    /// </summary>
    [Flags]
    public enum SendFlags { None = 0, Guaranteed = 1, NoLoopback = 2, NonSequential = 4 }
    [Flags]
    public enum SessionFlags { None = 0, ClientServer = 1, NoDpnServer = 2 }
    public enum SyncFlags { None, Sync }
    public enum ConnectFlags { None, OkToQueryForAddressing }
    public enum CancelFlags { AllOperations }
    public enum LocalAddressFlags { None }
    public enum ResultCode { Success, HostRejectedConnection, NoConnection }

    public class NoConnectionException : Exception { }
    public class ConnectionLostException : Exception { }

    /// <summary>
    /// A network address made of named components, such as a host name and a port.
    /// </summary>
    public class Address
    {
        public static readonly Guid ServiceProviderTcpIp = new Guid("ebfe7ba0-628d-11d2-ae0f-006097b01411");
        public const string KeyHostname = "hostname";
        public const string KeyPort = "port";

        private readonly Dictionary<string, object> components = new Dictionary<string, object>();

        public Guid ServiceProvider { get; set; }

        public void AddComponent(string key, int value)
        {
            components[key] = value;
        }

        public void AddComponent(string key, string value)
        {
            components[key] = value;
        }

        public string GetComponentString(string key)
        {
            object value;
            return components.TryGetValue(key, out value) ? value.ToString() : null;
        }

        internal int Port
        {
            get { return (int)components[KeyPort]; }
        }
    }

    public class ApplicationDescription
    {
        public string SessionName { get; set; }
        public Guid GuidApplication { get; set; }
        public SessionFlags Flags { get; set; }
    }

    public class PlayerInformation
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// One message: what is written to it is read back whole on the other side.
    /// </summary>
    public class NetworkPacket
    {
        /// <summary>
        /// Only strings are held, in the order written, and ReadString removes them, while
        /// DirectPlay's packet is a byte stream that also takes numbers and other values.
        /// </summary>
        private readonly Queue<string> strings = new Queue<string>();

        public void Write(string value)
        {
            strings.Enqueue(value);
        }

        public string ReadString()
        {
            return strings.Dequeue();
        }

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(strings.Count);
            foreach (string s in strings)
                writer.Write(s);
        }

        internal static NetworkPacket ReadFrom(BinaryReader reader)
        {
            NetworkPacket packet = new NetworkPacket();
            for (int n = reader.ReadInt32(); n > 0; n--)
                packet.Write(reader.ReadString());
            return packet;
        }
    }

    public class ReceiveMessage
    {
        public int SenderID { get; internal set; }
        public NetworkPacket ReceiveData { get; internal set; }
    }
    public class ReceiveEventArgs : EventArgs
    {
        public ReceiveMessage Message { get; internal set; }
    }
    public delegate void ReceiveEventHandler(object sender, ReceiveEventArgs e);

    public class PlayerMessage
    {
        public int PlayerID { get; internal set; }
    }
    public class PlayerCreatedEventArgs : EventArgs
    {
        public PlayerMessage Message { get; internal set; }
    }
    public delegate void PlayerCreatedEventHandler(object sender, PlayerCreatedEventArgs e);
    public class PlayerDestroyedEventArgs : EventArgs
    {
        public PlayerMessage Message { get; internal set; }
    }
    public delegate void PlayerDestroyedEventHandler(object sender, PlayerDestroyedEventArgs e);

    public class FindHostResponseMessage
    {
        public ApplicationDescription ApplicationDescription { get; internal set; }
        public Address AddressSender { get; internal set; }
        public Address AddressDevice { get; internal set; }
    }
    public class FindHostResponseEventArgs : EventArgs
    {
        public FindHostResponseMessage Message { get; internal set; }
    }
    public delegate void FindHostResponseEventHandler(object sender, FindHostResponseEventArgs e);

    public class ConnectCompleteMessage
    {
        public ResultCode ResultCode { get; internal set; }
    }
    public class ConnectCompleteEventArgs : EventArgs
    {
        public ConnectCompleteMessage Message { get; internal set; }
    }
    public delegate void ConnectCompleteEventHandler(object sender, ConnectCompleteEventArgs e);

    public class SessionTerminatedEventArgs : EventArgs
    {
    }
    public delegate void SessionTerminatedEventHandler(object sender, SessionTerminatedEventArgs e);

    /// <summary>
    /// The frames both ends exchange: a kind byte, then that kind's fields.
    /// </summary>
    internal static class Frames
    {
        public const byte FindHost = 1, HostFound = 2, Connect = 3, Accepted = 4, Data = 5;
    }
}
