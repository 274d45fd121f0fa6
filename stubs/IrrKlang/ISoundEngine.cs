// Stand-in for irrKlang (IrrKlang namespace): it drives no sound device and reads no file;
// every sound it is asked to play or stop is written as one line to standard output.
using System;

namespace IrrKlang
{
    public class ISoundEngine
    {
        public ISound Play3D(string file, float x, float y, float z)
        {
            return Play3D(file, x, y, z, false);
        }

        public ISound Play3D(string file, float x, float y, float z, bool looped)
        {
            Console.WriteLine("irrKlang: play " + file + (looped ? " looped" : " once"));
            return new ISound(file);
        }
    }

    public class ISound
    {
        private readonly string file;

        public ISound(string file)
        {
            this.file = file;
            Volume = 1f;
        }

        public float Volume { get; set; }

        public void Stop()
        {
            Console.WriteLine("irrKlang: stop " + file);
        }
    }
}
