/*
 * Client side of a DirectPlay session that trades XML text messages with a host. TryToConnect
 * starts a shared 5-second timer whose ticks run ConnectToServer to search for hosts; OnFindHost
 * stops the timer and connects to the first host found, and OnConnectComplete restarts the timer
 * if that attempt fails. OnDataReceive parses each incoming message by its messagetype element and
 * passes the values to the IClientNetwork engine. The Send methods write the same <message> layout
 * and report failed sends to engine.ConnectionLost. The connected flag and the static timer are
 * the state these steps share.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Security;
using Microsoft.DirectX.DirectPlay;
using System.Xml;
using System.IO;
using Rescue.Engine;
using Rescue.Engine.Items;
using System.Xml.Schema;
using Rescue.Engine.Characters.Squads;
using Microsoft.Win32;


namespace Rescue.Network
{
    public class CustomClient : IDisposable
    {
        #region Delegates

        delegate void AddTextCallback(string text);
        delegate void ConnectVoiceCallback();
        delegate void DisconnectCallback();
        delegate void EnableCallback(bool enable);

        #endregion

        #region Variables

        /// <summary>
        /// Saved by TryToConnect and read again on every retry of ConnectToServer.
        /// </summary>
        private String hostIP, userName;
        private IClientNetwork engine;
        private Client connection = null;
        /// <summary>
        /// Local device address, reused by every host search; ConnectToServer sets its service
        /// provider to TCP/IP before each search.
        /// </summary>
        private Address deviceAddress = new Address();
        /// <summary>
        /// Gates both ConnectToServer and OnFindHost. OnFindHost sets it when it starts a connect,
        /// and OnConnectComplete clears it again if that connect fails.
        /// </summary>
        public Boolean connected = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Releases the DirectPlay client while there is still one.
        /// </summary>
        public void Dispose()
        {
            if (connection != null)
                connection.Dispose();
        }

        /// <summary>
        /// All four DirectPlay handlers are attached here, before TryToConnect can start a search.
        /// Because t is static, every CustomClient built adds its own ConnectToServer handler to
        /// the same timer.
        /// </summary>
        public CustomClient(IClientNetwork engine)
        {
            this.engine = engine;
            connection = new Client();

            connection.Receive += new ReceiveEventHandler(OnDataReceive);
            connection.ConnectComplete += new ConnectCompleteEventHandler(OnConnectComplete);
            connection.FindHostResponse += new FindHostResponseEventHandler(OnFindHost);
            connection.SessionTerminated += new SessionTerminatedEventHandler(OnSessionTerminate);

            t.Elapsed += new System.Timers.ElapsedEventHandler(ConnectToServer);
        }

        /// <summary>
        /// Static, so all instances share it. A System.Timers.Timer repeats by default, so once
        /// started it raises Elapsed every 5000 ms on a thread-pool thread until Stop is called.
        /// </summary>
        private static System.Timers.Timer t = new System.Timers.Timer(5000);

        #endregion


        #region Methods


        /// <summary>
        /// Only stores the target and starts the timer; the first search begins when the timer
        /// first elapses. Called at 0 s, it searches at 5 s, then 10 s, 15 s and so on, until
        /// OnFindHost stops the timer.
        /// </summary>
        public void TryToConnect(String hostIP, String userName)
        {
            this.userName = userName;
            this.hostIP = hostIP;

            t.Start();
        }


        public void ConnectToServer(Object o, System.Timers.ElapsedEventArgs a)
        {
            // A tick that arrives after a host has been found does nothing.
            if (!connected)
            {
                deviceAddress.ServiceProvider = Address.ServiceProviderTcpIp;


                Address hostAddress = new Address();
                hostAddress.ServiceProvider = Address.ServiceProviderTcpIp;
                // The host is addressed by the given host text plus the shared data port, so the
                // search is aimed at that one machine.
                hostAddress.AddComponent(Address.KeyHostname, hostIP);
                hostAddress.AddComponent(Address.KeyPort, SharedCode.DataPort);


                PlayerInformation playerInformation = new PlayerInformation();
                playerInformation.Name = userName;

                // Sync makes this call finish before it returns, so the player name is set before
                // FindHosts and before any later Connect.
                connection.SetClientInformation(playerInformation, SyncFlags.Sync);


                ApplicationDescription appDesc = new ApplicationDescription();
                // Only sessions whose application GUID matches SharedCode.ApplicationGuid answer
                // the search.
                appDesc.GuidApplication = SharedCode.ApplicationGuid;

                try
                {
                    // FindHosts returns without waiting for answers; each host that answers
                    // arrives later through OnFindHost.
                    connection.FindHosts(appDesc, hostAddress, deviceAddress, null, 0, 0, 0, 0);
                    AddText("Looking for sessions.");
                }
                catch
                {
                    // A failed search start is only reported; the timer keeps running, so the next
                    // tick tries again.
                    AddText("Enumeration of sessions has failed.");
                }
            }
        }

        /// <summary>
        /// Host responses can keep arriving while a search runs, and timer ticks can overlap.
        /// Checking and setting connected inside lock(this) lets only the first response lead to
        /// Connect.
        /// </summary>
        private void OnFindHost(object sender, FindHostResponseEventArgs e)
        {
            AddText("onfindhost");

            string message;

            // find the first session, connect to it and then stop with the enumeration
            lock (this)
            {
                if (connected)
                {
                    return;
                }

                // Stopping the timer before connecting keeps new searches from starting during the
                // connect attempt.
                t.Stop();

                // Set before the connect result is known; OnConnectComplete resets it if the
                // attempt fails.
                connected = true;

                message = String.Format("Found session ({0}), trying to connect.", e.Message.ApplicationDescription.SessionName);
                ((Client)sender).Connect(e.Message.ApplicationDescription, e.Message.AddressSender, e.Message.AddressDevice, null, ConnectFlags.OkToQueryForAddressing);
            }
        }

        /// <summary>
        /// Receives the outcome of the Connect started in OnFindHost.
        /// </summary>
        private void OnConnectComplete(Object sender, ConnectCompleteEventArgs e)
        {
            AddText("onconncomplete");

            if (e.Message.ResultCode == ResultCode.Success)
            {
                // connected was already set in OnFindHost; success simply keeps it true.
                connected = true;
            }
            else
            {
                // The search goes on, so the trainee joins once the host answers.
                connected = false;
                t.Start();
            }
        }

        /// <summary>
        /// Each packet carries one string holding an XML document laid out as
        /// &lt;message&gt;&lt;messagetype&gt;Name&lt;/messagetype&gt;, followed by the fields of
        /// that type in a fixed order. The text is turned back into UTF-8 bytes so that XmlReader
        /// can parse it from a stream. ReadStartElement throws XmlException when an element name or
        /// order differs, and Enum.Parse throws for an unknown type name; this handler catches
        /// neither.
        /// </summary>
        private void OnDataReceive(object sender, ReceiveEventArgs e)
        {
            String messageString = e.Message.ReceiveData.ReadString();

            MemoryStream streamer = new MemoryStream(Encoding.UTF8.GetBytes(messageString));

            String typeOfMessage = String.Empty;

            streamer.Seek(0, SeekOrigin.Begin);

            XmlReader stream = XmlReader.Create(streamer);

            // Read places the reader on the first node. ReadStartElement then moves past the XML
            // declaration and the indenting whitespace to reach the message element.
            stream.Read();

            stream.ReadStartElement("message");

            stream.ReadStartElement("messagetype");
            typeOfMessage = stream.ReadString();
            stream.ReadEndElement();

            // The messagetype text must match a NetworkMessages member name exactly, including
            // letter case. A type with no case below, or with an empty case, is parsed and then
            // ignored.
            switch ((NetworkMessages)Enum.Parse(typeof(NetworkMessages), typeOfMessage))
            {
                // Only the player ID is read; the rest of the document is never read because the
                // reader is dropped after the switch.
                case NetworkMessages.DisconnectFromServer:
                    {
                        stream.ReadStartElement("playerID");
                        int ID = stream.ReadString().ToInt();

                        engine.ClientDisconnected(ID);
                        break;
                    }

                case NetworkMessages.ClientConnectionLost:
                    {
                        stream.ReadStartElement("playerID");
                        int ID = stream.ReadString().ToInt();

                        engine.ClientConnectionLost(ID);
                        break;
                    }

                // Layout: clientsnumber, then that many groups of playerID, playername, playerrole
                // and playerisready, in that order. With clientsnumber 2, the loop reads two
                // groups and calls ClientConnected twice, each time with all four values.
                case NetworkMessages.ConnectedClientsInfo:
                    {
                        // client number

                        stream.ReadStartElement("clientsnumber");
                        int clientsNumber = stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        //client name, role, right stance
                        for (int i = 0; i < clientsNumber; i++)
                        {
                            //player id
                            stream.ReadStartElement("playerID");
                            int ID = stream.ReadString().ToInt();
                            stream.ReadEndElement();

                            //player name
                            stream.ReadStartElement("playername");
                            String name = stream.ReadString();
                            stream.ReadEndElement();

                            //player role
                            stream.ReadStartElement("playerrole");
                            UserTypes userType = Functions.ParseUserTypesRole(stream.ReadString());
                            stream.ReadEndElement();

                            //player state
                            stream.ReadStartElement("playerisready");
                            // Boolean.Parse accepts True or False in any letter case and throws
                            // FormatException on any other text.
                            Boolean isReady = Boolean.Parse(stream.ReadString());
                            stream.ReadEndElement();

                            Console.Out.WriteLine(ID + " " + name);
                            engine.ClientConnected(ID, name, userType, isReady);
                        }

                        break;
                    }

                // The engine is told first, then a warning is logged.
                case NetworkMessages.ServerFull:
                    {
                        engine.ConnectionRefusedDueToPlayerLimit();
                        this.LogWarning("server is full: connection refused");
                        break;
                    }

                case NetworkMessages.StartSimulation:
                    {
                        this.LogSuccess("Start simulation");
                        engine.StartSimulation();
                        break;
                    }

                case NetworkMessages.EndOfSimulation:
                    {
                        break;
                    }

                case NetworkMessages.PauseSimulation:
                    {
                        break;
                    }

                case NetworkMessages.Ready:
                    {
                        stream.ReadStartElement("playerID");
                        int ID = stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        // Only the exact text True marks the player as ready; any other value,
                        // lowercase true included, is passed on as not ready.
                        stream.ReadStartElement("IsReady");
                        String isReady = stream.ReadString();
                        if (isReady.Equals("True"))
                             engine.ClientReadyStateChanged(ID, true);
                        else
                             engine.ClientReadyStateChanged(ID, false);

                        stream.ReadEndElement();
                        break;
                    }

                case NetworkMessages.ResumeSimulation:
                    {
                        break;
                    }

                // Both message types share one layout: playerID, then Position and Direction, each
                // with X, Y and Z children in that order.
                case NetworkMessages.ChangePosition:
                case NetworkMessages.ChangePosition2:
                    {
                        // read: id; position; direction
                        Vector position = new Vector();
                        Vector direction = new Vector();
                        int ID = 0;

                        stream.ReadStartElement("playerID");
                        ID = stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        stream.ReadStartElement("Position");
                        // pos_x
                        stream.ReadStartElement("X");
                        position.X = stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        //pos_y
                        stream.ReadStartElement("Y");
                        position.Y = stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        //pos_z
                        stream.ReadStartElement("Z");
                        position.Z = stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        stream.ReadEndElement();


                        stream.ReadStartElement("Direction");
                        // dir_x
                        stream.ReadStartElement("X");
                        // Direction components pass through float and keep only single precision;
                        // position components are stored as read.
                        direction.X = (float)stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        //dir_y
                        stream.ReadStartElement("Y");
                        direction.Y = (float)stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        //dir_z
                        stream.ReadStartElement("Z");
                        direction.Z = (float)stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        stream.ReadEndElement();

                        engine.ObjectPositionChanged(ID, position, direction);
                        break;
                    }

                // The state arrives as its integer value, the form SendChangeObjectState writes. A
                // number with no named ObjectStates member still casts without error.
                case NetworkMessages.ChangeObjectState2:
                case NetworkMessages.ChangeObjectState:
                    {
                        //object id
                        stream.ReadStartElement("objectID");
                        int objeID = stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        stream.ReadStartElement("newstate");
                        ObjectStates newState = (ObjectStates)stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        engine.ObjectStateChanged(objeID, newState);

                        break;
                    }

                // Here Name comes before ID, and the element is named ID rather than playerID.
                // Only the name and the ID reach the engine.
                case NetworkMessages.NewPlayerConnectedToServer:
                    {
                        // player name
                        stream.ReadStartElement("Name");
                        String name = stream.ReadString();
                        stream.ReadEndElement();

                        // player id
                        stream.ReadStartElement("ID");
                        int ID = stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        engine.ClientConnected(ID, name);
                        break;
                    }

                case NetworkMessages.ChangeRoleOfPlayer:
                    {
                        //player id
                        stream.ReadStartElement("ID");
                        int ID = stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        stream.ReadStartElement("Role");
                        String role = stream.ReadString();
                        stream.ReadEndElement();

                        UserTypes newType;

                        // Role names are matched exactly, including letter case.
                        switch (role)
                        {
                            case "Fireman":
                                {
                                    newType = UserTypes.Fireman;
                                    break;
                                }

                            case "Bomberman":
                                {
                                    newType = UserTypes.Bomberman;
                                    break;
                                }

                            case "Policeman":
                                {
                                    newType = UserTypes.Policeman;
                                    break;
                                }

                            default:
                                {
                                    // An unknown role is logged and still passed to the engine as
                                    // Undefined.
                                    newType = UserTypes.Undefined;
                                    this.LogError("undefined or unexcepted user type");
                                    break;
                                }
                        }

                        engine.ClientRoleChanged(ID, newType);

                        break;
                    }




                // Layout: fireID, then Position with X, Y and Z, then fireRatio as the integer
                // value of a CustomObject.FireRatios member.
                case NetworkMessages.AddFire:
                    {

                        Vector fire_pos = new Vector();
                        stream.ReadStartElement("fireID");
                        int fire_id = stream.ReadString().ToInt();
                        stream.ReadEndElement();
                        stream.ReadStartElement("Position");

                        stream.ReadStartElement("X");

                        fire_pos.X = stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        stream.ReadStartElement("Y");

                        fire_pos.Y = stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        stream.ReadStartElement("Z");

                        fire_pos.Z = stream.ReadString().ToDouble();
                        stream.ReadEndElement();

                        stream.ReadEndElement();

                        stream.ReadStartElement("fireRatio");
                        // As with other enum fields here, an integer with no named member still
                        // casts without error.
                        CustomObject.FireRatios fireRatio = (CustomObject.FireRatios)stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        engine.AddFire2(fire_id, fire_pos, fireRatio);
                        break;
                    }

                // Elements come in the order SendSquadOrder writes them: userType, order, objeID,
                // with the first two as enum integers.
                case NetworkMessages.SquadOrder:
                    {
                        // get 3 input params: user type, order and object id

                        stream.ReadStartElement("userType");
                        UserTypes userType = (UserTypes)stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        stream.ReadStartElement("order");
                        AbstractSquad.SquadOrders order = (AbstractSquad.SquadOrders)stream.ReadString().ToInt();
                        stream.ReadEndElement();

                        stream.ReadStartElement("objeID");
                        // int.Parse throws FormatException on text that is not a number.
                        int objeID = int.Parse(stream.ReadString());
                        stream.ReadEndElement();

                        engine.SquadOrderedTo(userType, objeID, order);

                        break;
                    }

            }
        }

        #region Sender Methods

        /// <summary>
        /// Every Send method builds the XML in memory with an indenting XmlWriter, reads it back as
        /// a string and writes that string into one NetworkPacket, the form OnDataReceive expects.
        /// Position updates are sent without SendFlags.Guaranteed, unlike the other messages. This
        /// method also turns ConnectionLostException into engine.ConnectionLost.
        /// </summary>
        public void SendChangePosition(int ID, Vector v1, Vector v2)
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");

                stream.WriteElementString("messagetype", "ChangePosition");
                stream.WriteElementString("playerID", ID.ToStr());

                stream.WriteStartElement("Position");
                stream.WriteElementString("X", v1.X.ToStr());
                stream.WriteElementString("Y", v1.Y.ToStr());
                stream.WriteElementString("Z", v1.Z.ToStr());
                stream.WriteEndElement();

                stream.WriteStartElement("Direction");
                stream.WriteElementString("X", v2.X.ToStr());
                stream.WriteElementString("Y", v2.Y.ToStr());
                stream.WriteElementString("Z", v2.Z.ToStr());
                stream.WriteEndElement();

                stream.WriteEndElement();

                // Flush pushes the writer's buffered output into the MemoryStream, and the seek
                // rewinds the stream to the start. Without both, the reader would begin at the end
                // and get less than the full text.
                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String final = reader.ReadToEnd();

                sendData.Write(final);

                try
                {
                    connection.Send(sendData, 0, SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    engine.ConnectionLost();
                }
                catch (ConnectionLostException)
                {
                    engine.ConnectionLost();
                }
            }
        }

        /// <summary>
        /// Sends only the messagetype Pause and this client's ID, taken from engine.SelfID.
        /// </summary>
        public void SendPause()
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");

                stream.WriteElementString("messagetype", "Pause");

                int ID = engine.SelfID;
                stream.WriteElementString("playerID", ID.ToStr());

                stream.WriteEndElement();

                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String str = reader.ReadToEnd();

                sendData.Write(str);

                try
                {
                    // Guaranteed delivery, without ordering against other messages.
                    connection.Send(sendData, 0, SendFlags.Guaranteed | SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    // Only NoConnectionException is mapped to ConnectionLost here; any other
                    // exception from Send reaches the caller.
                    engine.ConnectionLost();
                }
            }
        }

        /// <summary>
        /// Same layout as SendPause, with messagetype Resume.
        /// </summary>
        public void SendResume()
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");
                stream.WriteElementString("messagetype", "Resume");
                int ID = engine.SelfID;
                stream.WriteElementString("playerID", ID.ToStr());
                stream.WriteEndElement();

                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String str = reader.ReadToEnd();

                sendData.Write(str);

                try
                {
                    connection.Send(sendData, 0, SendFlags.Guaranteed | SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    engine.ConnectionLost();
                }
            }
        }

        /// <summary>
        /// OnDataReceive's Ready case reads this same layout: playerID, then IsReady, and it treats
        /// the player as ready only when the text is exactly True.
        /// </summary>
        public void SendReady(Boolean b_ready)
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");

                stream.WriteElementString("messagetype", "Ready");

                int ID = engine.SelfID;
                stream.WriteElementString("playerID", ID.ToStr());

                stream.WriteElementString("IsReady", b_ready.ToStr());

                stream.WriteEndElement();

                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String str = reader.ReadToEnd();

                sendData.Write(str);

                try
                {
                    connection.Send(sendData, 0, SendFlags.Guaranteed | SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    engine.ConnectionLost();
                }
            }

        }

        /// <summary>
        /// Announces this client's ID under DisconnectFromServer, the layout that OnDataReceive's
        /// DisconnectFromServer case reads. The DirectPlay connection itself is left open.
        /// </summary>
        public void SendDisconnect()
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");

                stream.WriteElementString("messagetype", "DisconnectFromServer");


                int ID = engine.SelfID;
                stream.WriteElementString("playerID", ID.ToStr());

                stream.WriteEndElement();

                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String str = reader.ReadToEnd();

                sendData.Write(str);

                try
                {
                    connection.Send(sendData, 0, SendFlags.Guaranteed | SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    engine.ConnectionLost();
                }
            }
        }

        /// <summary>
        /// The state goes out as its integer: a state with value 3 is written as 3, and
        /// OnDataReceive casts 3 back to ObjectStates.
        /// </summary>
        public void SendChangeObjectState(int objeID, ObjectStates state)
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");
                stream.WriteElementString("messagetype", "ChangeObjectState");
                stream.WriteElementString("objectID", objeID.ToStr());
                stream.WriteElementString("newstate", ((int)state).ToStr());
                stream.WriteEndElement();

                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String final = reader.ReadToEnd();

                sendData.Write(final);

                try
                {
                    connection.Send(sendData, 0, SendFlags.Guaranteed | SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    engine.ConnectionLost();
                }
            }
        }

        #endregion

        #region General Disconnect Methods


        /// <summary>
        /// Cancels any pending search or connect before telling the engine. connection is kept
        /// here, so Dispose can still release it.
        /// </summary>
        void OnSessionTerminate(object sender, SessionTerminatedEventArgs e)
        {
            connection.CancelAsyncOperation(CancelFlags.AllOperations);
            engine.ConnectionLost();
        }

        private void OnDisconnect2()
        {
            connection.CancelAsyncOperation(CancelFlags.AllOperations);
            connection.Dispose();
            connection = null;

            engine.ConnectionLost();
        }

        private void OnDisconnect()
        {
            AddText("Session terminated.");

            if (connection != null)
            {
                connection.CancelAsyncOperation(CancelFlags.AllOperations);
                connection.Dispose();
                connection = null;
            }
        }

        #endregion

        private void AddText(string text)
        {
        }

        /// <summary>
        /// Writes userType, order and objeID as integers, in the order that OnDataReceive's
        /// SquadOrder case reads them.
        /// </summary>
        public void SendSquadOrder(UserTypes userType, int objeID, AbstractSquad.SquadOrders order)
        {
            MemoryStream streamer = new MemoryStream();
            NetworkPacket sendData = new NetworkPacket();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");

            using (XmlWriter stream = XmlWriter.Create(streamer, settings))
            {
                stream.WriteStartElement("message");
                stream.WriteElementString("messagetype", "SquadOrder2");
                stream.WriteElementString("userType", ((int)userType).ToStr());
                stream.WriteElementString("order", ((int)order).ToStr());
                stream.WriteElementString("objeID", objeID.ToStr());
                stream.WriteEndElement();

                stream.Flush();

                streamer.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(streamer);

                String final = reader.ReadToEnd();

                sendData.Write(final);

                try
                {
                    connection.Send(sendData, 0, SendFlags.Guaranteed | SendFlags.NonSequential);
                }
                catch (NoConnectionException)
                {
                    engine.ConnectionLost();
                }
            }
        }

        #endregion
    }
}
