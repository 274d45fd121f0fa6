/*
 * Plays sounds through one IrrKlang engine that is created with the object. Most methods map a
 * Voices value to a media file path, use an empty path for unlisted values and play it at the
 * origin. play(string, Vector) instead takes the path and position directly. Only playBaseMusic
 * keeps its sound handle, so each new background track replaces the previous one. Every method
 * returns at once when soundOn is false.
 */
using IrrKlang;
using Rescue.Engine;

namespace Rescue.Voice
{
    class Audio
    {        
        ISoundEngine engine = new ISoundEngine() ;
        /// <summary>
        /// Handle of the current background track, kept so the next playBaseMusic call can stop it.
        /// </summary>
        ISound music;
        bool soundOn = true;
        public Audio()
        {
        }
        public void playBaseMusic(Voices ses)
        {
            if (!soundOn) return;
            string res;
            // MENU, SIMULATION and AMBULANCE each map to a file, and any other value leaves res
            // empty.
            if (ses == Voices.MENU) res = "../../Media/audio/usa_01.wav";
            else if (ses == Voices.SIMULATION) res = "../../Media/audio/usa_07.wav";
            else if(ses == Voices.AMBULANCE) res = "../../Media/audio/ambulance.wav";
            else res = "";
            // Stops the old track before starting the new one, so only one base track handle is
            // held at a time.
            if (music != null) music.Stop();
            // The trailing true makes the track loop, and it plays at the origin (0, 0, 0).
            music = engine.Play3D(res, 0, 0, 0, true);
        }
        public void play(Voices ses)
        {
            if (!soundOn) return;
            string res;
            switch (ses)
            {
                case Voices.DoorOpenClose:
                    {
                        res = "../../Media/audio/dooropen.wav";
                        break;
                    }
                case Voices.EXPLOSION:
                    {
                        res = "../../Media/audio/explosion.wav";
                        break;
                    }
                case Voices.DOG:
                    {
                        res = "../../Media/audio/dog_bark.wav";
                        break;
                    }
                case Voices.AMBULANCE:
                    {
                        res = "../../Media/audio/ambulance.wav";
                        break;
                    }
                default:
                    {
                        res = "";
                        break;
                    }

            }
            // Plays once at the origin without keeping the returned handle, so this class cannot
            // stop the sound later.
            engine.Play3D(res, 0 ,0, 0);
        }
        public void playLooping(Voices ses, float vol)
        {
           if (!soundOn) return;
            string res;
            switch (ses)
            {
                case Voices.DoorOpenClose:
                    {
                        res = "../../Media/audio/dooropen.wav";
                        break;
                    }
                case Voices.EXPLOSION:
                    {
                        res = "../../Media/audio/explosion.wav";
                        break;
                    }
                case Voices.DOG:
                    {
                        res = "../../Media/audio/dog_bark.wav";
                        break;
                    }
                case Voices.AMBULANCE:
                    {
                        res = "../../Media/audio/ambulance.wav";
                        break;
                    }
                default:
                    {
                        res = "";
                        break;
                    }
            }
            // Volume is set on the handle Play3D returns, which is null for a sound it cannot
            // play; the loop keeps running until the engine stops it.
            ISound sound = engine.Play3D(res,0,0,0,true);
            if (sound != null)
                sound.Volume = vol;
        }
        public void play(string str, Vector pos)
        {
            if (!soundOn) return;
            // The Vector components are cast to float because Play3D takes float coordinates.
            engine.Play3D(str, (float)pos.X, (float)pos.Y, (float)pos.Z);
        }

    }
}
