/*
 * Wraps one worker thread together with a manual-reset event that serves as its stop signal,
 * starting unset. CreateThread starts the thread and can suspend it, SignalThread sets the event,
 * and TerminateThread waits for the event until a timeout runs out, then resumes and aborts the
 * thread if the event is still unset. Dispose calls SignalThread before TerminateThread(0), so the
 * wait succeeds at once and no abort happens.
 */
using System;
using System.Threading;

namespace Sys.Net
{
  public class ThreadEx : IDisposable
  {
    public ManualResetEvent m_mre;
    public Thread m_Thread;
    private void Dispose(bool didUserCallme)
    {
      try
      {
        // Only an explicit Dispose signals and ends the thread and closes the event; the
        // finalizer call does nothing.
        if (didUserCallme == true)
        {
          SignalThread();
          TerminateThread(0);
          m_mre.Close();
        }
      }
      catch
      {
      }
    }

    public void Dispose()
    {
      try
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }
      catch
      {
      }
    }
    ~ThreadEx()
    {
      Dispose(false);
    }
    public virtual bool TerminateThread(int mil_timeout)
    {
      try
      {
        // True if the event is set within the timeout; with 0 it only checks and does not block.
        bool u = m_mre.WaitOne(mil_timeout, false);
        if (!u)
        {
          if (m_Thread.IsAlive == true)
          {
            if ((m_Thread.ThreadState & System.Threading.ThreadState.Suspended) == System.Threading.ThreadState.Suspended ||
                (m_Thread.ThreadState & System.Threading.ThreadState.SuspendRequested) == System.Threading.ThreadState.SuspendRequested)
            {
              // A suspended thread is resumed first so it runs again when the abort is raised.
              m_Thread.Resume();
            }
          }
          m_Thread.Abort();
        }
        // True means no exception was thrown, not that the thread has ended.
        return true;
      }
      catch
      {
        return false;
      }
    }
    public bool CreateThread(bool suspended, System.Threading.ParameterizedThreadStart threadStartRoutine, object parameter)
    {
      try
      {
        m_Thread = new System.Threading.Thread(threadStartRoutine);
        m_Thread.Start(parameter);
        if (suspended)
        {
          // Suspend runs after Start, so the worker may already have run some code before it
          // pauses, or have finished, and then there is nothing left to suspend.
          try
          {
            m_Thread.Suspend();
          }
          catch (ThreadStateException)
          {
          }
        }
        return true;
      }
      catch
      {
        return false;
      }
    }
    public bool CreateThread(bool suspended, System.Threading.ThreadStart threadStartRoutine)
    {
      try
      {
        m_Thread = new System.Threading.Thread(threadStartRoutine);
        m_Thread.Start();
        if (suspended)
        {
          try
          {
            m_Thread.Suspend();
          }
          catch (ThreadStateException)
          {
          }
        }
        return true;
      }
      catch
      {
        return false;
      }
    }
    public void SignalThread()
    {
      try
      {
        m_mre.Set();
      }
      catch
      {
      }
    }
    public ThreadEx()
    {
      try
      {
        // Created unset, so TerminateThread waits until SignalThread is called.
        m_mre = new ManualResetEvent(false);

      }
      catch
      {
      }
    }
  }
}
