/*
 * Holds the position, scale and visibility of an explosion tied to a bomb ID; each IncreaseRadius
 * call grows the scale until its X component reaches 3.
 */
using Irrlicht.Core;
using Irrlicht.Video;

namespace Rescue.Graphics
{
    class Explosion
    {
        #region Constructor
        public Explosion(int bID, Vector3D position, Vector3D scal)
        {
            bombID = bID;
            this.explosionID = bID + 51;
            this.position = position;
            this.scale = scal;
            visible = false;
        }
        #endregion

        #region Members
        Vector3D position;
        public int bombID;
        public int explosionID;
        public Vector3D scale;
        public bool visible;
        #endregion

        #region Methods
        public void IncreaseRadius()
        {
            // Only X is checked, so all axes grow 0.02 per call; from scale 1 it takes 100 calls
            // to stop.
            if (scale.X < 3)
                scale = new Vector3D(scale.X + 0.02f, scale.Y + 0.02f, scale.Z + 0.02f);
        }
        #endregion
    }
}
