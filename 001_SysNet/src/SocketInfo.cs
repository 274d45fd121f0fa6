using System;
using System.Net . Sockets ;
using System.Net ;
using System.Net . NetworkInformation ;
using System.Runtime.Serialization ;

namespace Sys.Net
{
	public class SocketInfo
	{
		private int    m_SourcePort ;
		private Guid   uniqueIdent  ;
 	 	private string m_SourceName = string . Empty ;
 	 	private string m_SourceIP   = string . Empty ;

		public SocketInfo ( )
		{
		    uniqueIdent = Guid . NewGuid ( ) ;
		}

		/// <param name="info">  the serialization info of the current connection </param>
		/// <param name="context">  the streaming context needed to communicate with the stream </param>
		public SocketInfo ( SerializationInfo info , StreamingContext context ) : this ( )
		{
			m_SourceName = ( string ) info . GetValue ( "m_SourceName" , typeof ( string ) ) ;
			m_SourceIP   = ( string ) info . GetValue ( "m_SourceIP"   , typeof ( string ) ) ;
			m_SourcePort = ( int    ) info . GetValue ( "m_SourcePort" , typeof ( int    ) ) ;
		}

        /// <param name="info">  the serialization info of the current connection </param>
        /// <param name="context">  the streaming context needed to communicate with the stream </param>
		public void GetObjectData ( SerializationInfo info , StreamingContext context )
		{
			// Keys must match the names read in the serialization constructor.
			info . AddValue ( "m_SourceName" , m_SourceName ) ;
			info . AddValue ( "m_SourceIP"   , m_SourceIP   ) ;
			info . AddValue ( "m_SourcePort" , m_SourcePort ) ;
		}

		public Guid UniqueIdent
		{
			get
			{
				return uniqueIdent ;
			}
			set
			{
				uniqueIdent = value ;
			}
		}
		
		public string SourceName
		{
			get
			{
				return m_SourceName ;
			}
			set
			{
				m_SourceName = value ;
			}
		}

		public string SourceIP
		{
			get
			{
				return m_SourceIP ;
			}
			set
			{
				m_SourceIP = value ;
			}
		}

		public int SourcePort
		{
			get
			{
				return m_SourcePort ;
			}
			set
			{
				m_SourcePort = value ;
			}
		}

		/// <summary>
		/// Returns null on any failure, for example an unconnected socket whose RemoteEndPoint is
		/// null or a failed reverse lookup.
		/// </summary>
		public static SocketInfo LoadSocketInformation ( Socket socket )
		{
			try
			{
				SocketInfo socketInfo = new SocketInfo ( ) ;

				socketInfo . SourceIP   = (( IPEndPoint ) socket . RemoteEndPoint) . Address . ToString ( ) ;
				socketInfo . SourcePort = (( IPEndPoint ) socket . RemoteEndPoint) .          Port       ;

                // Reverse DNS lookup done synchronously, so building a SocketManager can block on
                // the network.
                socketInfo . SourceName = Dns.Resolve ( socketInfo . SourceIP   )  .       HostName     ; 

				return socketInfo ;
			}
			catch
			{
				return null ;
			}
		}
	}
}
