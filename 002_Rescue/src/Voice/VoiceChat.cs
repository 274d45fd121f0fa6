/*
 * Connects a network transport to an audio recorder. Recorded buffers go straight to the network's
 * Send, and received data is handed to the recorder for playback. The network's Start and Stop
 * events turn recording and playback on and off. Join starts audio at once, while Create starts it
 * only if the network raises Start. The joiningSession flag later makes Close choose between
 * leaving and closing.
 */
using System;
using System.Windows.Forms;

namespace Rescue.Voice
{

    class VoiceChat
    {
        private NetworkUtil networker;
        private RecordUtil recorder;
        public VoiceChat()
        {
            networker = new NetworkUtil();



            networker.Start += new EventHandler(networker_Start);
            networker.Stop += new EventHandler(networker_Stop);
            networker.Receive += new EventHandler(networker_Receive);

            recorder = new RecordUtil();
            // The recorder's output is wired to the network before Init, so buffers are sent as
            // soon as recording starts.
            recorder.SendBuffer += new RecordUtil.SendBufferHandler(networker.Send);
            recorder.Init();

        }

        private void networker_Receive(object sender, EventArgs e)
        {
            // The received audio arrives as the sender object. A sender that is not a byte array
            // is passed on as null.
            recorder.PlayBuffer(sender as byte[]);
        }

        private void networker_Stop(object sender, EventArgs e)
        {
            recorder.Stop();
            // Recording and playback are stopped before the recorder's resources are freed.
            recorder.Free();
        }

        private void networker_Start(object sender, EventArgs e)
        {
            recorder.Record();
            recorder.Play();
        }


        /// <summary>
        /// Set by Join and cleared by Create; Close reads it.
        /// </summary>
        bool joiningSession = false;
        public void Join(string ip , int port)
        {
            joiningSession = true;
            networker.Join(ip, port);
            // A joiner starts recording and playback right after joining, without waiting for a
            // Start event.
            networker_Start(null, null);

        }

        public void Create(int port)
        {
            joiningSession = false;
            networker.Create(port);

        }
        /// <summary>
        /// Ends the voice session: recording and playback stop, then a joiner leaves the room and
        /// a creator closes it.
        /// </summary>
        public void Close()
        {
            networker_Stop(null, null);
            if (joiningSession)
                networker.Leave();
            else
                networker.Close();
        }

        public delegate void EmptyDelegate();

    }
}
