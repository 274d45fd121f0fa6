// Hosts a Session on a loopback port, joins it, sends a message each way, broadcasts one,
// prints what arrives, then closes and leaves.
using System;
using System.Text;
using System.Threading;
using Sys.Net.Services;

static class Example
{
    static void Main()
    {
        Session.Init();
        Session.Create("chat", 19888, (packet, sender) => Console.WriteLine("server got: " + Text(packet)));
        Session.Join("me", "127.0.0.1", 19888, packet => Console.WriteLine("client got: " + Text(packet)));
        Thread.Sleep(500);

        Session.SendData(Encoding.UTF8.GetBytes("hello server"), "me");
        Thread.Sleep(300);
        Session.SendData(Encoding.UTF8.GetBytes("hello client"), "chat", Session.OpenSessionClients["chat"][0]);
        Thread.Sleep(300);
        Session.Broadcast(Encoding.UTF8.GetBytes("hello everyone"), "chat");
        Thread.Sleep(300);

        Session.Leave("me");
        Session.Close("chat");
    }

    static string Text(byte[] packet)
    {
        return Encoding.UTF8.GetString(packet).TrimEnd('\0');
    }
}
