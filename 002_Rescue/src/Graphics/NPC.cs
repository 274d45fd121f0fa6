/*
 * Plain holder pairing an id with a position and rotation, set by the constructor and publicly
 * writable afterwards.
 */
using Irrlicht.Core;
using Irrlicht.Scene;
using Rescue;

namespace Rescue.Graphics
{
    class NPC
    {
        public int ID;
        string name;
        public Vector3D position;
        public Vector3D rotation;

        public NPC(int id, Vector3D pos, Vector3D rot)
        {
            ID = id;
            position = pos;
            rotation = rot;
        }
    }
}
