/*
 * Wraps the BASS audio library to record mono 44.1 kHz audio from the default device and play back
 * audio pushed in from elsewhere. The calls run in order: Init, then Record, which starts
 * recording paused and creates a push playback stream, then Play to run both channels. Stop halts
 * both channels and Free releases the streams; the finalizer also frees the devices. Each captured
 * chunk is raised through SendBuffer, and PlayBuffer feeds received bytes into playback.
 */
using System;
using Un4seen.Bass;
using System.Runtime.InteropServices;

namespace Rescue.Voice
{
    public class RecordUtil
    {
        private int stream = -1;
        private int playbackStream = -1;

        public delegate void SendBufferHandler(byte[] buffer, int length);

        public event SendBufferHandler SendBuffer;

        /// <summary>
        /// Kept in a field so the delegate handed to unmanaged BASS stays reachable and is not
        /// garbage-collected while recording runs.
        /// </summary>
        private RECORDPROC myRecordProc;

        private byte[] myBuffer = null;

        public void Init()
        {
            Bass.BASS_RecordInit(-1); // use default recording device
            Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_8BITS, IntPtr.Zero);
        }

        public void Record()
        {
            this.myRecordProc = new RECORDPROC(MyRecording);
            this.stream = Bass.BASS_RecordStart(44100, 1, BASSFlag.BASS_RECORD_PAUSE, 10, myRecordProc, IntPtr.Zero);
            this.playbackStream=Bass.BASS_StreamCreatePush(44100,1,BASSFlag.BASS_DEFAULT,IntPtr.Zero);
        }

        private bool MyRecording(int handle, IntPtr buffer, int length, IntPtr user)
        {
            if (this.SendBuffer != null)
            {

                // The array is reused and grows only for a larger chunk, so handlers may get one
                // longer than length that the next chunk overwrites. Handlers should read only
                // length bytes and copy anything they keep.
                if (myBuffer == null || myBuffer.Length < length) myBuffer = new byte[length];

                Marshal.Copy(buffer, myBuffer, 0, length);

                SendBuffer(myBuffer, length);
            }

            return true;
        }


        public void PlayBuffer(byte[] buffer)
        {
            if (buffer.Length == 0) return;

            Bass.BASS_StreamPutData(playbackStream,buffer,buffer.Length);
        }

        public void Play()
        {
            Bass.BASS_ChannelPlay(stream, false);
            Bass.BASS_ChannelPlay(playbackStream, false);
        }


        public void Stop()
        {
            Bass.BASS_ChannelStop(stream);
            Bass.BASS_ChannelStop(playbackStream);
        }


        public void Free()
        {
            // Streams are released only when both handles were set, which happens once Record has
            // run.
            if (stream != -1 && playbackStream != -1)
            {
                Bass.BASS_StreamFree(stream);
                Bass.BASS_StreamFree(playbackStream);
            }

        }


        ~RecordUtil()
        {
            Free();

            Bass.BASS_RecordFree();
            Bass.BASS_Free();
        }
    }
}
