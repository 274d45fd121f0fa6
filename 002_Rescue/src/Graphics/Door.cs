/*
 * A graphics-side door that wraps a scene node supplied by the caller. The constructor places the
 * node at the given position, rotation and scale and keeps that position as the closed spot. Open
 * and Close each add a straight-line fly animator from the node's current position to openPosition
 * or back to the start. Each flips isOpen immediately rather than when the motion ends, and logs
 * through GameGraphics. openPosition is a public field the caller fills in; Open moves the node to
 * whatever it holds.
 */
using Irrlicht.Core;
using Irrlicht.Scene;
using Rescue;
using Irrlicht.Video;

namespace Rescue.Graphics
{
    class Door
    {
        private string path = "..\\..\\";

        private IAnimatedMesh mesh;

        private ISceneNode node;

        private bool isOpen;

        private ISceneManager scene;

        private GameGraphics game;

        private int ID;

        private Vector3D startPosition;
        public Vector3D openPosition;

        public ITriangleSelector triangle;

        public Door(GameGraphics g, ISceneManager s, ISceneNode node, int id, Vector3D pos, Vector3D rot, Vector3D sc)
        {
            scene = s;
            ID = id;
            game = g;
            // The mesh is loaded relative to path but not attached to node; GetMesh only reads
            // frames from it and returns null when it is null.
            mesh = scene.GetMesh(path + "media\\maps\\mall\\kapi3.3DS");
            
            node.Position = pos;
            node.Rotation = rot;
            node.Scale = sc;

            this.node = node;

            isOpen = false;

            startPosition = pos;
        }

        internal Vector3D GetPosition()
        {
            return node.Position;
        }

        internal int GetID()
        {
            return ID;
        }

        public IMesh GetMesh(int frame)
        {
            if (mesh == null)
                return null;

            return mesh.GetMesh(frame);
        }

        public ISceneNode GetNode()
        {
            return node;
        }

        public void Open()
        {
            // The animator starts from the node's current position and runs 5000 ms without
            // looping, so an interrupted motion resumes from wherever the node is.
            ISceneNodeAnimator anim = scene.CreateFlyStraightAnimator(node.Position, openPosition, 5000, false);
            isOpen = true;
            node.AddAnimator(anim);

            game.AddLog("Opening door with id: " + ID);
        }

        public void Close()
        {
            ISceneNodeAnimator anim = scene.CreateFlyStraightAnimator(node.Position, startPosition, 5000, false);
            isOpen = false;
            node.AddAnimator(anim);

            game.AddLog("Closing door with id: " + ID);
        }

        public void CheckAnimation()
        {
        }

        public void Break()
        {
        }

        public bool IsDoorOpen()
        {
            return isOpen;
        }
    }
}
