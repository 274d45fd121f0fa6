/*
 * Holds a bomb's position, scale, mesh and numeric ID as plain public fields for the graphics
 * code.
 */
using Irrlicht.Scene;
using Irrlicht.Video;
using Irrlicht.Core;
using Irrlicht.GUI;
using GE = Irrlicht.GUI.GUIEvent;
using System.Xml.Serialization;
using Rescue.Engine.Characters;
using System.Windows.Forms;
using Irrlicht;
using Rescue.Engine.Characters.Leaders;


namespace Rescue.Graphics
{
    public class Bomb
    {
        public Vector3D position;
        public Vector3D scale;
        public IAnimatedMesh mesh;
        public int ID;
        /// <summary>
        /// The constructor sets only ID, scale and position, so mesh stays null until other code
        /// assigns it.
        /// </summary>
        public Bomb(Vector3D position, Vector3D scale,int id)
        {
            ID = id;
            this.scale = scale;
            this.position = position;
            
        }
    }
}
