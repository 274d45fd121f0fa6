/*
 * Pairs a socket with the local time the holder was made; ConnectionManager stores these and finds
 * one by comparing its Socket.
 */
using System;
using System.Net.Sockets ;

namespace Sys.Net
{
    public class SocketHolder
    {
        protected Socket m_Socket ;
        private DateTime m_CreationDate = DateTime . Now ;

        /// <summary>
        /// The body is empty, so the holder's socket and creation time stay as they are after this
        /// call.
        /// </summary>
        public void Clear ( )
        {
        }
        
        public DateTime CreationDate
        {
        	get
        	{
        		return m_CreationDate ;
        	}
        	set
        	{
        		m_CreationDate = value ;
        	}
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
        
        ~SocketHolder ( )
        {
        	m_Socket = null ;
        }

        public SocketHolder ( )
        {
        }

        /// <param name="socket">  the clients connection socket </param>
        public SocketHolder ( Socket socket )
		{
        	m_Socket = socket ;
        }
    }
}
