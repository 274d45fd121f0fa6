/*
 * Exercises the Sys.Net library through its static Session state, so each session test starts by
 * calling Init and gives its sessions their own port. The tests create a server and join it over
 * loopback, pass messages both ways, then leave and close the session and check the dictionaries
 * and ports are released. The Wait helper polls for results that callbacks deliver on other
 * threads. Other tests check that NetworkStats reports this host's name and address, and the
 * ThreadEx and ThreadLocker primitives.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Sys.Net;
using Sys.Net.Services;
using Xunit;

namespace SysNet.Tests
{
    public class SysNetTests
    {
        static string Text(byte[] packet)
        {
            return Encoding.UTF8.GetString(packet);
        }

        /// <summary>
        /// Polls the condition every 10 ms for up to 5 seconds.
        /// </summary>
        static bool Wait(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(10);
            // Checks one last time, so a condition that turns true right at the deadline still
            // passes.
            return condition();
        }

        [Fact]
        public void J22_SessionCarriesMessagesBothWaysAndBroadcasts()
        {
            Session.Init();
            // Both callbacks add under a lock on their list because messages can arrive on threads
            // other than the test's.
            List<string> atServer = new List<string>(), atClient = new List<string>();
            Assert.True(Session.Create("host", 19777, (packet, sender) => { lock (atServer) atServer.Add(Text(packet)); }));
            Assert.True(Session.Join("guest", "127.0.0.1", 19777, packet => { lock (atClient) atClient.Add(Text(packet)); }));
            // The server records the client only after it connects, so the test waits for the
            // count before it sends to that client.
            Assert.True(Wait(() => Session.OpenSessionClients["host"].Count == 1));
            Assert.NotNull(Session.JoinedSessions["guest"].SocketManager);
            // A second session under the same ID fails before its server starts.
            Assert.False(Session.Create("host", 19779, (packet, sender) => { }));
            // This join fails, which shows the rejected Create never opened port 19779.
            Assert.False(Session.Join("stray", "127.0.0.1", 19779, packet => { }));
            // Leave is still called after the failed Join so JoinedSessions is empty at the end.
            Session.Leave("stray");

            // Each message arrives as exactly its own bytes.
            Session.SendData(Encoding.UTF8.GetBytes("to server"), "guest");
            Assert.True(Wait(() => atServer.Contains("to server")));
            Session.SendData(Encoding.UTF8.GetBytes("to one"), "host", Session.OpenSessionClients["host"][0]);
            Assert.True(Wait(() => atClient.Contains("to one")));
            Session.Broadcast(Encoding.UTF8.GetBytes("to all"), "host");
            Assert.True(Wait(() => atClient.Contains("to all")));

            Session.Leave("guest");
            Assert.False(Session.JoinedSessions.ContainsKey("guest"));
            Session.Close("host");
            Assert.False(Session.OpenSessions.ContainsKey("host"));

            // A closed session frees its port.
            Assert.False(Session.Join("late", "127.0.0.1", 19777, packet => { }));
            Session.Leave("late");
            Assert.True(Session.Create("host", 19777, (packet, sender) => { }));
            Session.Close("host");
        }

        [Fact]
        public void ClosingWithAClientStillJoinedEndsAndHostNamesJoin()
        {
            Session.Init();
            Assert.True(Session.Create("room", 19778, (packet, sender) => { }));
            Assert.True(Session.Join("by name", "localhost", 19778, packet => { }));
            Assert.True(Wait(() => Session.OpenSessionClients["room"].Count == 1));
            // Close runs on a task with a 5 second limit, so a Close that hangs while a client is
            // still joined fails the test instead of blocking it.
            Assert.True(System.Threading.Tasks.Task.Run(() => Session.Close("room")).Wait(5000));
            Session.Leave("by name");

            // The reserved .invalid domain never resolves. The same ID is tried twice, and both
            // attempts are expected to fail.
            Assert.False(Session.Join("nowhere", "no-such-host.invalid", 19778, packet => { }));
            Assert.False(Session.Join("nowhere", "no-such-host.invalid", 19778, packet => { }));
            Session.Leave("nowhere");
            Assert.Empty(Session.JoinedSessions);
        }

        /// <summary>
        /// A Session that Init has replaced closes its own sessions when it is finalized.
        /// </summary>
        [Fact]
        public void ReplacedSessionClosesItsOwnServerWhenFinalized()
        {
            Session.Init();
            Assert.True(Session.Create("old", 19780, (packet, sender) => { }));
            Session.Init();
            // Forcing a collection and waiting for finalizers lets the replaced Session close
            // "old", which frees port 19780 for "new".
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.True(Session.Create("new", 19780, (packet, sender) => { }));
            Session.Close("new");
        }

        [Fact]
        public void J23_NetworkStatsNameThisHost()
        {
            Assert.Equal(Dns.GetHostName(), NetworkStats.MyHostName);
            Assert.Contains(NetworkStats.MyIPAddress, Dns.GetHostEntry(Dns.GetHostName()).AddressList);
        }

        [Fact]
        public void J24_ThreadExAndThreadLockerWork()
        {
            ThreadEx worker = new ThreadEx();
            ManualResetEvent ran = new ManualResetEvent(false);
            // The body signals that it started and then blocks on m_mre until SignalThread
            // releases it, so the thread can end within the timeout.
            Assert.True(worker.CreateThread(false, () => { ran.Set(); worker.m_mre.WaitOne(); }));
            Assert.True(ran.WaitOne(5000));
            worker.SignalThread();
            Assert.True(worker.TerminateThread(1000));
            Assert.True(worker.m_Thread.Join(5000));

            ThreadLocker locker = new ThreadLocker();
            Assert.True(locker.Lock());
            bool other = true;
            // TryLock runs on a second thread while the first still holds the lock, so it is
            // expected to return false.
            Thread t = new Thread(() => other = locker.TryLock());
            t.Start();
            t.Join();
            Assert.False(other);
            Assert.True(locker.Unlock());
            Assert.True(locker.TryLock());
            Assert.True(locker.Unlock());
        }
    }
}
