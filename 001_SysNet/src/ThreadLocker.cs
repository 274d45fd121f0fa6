/*
 * Wraps a Monitor lock on the object itself, so one thread can nest Lock calls, as
 * ConnectionManager does, each needing its own Unlock.
 */
using System.Threading;

namespace Sys.Net
{
	/// <summary>
	/// Summary description for ThreadLocker.
	/// </summary>
	public class ThreadLocker
	{
		private int m_LockTimeout = 0;

		public int LockTimeout
		{
			get
			{
				return m_LockTimeout;
			}
			set
			{
				m_LockTimeout = value;
			}
		}

        public ThreadLocker(int lockTimeout)
        {
            m_LockTimeout = lockTimeout;
        }
		public ThreadLocker()
		{
		}

		public bool Lock()
		{
			try
			{
				Monitor . Enter ( this ) ;
				return true ;
			}
			catch
			{
			}

			return false ;
		}

		public bool TryLock()
		{
			try
			{
				// With the default timeout of 0 this returns at once, false when another thread
				// holds the lock.
				return Monitor . TryEnter ( this , m_LockTimeout ) ;
			}
			catch
			{
			}

			return false ;
		}

		public bool Unlock()
		{
			try
			{
		   		// Returns false instead of throwing when the calling thread does not hold the
		   		// lock.
		   		Monitor . Exit ( this ) ;
				return true ;
			}
			catch
			{
			}

			return false;
		}
	}
}
