// Test helper: the trainee's side of the voice room, in its own process, since Sys.Net keeps one
// Session a process. Usage: VoicePeer <host address> <port> <seconds>
using System;
using System.Threading;
using Rescue.Voice;

static class VoicePeer
{
    static void Main(string[] args)
    {
        VoiceChat voice = new VoiceChat();
        voice.Join(args[0], int.Parse(args[1]));
        Thread.Sleep(int.Parse(args[2]) * 1000);
        voice.Close();
    }
}
