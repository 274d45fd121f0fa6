using System;
using System.Net . Sockets ;

namespace Sys.Net
{
	public class SocketManager
	{
	    private Byte [ ]  buffer ;

	    protected Socket m_Socket ;
        private System.DateTime m_CreationDate = System.DateTime.Now ;

	    private SocketInfo m_SocketInfo ;

	    /// <summary>
	    /// Shared by all instances; only buffers created after a change use the new size.
	    /// </summary>
	    public static int BUFFER_SIZE = 32767 ;

	    public static void Throttle ( int bufferSize )
	    {
	    	BUFFER_SIZE = bufferSize ;
	    }
	    
		public SocketManager ( Socket socket )
		{
			// The buffer is allocated once per instance and reused for every receive.
			buffer = new Byte [ BUFFER_SIZE ] ;
			m_Socket = socket ;
			// May be null when remote details cannot be read, since LoadSocketInformation swallows
			// failures.
			m_SocketInfo = SocketInfo . LoadSocketInformation ( socket ) ;
		}

	    ~SocketManager ( )
	    {
	    	m_Socket     = null ;
	    	m_SocketInfo = null ;
	    }
	    
	    public Byte [ ] Buffer
	    {
	    	get
	    	{
	    		return buffer ;
	    	}
	    	set
	    	{
	    		buffer = value ;
	    	}
	    }
	    
	    public SocketInfo SocketInfo
	    {
	    	get
	    	{
	    		return m_SocketInfo ;
	    	}
	    	set
	    	{
	    		m_SocketInfo = value ;
	    	}
	    }
		
		public SocketManager ( )
		{
		}

		public Socket Socket
		{
			get
			{
				return m_Socket  ;
			}
			set
			{
				m_Socket = value ;
			}
		}

		/// <summary>
		/// Shutdown is skipped for a socket that is no longer connected, and a shutdown that fails
		/// because the peer is gone still closes the socket; any other failure surfaces as a
		/// generic Exception and leaves the fields set.
		/// </summary>
		public void Clear ( )
		{
			// A second thread clearing at once waits until the first has closed the socket.
			lock ( this )
			try
			{
				try
				{
					if ( m_Socket != null )
					{
						try
						{
							if ( m_Socket.Connected ) m_Socket.Shutdown ( SocketShutdown.Both ) ;
						}
						catch ( SocketException )
						{
						}
						m_Socket.Close    (                       ) ;
					}
				}
				catch ( Exception )
				{
					throw new Exception ( "Not implemented from Socket Manager" );
				}
				m_Socket = null ;
				m_SocketInfo = null ;
			}
			catch
			{
				throw new Exception ( "Not implemented from Socket Manager" );
			}
		}
	}
}
