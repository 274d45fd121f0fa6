// Stand-in for DirectPlay's Client: finds a host and joins its session over TCP.
using System;
using System.IO;
using System.Net.Sockets;

namespace Microsoft.DirectX.DirectPlay
{
    /// <summary>
    /// Probes the host or connects once, on a background thread, and ignores the user data and
    /// flags that DirectPlay would send or honor; the socket and writer that Connect sets are
    /// shared with Send and CancelAsyncOperation under one lock.
    /// </summary>
    public class Client : IDisposable
    {
        private readonly object sync = new object();
        private PlayerInformation information = new PlayerInformation();
        private TcpClient socket;
        private BinaryWriter writer;
        private bool closing;

        public event ReceiveEventHandler Receive;
        public event ConnectCompleteEventHandler ConnectComplete;
        public event FindHostResponseEventHandler FindHostResponse;
        public event SessionTerminatedEventHandler SessionTerminated;

        public void SetClientInformation(PlayerInformation playerInformation, SyncFlags flags)
        {
            information = playerInformation;
        }

        /// <summary>
        /// Asks the host at the address; FindHostResponse is raised only when a host of the same
        /// application answers.
        /// </summary>
        public void FindHosts(ApplicationDescription applicationDescription, Address hostAddress, Address deviceAddress,
            NetworkPacket userEnumData, int enumCount, int retryInterval, int timeOut, int flags)
        {
            // Only one TCP probe is made, and enumCount, retryInterval and timeOut are never read,
            // while DirectPlay repeats the enumeration until they run out.
            Server.Start(() =>
            {
                try
                {
                    using (TcpClient probe = new TcpClient(hostAddress.GetComponentString(Address.KeyHostname), hostAddress.Port))
                    {
                        BinaryWriter w = new BinaryWriter(probe.GetStream());
                        BinaryReader r = new BinaryReader(probe.GetStream());
                        w.Write(Frames.FindHost);
                        w.Flush();
                        if (r.ReadByte() != Frames.HostFound)
                            return;
                        ApplicationDescription found = new ApplicationDescription();
                        found.GuidApplication = new Guid(r.ReadBytes(16));
                        found.SessionName = r.ReadString();
                        if (found.GuidApplication != applicationDescription.GuidApplication)
                            return;
                        if (FindHostResponse != null)
                            FindHostResponse(this, new FindHostResponseEventArgs { Message = new FindHostResponseMessage { ApplicationDescription = found, AddressSender = hostAddress, AddressDevice = deviceAddress } });
                    }
                }
                catch (Exception e)
                {
                    if (!(e is SocketException || e is IOException))
                        throw;
                }
            });
        }

        public void Connect(ApplicationDescription applicationDescription, Address hostAddress, Address deviceAddress,
            NetworkPacket userConnectData, ConnectFlags flags)
        {
            Server.Start(() =>
            {
                BinaryReader reader;
                try
                {
                    TcpClient s = new TcpClient(hostAddress.GetComponentString(Address.KeyHostname), hostAddress.Port);
                    reader = new BinaryReader(s.GetStream());
                    BinaryWriter w = new BinaryWriter(s.GetStream());
                    w.Write(Frames.Connect);
                    w.Write(applicationDescription.GuidApplication.ToByteArray());
                    w.Write(information.Name ?? "");
                    w.Flush();
                    if (reader.ReadByte() != Frames.Accepted)
                        throw new IOException();
                    reader.ReadInt32();
                    lock (sync)
                    {
                        socket = s;
                        writer = w;
                    }
                }
                catch (Exception e)
                {
                    if (!(e is SocketException || e is IOException))
                        throw;
                    Completed(ResultCode.HostRejectedConnection);
                    return;
                }
                Completed(ResultCode.Success);
                try
                {
                    while (reader.ReadByte() == Frames.Data)
                    {
                        NetworkPacket packet = NetworkPacket.ReadFrom(reader);
                        if (Receive != null)
                            Receive(this, new ReceiveEventArgs { Message = new ReceiveMessage { ReceiveData = packet } });
                    }
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                lock (sync)
                {
                    if (closing)
                        return;
                    Close();
                }
                if (SessionTerminated != null)
                    SessionTerminated(this, new SessionTerminatedEventArgs());
            });
        }

        /// <summary>
        /// The timeout and flags are ignored: each packet goes over the one TCP stream, so it
        /// arrives once and in order whatever SendFlags asks for.
        /// </summary>
        public void Send(NetworkPacket packet, int timeout, SendFlags flags)
        {
            lock (sync)
            {
                if (writer == null)
                    throw new NoConnectionException();
                try
                {
                    writer.Write(Frames.Data);
                    packet.WriteTo(writer);
                    writer.Flush();
                }
                catch (IOException)
                {
                    throw new ConnectionLostException();
                }
            }
        }

        public void CancelAsyncOperation(CancelFlags flags)
        {
            lock (sync)
            {
                closing = true;
                Close();
            }
        }

        public void Dispose()
        {
            CancelAsyncOperation(CancelFlags.AllOperations);
        }

        private void Close()
        {
            if (socket != null)
                socket.Close();
            socket = null;
            writer = null;
        }

        private void Completed(ResultCode result)
        {
            if (ConnectComplete != null)
                ConnectComplete(this, new ConnectCompleteEventArgs { Message = new ConnectCompleteMessage { ResultCode = result } });
        }
    }
}
