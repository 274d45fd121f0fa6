// Test helper: one side of the voice room in its own process, since Sys.Net keeps one Session a
// process. Usage: VoicePeer create <port> <seconds> | VoicePeer join <host address> <port> <seconds>
using System;
using System.Threading;
using Rescue.Voice;

static class VoicePeer
{
    static void Main(string[] args)
    {
        VoiceChat voice = new VoiceChat();
        if (args[0] == "create")
            voice.Create(int.Parse(args[1]));
        else
            voice.Join(args[1], int.Parse(args[2]));
        Thread.Sleep(int.Parse(args[args.Length - 1]) * 1000);
        voice.Close();
    }
}
