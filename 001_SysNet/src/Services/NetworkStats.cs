using System.Net;

namespace Sys.Net.Services
{
    /// <summary>
    /// This class basically has all the information needed for all the clients to connect to the server
    /// </summary>
    public sealed class NetworkStats
    {
        /// <summary>
        /// Returns the ip address
        /// </summary>
        public static IPAddress MyIPAddress
        {
            get
            {
                // Resolves the local host name on every read, so each access performs a DNS lookup
                // and may return a different first address.
                IPHostEntry myEntry = Dns.GetHostEntry(MyHostName);
                if (myEntry.AddressList.Length > 0)
                {
                    return myEntry.AddressList[0];
                }
                // Reached only when the lookup returns no addresses; a failed lookup throws
                // instead.
                return IPAddress.Loopback; //this wasn't supposed to happen
            }
        }

        /// <summary>
        /// Sends back the computer host name
        /// </summary>
        public static string MyHostName
        {
            get
            {
                return Dns.GetHostName();
            }
        }
    }
}
