/*
 * Hosts a DirectPlay client/server session over TCP/IP and passes game messages between the engine
 * and the connected clients. Every message is a small XML document: a root message element whose
 * first child, messagetype, names a NetworkMessages value. Outgoing messages are built in a
 * MemoryStream, read back as a string and written into a NetworkPacket. DirectPlay events drive
 * the inbound path: OnPlayerCreated admits or refuses a player, OnPlayerDestroyed removes one, and
 * OnDataReceive parses each packet, relays some to all players and reports their content to the
 * engine through IHostNetwork. The engine calls the public Send methods to push simulation, pause,
 * position, state, fire and squad events out, while connectedclientsID holds the admitted ids in
 * arrival order.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.DirectX.DirectPlay;
using Rescue.Engine;
using Rescue.Engine.Characters.Squads;
using static Rescue.Engine.CustomObject;

namespace Rescue.Network
{
    /// <summary>
    /// Each instance hosts one session from its constructor onward; every Send method uses that
    /// session's connection, and the engine passed in receives every decoded client event.
    /// </summary>
    public class CustomServer
    {
        private delegate void AddTextCallback(string text);

        /// <summary>
        /// Receives every decoded client event and supplies the player names and lobby properties
        /// that SendConnectedClientsInfo writes out.
        /// </summary>
        private IHostNetwork engine;
        /// <summary>
        /// Created in the constructor and used by every send; DirectPlay raises its Receive,
        /// PlayerCreated and PlayerDestroyed events on this object.
        /// </summary>
        private Server connection = null;
        /// <summary>
        /// Ids of admitted clients in admission order. OnPlayerCreated appends, OnPlayerDestroyed
        /// and RemoveClient remove only from the first three slots, and SendConnectedClientsInfo
        /// reads it by index, so its entries must stay in step with connection.Players.
        /// </summary>
        private List<int> connectedclientsID = new List<int>();

        
        /// <summary>
        /// Subscribes the three handlers before hosting so no event from the new session is missed,
        /// opens the session on SharedCode.DataPort, and returns through hostsIP the hostname
        /// component of the first local address DirectPlay reports.
        /// </summary>
        public CustomServer(IHostNetwork engine, out string hostsIP)
        {
            this.engine = engine;
            connection = new Server();
            connection.Receive += new ReceiveEventHandler(OnDataReceive);
            connection.PlayerCreated += new PlayerCreatedEventHandler(OnPlayerCreated);
            connection.PlayerDestroyed += new PlayerDestroyedEventHandler(OnPlayerDestroyed);
            Address address = new Address();
            address.ServiceProvider = Address.ServiceProviderTcpIp;
            address.AddComponent(Address.KeyPort, SharedCode.DataPort);
            ApplicationDescription ad = new ApplicationDescription();
            ad.SessionName = "Incredibles Session";
            ad.GuidApplication = SharedCode.ApplicationGuid;
            // ClientServer makes this process the central host that clients connect to, rather
            // than one peer among many.
            ad.Flags = SessionFlags.ClientServer | SessionFlags.NoDpnServer;
            try 
            {
                connection.Host(ad, address); //open the game for connections
            } 
            catch (System.Exception) 
            {
                // A failed Host is only logged; construction does not stop here and goes on to
                // query local addresses so that hostsIP is still assigned.
                this.LogError("Hosting this session has failed.");
            }
            // Only the first returned address is used; on a machine with several adapters the
            // others are ignored.
            Address[] hostsAddresses = connection.GetLocalHostAddresses(LocalAddressFlags.None);
            hostsIP = hostsAddresses[0].GetComponentString("hostname");            
        }


        /// <summary>
        /// Admits or refuses each new player by the size of connection.Players once the player is
        /// in it. At a count of 1 nothing happens, at 5 the new player is refused, and at 2, 3 or 4
        /// it is admitted. For example, the player that brings the count to 5 gets a ServerFull
        /// message, its name goes to the engine, and it is then destroyed.
        /// </summary>
        public void OnPlayerCreated(object sender, PlayerCreatedEventArgs e)
        {
            if (connection.Players.Count != 1)
            {
                if(connection.Players.Count == 5)
                {
                    // Order matters: ServerFull and the GetClientInformation name lookup both need
                    // the player to still exist, so DestroyClient comes last.
                    SendServerFull(e.Message.PlayerID);
                    engine.PlayerRefusedDueToPlayerLimit(connection.GetClientInformation(e.Message.PlayerID).Name);
                    connection.DestroyClient(e.Message.PlayerID, null);
                }
                else
                {
                    // The id is stored before the broadcasts so that SendConnectedClientsInfo,
                    // which reads connectedclientsID by index, already includes the new client.
                    connectedclientsID.Add(e.Message.PlayerID);
                    engine.ClientConnected2(e.Message.PlayerID, connection.GetClientInformation(e.Message.PlayerID).Name);
                    // The new player's name and id go to every player first; the roster then goes
                    // to the new client alone.
                    SendNewPlayerToClients(connection.GetClientInformation(e.Message.PlayerID).Name, e.Message.PlayerID);
                    SendConnectedClientsInfo(e.Message.PlayerID);
                }

                
            }
          
        }



        /// <summary>
        /// Builds a NewPlayerConnectedToServer message with Name and ID and sends it guaranteed to
        /// id 0, the address the other senders here mark as send to all.
        /// </summary>
        private void SendNewPlayerToClients(string name, int id)
        {
            // This keeps the information that will be sent
            MemoryStream sendingStream = new MemoryStream();
            // This is the actual object that contains the byte array
            NetworkPacket dataPacket = new NetworkPacket();
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "NewPlayerConnectedToServer");
                writer.WriteElementString("Name", name);
                writer.WriteElementString("ID", id.ToStr());
                writer.WriteEndElement();
                // Flush pushes the writer's buffered text into sendingStream; without it the
                // stream could still be empty or partial when read back.
                writer.Flush();
                // Writing leaves the stream position at its end, so it is rewound before the
                // StreamReader reads the whole document into one string.
                sendingStream.Seek(0,SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket.Write(message);
                // NoLoopback keeps the host from receiving its own broadcast.
                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
                this.LogSuccess("new client data sent");                
            }
           
        }
        
        /// <summary>
        /// Looks for the id only in the first three slots of connectedclientsID. A listed id is
        /// removed, the remaining players are told with ClientConnectionLost, and the engine gets
        /// ClientConnectionLost2. An unlisted id, such as one RemoveClient already took out after a
        /// DisconnectFromServer or a player refused at the limit, only reaches
        /// engine.ClientDisconnected2.
        /// </summary>
        public void OnPlayerDestroyed(object sender, PlayerDestroyedEventArgs e)
        {
            // The Count guards keep every index check inside the list; with two entries, for
            // example, slot 2 is never read.
            if (connectedclientsID.Count > 0 && connectedclientsID[0] == e.Message.PlayerID)
                connectedclientsID.RemoveAt(0);
            else 
                if (connectedclientsID.Count > 1 && connectedclientsID[1] == e.Message.PlayerID)
                    connectedclientsID.RemoveAt(1);
                else if (connectedclientsID.Count > 2 && connectedclientsID[2] == e.Message.PlayerID)
                    connectedclientsID.RemoveAt(2);
                else
                {
                    // Unlisted ids end here, so no ClientConnectionLost is broadcast for them.
                    engine.ClientDisconnected2(e.Message.PlayerID);
                    return;
                }

            // Only listed ids get here: the other players are told first, then the engine.
            SendClientConnectionLost(e.Message.PlayerID);
            engine.ClientConnectionLost2(e.Message.PlayerID);
        }


        /// <summary>
        /// Decodes one received packet. The XmlReader must meet the elements in exactly the order
        /// the sender wrote them, because ReadStartElement throws on any other name. Any exception,
        /// including an unknown messagetype, ends in the catch block. A message that fails partway
        /// keeps whatever was already done, such as a relay sent before parsing, and skips the
        /// rest.
        /// </summary>
        public void OnDataReceive(object sender, ReceiveEventArgs e)
        {
            try
            {
                string mess = e.Message.ReceiveData.ReadString();
                // The string read from the packet is turned back into UTF-8 bytes so that
                // XmlReader can read it as a stream; the relays below send mess itself, not these
                // bytes.
                MemoryStream sendingStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(mess));
                NetworkPacket dataPacket = new NetworkPacket();
                string parsedMess = string.Empty;

                sendingStream.Seek(0, SeekOrigin.Begin);
                XmlReader reader = XmlReader.Create(sendingStream);
                // Read moves to the first node, such as the XML declaration XmlWriter adds by
                // default; ReadStartElement then moves on to the message element and consumes it.
                reader.Read();
                reader.ReadStartElement("message");
                reader.ReadStartElement("messagetype");
                parsedMess = reader.ReadString();
                reader.ReadEndElement();

                // Enum.Parse matches the messagetype text to a NetworkMessages member name
                // case-sensitively; text that names no member throws and is handled by the catch.
                switch ((NetworkMessages)System.Enum.Parse(typeof(NetworkMessages), parsedMess))
                {
                    // The raw text is relayed to all players before the client is removed, so the
                    // others see the disconnect. RemoveClient then drops the id, which sends any
                    // later PlayerDestroyed event for it down the ClientDisconnected2 path.
                    case NetworkMessages.DisconnectFromServer:
                        dataPacket = new NetworkPacket();
                        dataPacket.Write(mess);
                        connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
                        RemoveClient(e.Message.SenderID);
                        break;

                    case NetworkMessages.Pause:
                        break;

                    case NetworkMessages.Resume:
                        break;

                    // The message is relayed unchanged first, then parsed. The playerID element is
                    // read only to move past it; the sender's DirectPlay id is reported instead.
                    case NetworkMessages.Ready:
                        dataPacket = new NetworkPacket();
                        dataPacket.Write(mess);
                        connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback); 
               
                        reader.ReadStartElement("playerID");
                        reader.ReadString();
                        reader.ReadEndElement();
                        reader.ReadStartElement("IsReady");
                        string isReady = reader.ReadString();
                        // Only the exact text True counts as ready; true, 1 or any other value is
                        // reported as not ready.
                        if(isReady.Equals("True"))
                            engine.PlayerReadyStateChanged(e.Message.SenderID,true);
                        else
                            engine.PlayerReadyStateChanged(e.Message.SenderID,false);

                        reader.ReadEndElement();
                        break;

                    // The message is relayed first, then decoded in this order: playerID, then
                    // Position X, Y, Z, then Direction X, Y, Z. Each element is closed before the
                    // next one opens.
                    case NetworkMessages.ChangePosition:
                        dataPacket = new NetworkPacket();
                        dataPacket.Write(mess);
                        connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
                    
                        Vector position = new Vector();
                        Vector direction = new Vector();

                        reader.ReadStartElement("playerID");
                        int ID = reader.ReadString().ToInt();
                        reader.ReadEndElement();
                        reader.ReadStartElement("Position");
                        reader.ReadStartElement("X");
                        position.X = reader.ReadString().ToDouble();
                        reader.ReadEndElement();
                        reader.ReadStartElement("Y");
                        position.Y = reader.ReadString().ToDouble();
                        reader.ReadEndElement();
                        reader.ReadStartElement("Z");
                        position.Z = reader.ReadString().ToDouble();
                        reader.ReadEndElement();
                        // Closes Position; Direction must follow it directly.
                        reader.ReadEndElement();
                        reader.ReadStartElement("Direction");
                        reader.ReadStartElement("X");
                        direction.X = reader.ReadString().ToDouble();
                        reader.ReadEndElement();
                        reader.ReadStartElement("Y");
                        direction.Y = reader.ReadString().ToDouble();
                        reader.ReadEndElement();
                        reader.ReadStartElement("Z");
                        direction.Z = reader.ReadString().ToDouble();
                        reader.ReadEndElement();
                        reader.ReadEndElement();

                        // The engine receives the id written in the message, which need not be the
                        // sender's own DirectPlay id.
                        engine.ObjectPositionAndRotationChanged(ID,position,direction);
                        break;

                    case NetworkMessages.ChangeRoleOfPlayer:
                    
                        reader.ReadStartElement("ID");
                        int id = reader.ReadString().ToInt();
                        reader.ReadEndElement();
                        reader.ReadStartElement("Role");
                        reader.ReadString();
                        reader.ReadEndElement();

                        break;

                    // The message is relayed, then objectID and newstate are read in that order.
                    case NetworkMessages.ChangeObjectState:
                        dataPacket = new NetworkPacket();
                        dataPacket.Write(mess);
                        connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
                    
                        reader.ReadStartElement("objectID");
                        int objectID = reader.ReadString().ToInt();
                        reader.ReadEndElement();
                        reader.ReadStartElement("newstate");
                        // newstate is an integer cast straight to ObjectStates. A C# enum cast
                        // accepts numbers that have no named member without throwing, so such
                        // values reach the engine unchanged.
                        ObjectStates state = (ObjectStates)reader.ReadString().ToInt();
                        reader.ReadEndElement();

                        engine.ObjectStateChanged2(objectID, state);

                        break;

                    // This message is not relayed; only the engine is told. The fields are read as
                    // userType, order, objeID, the same order in which SendSquadOrder writes them.
                    case NetworkMessages.SquadOrder2:
                        reader.ReadStartElement("userType");
                        UserTypes userType = (UserTypes)reader.ReadString().ToInt();
                        reader.ReadEndElement();
                        reader.ReadStartElement("order");
                        AbstractSquad.SquadOrders order = (AbstractSquad.SquadOrders)reader.ReadString().ToInt();
                        reader.ReadEndElement();
                        reader.ReadStartElement("objeID");
                        // int.Parse throws FormatException on non-numeric text, and the catch
                        // turns that into a warning.
                        objectID = int.Parse(reader.ReadString());
                        reader.ReadEndElement();
                        engine.SquadOrderedTo2(userType, objectID, order);
                        break;

                    case NetworkMessages.ChangePosition2:
                        break;
    

                    case NetworkMessages.ChangeState:
                        break;

                    case NetworkMessages.GiveOrder:
                        break;

                    case NetworkMessages.AddFire:
                        break;

                    case NetworkMessages.SquadOrder:
                        break;

                }
            }
            catch (System.Exception exception)
            {
                // A message that this host cannot read is dropped, and the session goes on.
                this.LogWarning("unreadable message: " + exception.Message);
            }
        }

        /// <summary>
        /// Sends the roster only to clientID, and only when connection.Players holds at least 3
        /// players, so the client admitted at a count of 2 gets none. For each index below Count
        /// minus 1 it writes playerID, playername, playerrole and playerisready. connectedclientsID
        /// must therefore hold at least that many ids or the indexing throws. With Count 4, for
        /// example, it writes entries for slots 0, 1 and 2.
        /// </summary>
        public void SendConnectedClientsInfo(int clientID)
        {
            if( connection.Players.Count >= 3)
            {
                string name;
                UserTypes role;
                bool ready;

                NetworkPacket dataPacket;
                MemoryStream sendingStream = new MemoryStream();

                XmlWriterSettings xmlsettings = new XmlWriterSettings();
                xmlsettings.Indent = true;
                xmlsettings.IndentChars = "    ";
                using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
                {
                    writer.WriteStartElement("message");
                    writer.WriteElementString("messagetype", "ConnectedClientsInfo");

                    writer.WriteElementString("clientsnumber", (connection.Players.Count - 2).ToStr());

                    for (int i = 0; i < connection.Players.Count - 1; i++ )
                    {
                        name = engine.GetPlayerName(connectedclientsID[i]);
                        // Role and ready come from the engine through out parameters, not from
                        // DirectPlay's player information.
                        engine.GetClientLobbyProperties(connectedclientsID[i], out role, out ready);
                        
                        writer.WriteElementString("playerID", connectedclientsID[i].ToStr());
                        writer.WriteElementString("playername", name);
                        writer.WriteElementString("playerrole", role.ToStr());
                        writer.WriteElementString("playerisready", ready.ToStr());
                    }
                    writer.WriteEndElement();
                    writer.Flush();
                    // Move the StreamReader to the beginningd
                    sendingStream.Seek(0, SeekOrigin.Begin);
                    StreamReader reader = new StreamReader(sendingStream);
                    string message = reader.ReadToEnd();
                    dataPacket = new NetworkPacket();
                    dataPacket.Write(message);

                    // Addressed to clientID alone rather than to id 0.
                    connection.SendTo(clientID, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
                }
                
            }
        }

        /// <summary>
        /// Broadcasts a guaranteed StartSimulation message that carries only its messagetype; the
        /// end, pause and resume senders below follow the same pattern with their own type names.
        /// </summary>
        public void SendStartSimulation()
        {
            NetworkPacket dataPacket;
            MemoryStream sendingStream = new MemoryStream();

            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "StartSimulation");
                writer.WriteEndElement();
                writer.Flush();
                // Move the StreamReader to the beginningd
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket = new NetworkPacket();
                dataPacket.Write(message);

                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
            }
        }

        /// <summary>
        /// Broadcasts EndOfSimulation with no other fields.
        /// </summary>
        public void SendEndOfSimulation()
        {
            NetworkPacket dataPacket;
            MemoryStream sendingStream = new MemoryStream();

            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "EndOfSimulation");
                writer.WriteEndElement();
                writer.Flush();
                // Move the StreamReader to the beginningd
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket = new NetworkPacket();
                dataPacket.Write(message);

                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
            }
        }

        /// <summary>
        /// The type name written is PauseSimulation, not Pause, so a receiver has to match that
        /// exact text.
        /// </summary>
        public void SendPauseGame()
        {
            NetworkPacket dataPacket;
            MemoryStream sendingStream = new MemoryStream();

            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "PauseSimulation");
                writer.WriteEndElement();
                writer.Flush();
                // Move the StreamReader to the beginningd
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket = new NetworkPacket();
                dataPacket.Write(message);

                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
            }
        }
       
        /// <summary>
        /// Writes ResumeSimulation as the type name; it pairs with SendPauseGame.
        /// </summary>
        public void SendResumeGame()
        {
            NetworkPacket dataPacket;
            MemoryStream sendingStream = new MemoryStream();

            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "ResumeSimulation");
                writer.WriteEndElement();
                writer.Flush();
                // Move the StreamReader to the beginningd
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket = new NetworkPacket();
                dataPacket.Write(message);

                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
            }
        }

        /// <summary>
        /// Looks for clientID in slots 0, 1 and 2 in that order, removes the first match, then
        /// destroys the client in DirectPlay. Unlike OnPlayerDestroyed it reads these slots without
        /// Count checks, so the list must be long enough for every slot the search reaches.
        /// </summary>
        public void RemoveClient(int clientID)
        {
            if (connectedclientsID[0] == clientID)
                connectedclientsID.RemoveAt(0);
            else if (connectedclientsID[1] == clientID)
                connectedclientsID.RemoveAt(1);
                else if (connectedclientsID[2] == clientID)
                    connectedclientsID.RemoveAt(2);

             connection.DestroyClient(clientID, null);
        }

        /// <summary>
        /// Broadcasts ClientConnectionLost with the lost player's id; OnPlayerDestroyed calls it
        /// only for ids that were still in connectedclientsID.
        /// </summary>
        public void SendClientConnectionLost(int clientID)
        {
            NetworkPacket dataPacket;
            MemoryStream sendingStream = new MemoryStream();

            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "ClientConnectionLost");
                writer.WriteElementString("playerID",clientID.ToStr());
                writer.WriteEndElement();
                writer.Flush();
                // Move the StreamReader to the beginningd
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket = new NetworkPacket();
                dataPacket.Write(message);

                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
            }
        }

        /// <summary>
        /// Writes the same playerID, Position and Direction layout that the ChangePosition case
        /// parses, with rotation stored under Direction, but labels the message ChangePosition2.
        /// This is the only send that leaves out SendFlags.Guaranteed, so DirectPlay may drop these
        /// updates instead of retrying them.
        /// </summary>
        public void SendChangePosition2(int ID, Vector position, Vector rotation)
        {
            // This keeps the information that will be sent
            MemoryStream sendingStream = new MemoryStream();
            // This is the actual object that contains the byte array
            NetworkPacket dataPacket = new NetworkPacket();
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "ChangePosition2");
                writer.WriteElementString("playerID", ID.ToStr());
                writer.WriteStartElement("Position");
                writer.WriteElementString("X", position.X.ToStr());
                writer.WriteElementString("Y", position.Y.ToStr());
                writer.WriteElementString("Z", position.Z.ToStr());
                writer.WriteEndElement();
                writer.WriteStartElement("Direction");
                writer.WriteElementString("X", rotation.X.ToStr());
                writer.WriteElementString("Y", rotation.Y.ToStr());
                writer.WriteElementString("Z", rotation.Z.ToStr());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket.Write(message);
                connection.SendTo(0, dataPacket, 0, SendFlags.NoLoopback);
            }
        }

        /// <summary>
        /// Sends the state as its integer value, the form the ChangeObjectState case reads back
        /// with a cast.
        /// </summary>
        public void SendChangeObjectState2(int objeID,ObjectStates state)
        {
            // This keeps the information that will be sent
            MemoryStream sendingStream = new MemoryStream();
            // This is the actual object that contains the byte array
            NetworkPacket dataPacket = new NetworkPacket();
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "ChangeObjectState2");
                writer.WriteElementString("objectID", objeID.ToStr());
                writer.WriteElementString("newstate", ((int)state).ToStr());
                writer.WriteEndElement();
                writer.Flush();
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket.Write(message);
                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback); //send to all
            }
        }

        /// <summary>
        /// Addressed only to the refused player, which OnPlayerCreated destroys right after this
        /// call returns.
        /// </summary>
        public void SendServerFull(int playerID)
        {
            NetworkPacket dataPacket;
            MemoryStream sendingStream = new MemoryStream();

            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "ServerFull");
                writer.WriteEndElement();
                writer.Flush();
                // Move the StreamReader to the beginningd
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket = new NetworkPacket();
                dataPacket.Write(message);

                connection.SendTo(playerID, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback);
            }
        }

        /// <summary>
        /// Broadcasts ID followed by Role, the order in which the ChangeRoleOfPlayer case reads
        /// them.
        /// </summary>
        public void SendRoleChange(int id, UserTypes role)
        {
             // This keeps the information that will be sent
            MemoryStream sendingStream = new MemoryStream();
            // This is the actual object that contains the byte array
            NetworkPacket dataPacket = new NetworkPacket();
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "ChangeRoleOfPlayer");
                writer.WriteElementString("ID", id.ToStr());
                writer.WriteElementString("Role", role.ToStr());
                writer.WriteEndElement();
                writer.Flush();
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket.Write(message);
                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback); //send to all
            }
        }

        private void AddText(string text)
        {           
        }

        /// <summary>
        /// Writes fireID, a nested Position with X, Y and Z, and the fire ratio as its integer
        /// value, all inside one message sent guaranteed to everyone.
        /// </summary>
        public void SendAddFire(int fireID, Vector position, FireRatios fireRatio)
        {
            // This keeps the information that will be sent
            MemoryStream sendingStream = new MemoryStream();
            // This is the actual object that contains the byte array
            NetworkPacket dataPacket = new NetworkPacket();
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "AddFire");
                writer.WriteElementString("fireID", fireID.ToStr());
                writer.WriteStartElement("Position");
                writer.WriteElementString("X", position.X.ToStr());
                writer.WriteElementString("Y", position.Y.ToStr());
                writer.WriteElementString("Z", position.Z.ToStr());
                writer.WriteEndElement();
                writer.WriteElementString("fireRatio", ((int)fireRatio).ToStr());
                writer.WriteEndElement();
                writer.Flush();
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket.Write(message);
                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback); //send to all
            }
        }

        /// <summary>
        /// Writes userType and order as integers followed by objeID, the order the SquadOrder2 case
        /// reads them back, under the type name SquadOrder.
        /// </summary>
        public void SendSquadOrder(UserTypes userType, int objeID, AbstractSquad.SquadOrders order)
        {
            // This keeps the information that will be sent
            MemoryStream sendingStream = new MemoryStream();
            // This is the actual object that contains the byte array
            NetworkPacket dataPacket = new NetworkPacket();
            XmlWriterSettings xmlsettings = new XmlWriterSettings();
            xmlsettings.Indent = true;
            xmlsettings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(sendingStream, xmlsettings))
            {
                writer.WriteStartElement("message");
                writer.WriteElementString("messagetype", "SquadOrder");
                writer.WriteElementString("userType", ((int)userType).ToStr());
                writer.WriteElementString("order", ((int)order).ToStr());
                writer.WriteElementString("objeID", objeID.ToStr());
                writer.WriteEndElement();
                writer.Flush();
                sendingStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(sendingStream);
                string message = reader.ReadToEnd();
                dataPacket.Write(message);
                connection.SendTo(0, dataPacket, 0, SendFlags.Guaranteed | SendFlags.NoLoopback); //send to all
            }
        }

    }
}
