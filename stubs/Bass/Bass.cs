// Stand-in for BASS.NET (Un4seen.Bass namespace): no sound device is used. The recording device
// reads 16-bit PCM from the file named by RESCUE_VOICE_IN (silence without it), and the output
// device appends what it plays to the file named by RESCUE_VOICE_OUT (dropped without it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Un4seen.Bass
{
    /// <summary>
    /// The init and free calls succeed without opening any device, and a channel is only an entry
    /// in a handle table, with a background thread feeding the procedure for a recording.
    /// </summary>
    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0,
        BASS_DEVICE_8BITS = 1
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_RECORD_PAUSE = 0x8000
    }

    public delegate bool RECORDPROC(int handle, IntPtr buffer, int length, IntPtr user);

    public static class Bass
    {
        private class Channel
        {
            public bool Recording;
            public bool Playing;
            public int Frequency;
            public int Channels;
            public int Period;
            public RECORDPROC Proc;
            public IntPtr User;
            public Thread Worker;
            public readonly List<byte[]> Queue = new List<byte[]>();
        }

        private static readonly object sync = new object();
        private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private static int lastHandle;
        private static Stream input;

        /// <summary>
        /// The device, rate, flags and window are ignored, so BASS_DEVICE_8BITS has no effect here,
        /// while BASS opens the device with them.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            return true;
        }

        public static bool BASS_RecordInit(int device)
        {
            return true;
        }

        /// <summary>
        /// Unlike BASS, which frees every stream along with the device, this leaves all channels in
        /// the table.
        /// </summary>
        public static bool BASS_Free()
        {
            return true;
        }

        public static bool BASS_RecordFree()
        {
            return true;
        }

        /// <summary>
        /// There is no check that recording was initialized: BASS fails with 0 then, while this
        /// always returns a new handle.
        /// </summary>
        public static int BASS_RecordStart(int freq, int chans, BASSFlag flags, int period, RECORDPROC proc, IntPtr user)
        {
            Channel c = new Channel { Recording = true, Frequency = freq, Channels = chans, Period = period, Proc = proc, User = user };
            int handle = Add(c);
            if ((flags & BASSFlag.BASS_RECORD_PAUSE) == 0)
                BASS_ChannelPlay(handle, false);
            return handle;
        }

        public static int BASS_StreamCreatePush(int freq, int chans, BASSFlag flags, IntPtr user)
        {
            return Add(new Channel { Frequency = freq, Channels = chans, User = user });
        }

        public static int BASS_StreamPutData(int handle, byte[] buffer, int length)
        {
            lock (sync)
            {
                Channel c;
                if (!channels.TryGetValue(handle, out c))
                    return -1;
                byte[] data = new byte[length];
                Array.Copy(buffer, data, length);
                c.Queue.Add(data);
                if (c.Playing)
                    Flush(c);
                return length;
            }
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (sync)
            {
                Channel c;
                if (!channels.TryGetValue(handle, out c))
                    return false;
                if (c.Playing)
                    return true;
                c.Playing = true;
                if (c.Recording)
                {
                    c.Worker = new Thread(() => RecordLoop(handle, c));
                    c.Worker.IsBackground = true;
                    c.Worker.Start();
                }
                else
                    Flush(c);
                return true;
            }
        }

        /// <summary>
        /// A stopped recording calls its procedure no more once this returns.
        /// </summary>
        public static bool BASS_ChannelStop(int handle)
        {
            Channel c;
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out c))
                    return false;
                c.Playing = false;
            }
            if (c.Worker != null && c.Worker != Thread.CurrentThread)
                c.Worker.Join();
            return true;
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (sync)
            {
                Channel c;
                if (!channels.TryGetValue(handle, out c))
                    return false;
                c.Playing = false;
                channels.Remove(handle);
                return true;
            }
        }

        private static int Add(Channel c)
        {
            lock (sync)
            {
                channels.Add(++lastHandle, c);
                return lastHandle;
            }
        }

        /// <summary>
        /// Hands every queued block to the output device.
        /// </summary>
        private static void Flush(Channel c)
        {
            string path = Environment.GetEnvironmentVariable("RESCUE_VOICE_OUT");
            if (!string.IsNullOrEmpty(path))
            {
                using (FileStream output = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    foreach (byte[] block in c.Queue)
                        output.Write(block, 0, block.Length);
            }
            c.Queue.Clear();
        }

        /// <summary>
        /// Calls the recording procedure every period with that period's 16-bit samples.
        /// </summary>
        private static void RecordLoop(int handle, Channel c)
        {
            int length = c.Frequency * c.Channels * 2 * c.Period / 1000;
            byte[] block = new byte[length];
            IntPtr buffer = Marshal.AllocHGlobal(length);
            try
            {
                while (true)
                {
                    lock (sync)
                    {
                        if (!c.Playing || !channels.ContainsKey(handle))
                            return;
                        Array.Clear(block, 0, length);
                        Stream source = Input();
                        if (source != null)
                            source.Read(block, 0, length);
                    }
                    Marshal.Copy(block, 0, buffer, length);
                    // A false return ends the loop but leaves the channel marked as playing, while
                    // BASS stops the channel.
                    if (!c.Proc(handle, buffer, length, c.User))
                        return;
                    Thread.Sleep(c.Period);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static Stream Input()
        {
            string path = Environment.GetEnvironmentVariable("RESCUE_VOICE_IN");
            if (input == null && !string.IsNullOrEmpty(path) && File.Exists(path))
                input = File.OpenRead(path);
            return input;
        }
    }
}
