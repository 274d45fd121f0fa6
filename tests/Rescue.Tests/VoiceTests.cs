/*
 * Runs the voice room outside the game. Each VoicePeer process, started under mono, reads its
 * input from the file named in RESCUE_VOICE_IN and writes what it plays to RESCUE_VOICE_OUT. The
 * host's output must hold trainee bytes and none of its own, and the first trainee's output must
 * hold host bytes.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Rescue.Tests
{
    public class VoiceTests
    {
        static Process Peer(string arguments, string recording, string output)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Sim.Root, "tests", "VoicePeer", "bin", "Debug", "net48", "VoicePeer.exe") + " " + arguments) { UseShellExecute = false };
            start.EnvironmentVariables["RESCUE_VOICE_IN"] = recording;
            start.EnvironmentVariables["RESCUE_VOICE_OUT"] = output;
            return Process.Start(start);
        }

        [Fact]
        public void J18_WhatEachSideRecordsIsPlayedOnTheOther()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rescue-voice-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string hostIn = Path.Combine(dir, "host.pcm"), traineeIn = Path.Combine(dir, "trainee.pcm");
            string hostOut = Path.Combine(dir, "host.out"), traineeOut = Path.Combine(dir, "trainee.out");
            // Each side's input is one repeated byte, 0x11 for the host and 0x22 for the trainees,
            // so each output file shows whose audio it carries.
            File.WriteAllBytes(hostIn, Enumerable.Repeat((byte)0x11, 88200).ToArray());
            File.WriteAllBytes(traineeIn, Enumerable.Repeat((byte)0x22, 88200).ToArray());

            // The host closes the room while three trainees are still in it and all are talking.
            using (Process host = Peer("create 19898 4", hostIn, hostOut))
            {
                // The pause gives the host time to open port 19898 before the trainees join.
                Thread.Sleep(1500);
                // Only the first trainee writes an output file; the other two pass an empty path.
                Process[] trainees = { Peer("join localhost 19898 8", traineeIn, traineeOut), Peer("join localhost 19898 8", traineeIn, ""), Peer("join localhost 19898 8", traineeIn, "") };
                // The host must exit with code 0 within 10 seconds while the trainees are still in
                // the room, and each trainee must then exit within 20 seconds.
                Assert.True(host.WaitForExit(10000));
                Assert.Equal(0, host.ExitCode);
                Assert.All(trainees, t => Assert.True(t.WaitForExit(20000)));
            }
            Assert.Contains((byte)0x22, File.ReadAllBytes(hostOut));
            Assert.Contains((byte)0x11, File.ReadAllBytes(traineeOut));
            Assert.DoesNotContain((byte)0x11, File.ReadAllBytes(hostOut));
            Directory.Delete(dir, true);
        }
    }
}
