using System;
using System.Net . Sockets ;
using System.Collections . Generic ;
using System.Threading;
using System.Net . NetworkInformation ;

namespace Sys.Net
{
	/// <summary>
	/// Keeps the client list under the inherited monitor; Monitor is reentrant, so nested Lock
	/// calls from the same thread are allowed.
	/// </summary>
	public class ConnectionManager : ThreadLocker
	{
		private int									m_Count ;
		private List < SocketHolder >	m_ClientArray ;

		public ConnectionManager ( )
		{
			m_ClientArray = new List < SocketHolder > ( ) ;
		}

		~ConnectionManager ( )
		{
			m_ClientArray = null ;
		}

		public virtual bool AddClient ( ref SocketHolder sm )
		{
			try
			{
				// If Lock throws it returns false rather than throwing, and the finally still
				// calls Unlock, which then fails quietly.
				Lock ( ) ;
				m_ClientArray . Add ( sm ) ;
				// Count is kept beside the list so it can be read without taking the lock.
				Interlocked . Increment ( ref m_Count ) ;
				return true ;
			}
			catch
			{	
				return false ;
			}
			finally
			{
				this . Unlock ( ) ;
			}

		}

		/// <param name="socket">  the clients connection socket </param>
		/// <returns> true if the client was successfully removed </returns>
		public virtual bool RemoveClientBySocket ( Socket socket )
		{
			try
			{
				Lock ( ) ;
				SocketHolder holder = null ;
				
				// The inner Lock and Unlock nest on the same monitor, so this thread keeps the
				// lock.
				if ( ! FindHolderBySocket ( socket , ref holder ) )
					return false ;

				return RemoveClient ( ref holder ) ;
			}
			catch
			{
				return false ;
			}
			finally
			{
				Unlock ( ) ;
			}
		}

		/// <param name="socket">  the clients connection socket </param>
		/// <param name="holder">  the container that holds all the socket information of the client </param>
		/// <returns> true if the holder has been found, false otherwise </returns>
		private bool FindHolderBySocket ( Socket socket , ref SocketHolder holder  )
		{
			try
			{
				Lock ( ) ;
				foreach ( SocketHolder h in m_ClientArray )
				{
					// Matches by reference equality on the Socket instance.
					if ( h . Socket == socket )
					{
						holder = h ;
						return true ;
					}
				}
				return false ;
			}
			catch
			{
				return false ;
			}
			finally
			{
				this . Unlock ( ) ;
			}
		}
		
		/// <param name="holder">  the container that holds all the socket information of the client </param>
		/// <returns> true if the client was successfully removed </returns>
		public virtual bool RemoveClient ( ref SocketHolder holder )
		{
			try
			{
				Lock ( ) ;
				if ( m_ClientArray . Contains ( holder ) )
				{
				    holder . Clear ( ) ;
					m_ClientArray . Remove ( holder ) ;
					Interlocked . Decrement ( ref m_Count  ) ;
				}
				// Returns true even when the holder was not in the list.
				return true ;
			}
			catch
			{
				return false ;
			}
			finally
			{
				this . Unlock ( ) ;
			}
		}

		public bool IsConnected ( ref SocketManager sm )
		{
			try
			{
				Lock ( );
				// A socket whose peer has closed is readable with nothing to read.
				return sm . Socket . Connected && ! ( sm . Socket . Poll ( 0 , SelectMode . SelectRead ) && sm . Socket . Available == 0 ) ;
			}
			catch
			{
				return false ;
			}
			finally
			{
				Unlock ( );
			}
		}
		
		public int Count
		{
			get
			{
				return m_Count ;
			}
			set
			{
				// Setting Count overwrites the tally without touching the list, so the two can
				// disagree.
				Interlocked . Exchange ( ref m_Count , value ) ;
			}
		}
		
		/// <summary>
		/// Hands out the live list, so callers can read or change it without the lock.
		/// </summary>
		public List < SocketHolder > ClientArray
		{
			get
			{
				return m_ClientArray ;
			}
		}
	}
}
