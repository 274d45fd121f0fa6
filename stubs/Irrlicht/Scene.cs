// Stand-in for Irrlicht.NET (Irrlicht.Scene namespace): a plain scene graph with no meshes.
// Nodes keep their placement, .irr scene files are read for their nodes, cameras project the
// nodes onto the window and each visible node is drawn there as a marker with its ID.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Irrlicht.Core;
using Irrlicht.Video;
using Color = Irrlicht.Video.Color;

namespace Irrlicht.Scene
{
    /// <summary>
    /// Keeps a tree of nodes that hold only their placement under a root node, with the scene's
    /// lock guarding child and animator lists. Each device frame, Animate walks the tree, running
    /// each node's animators, and the active camera moves with the arrow keys and turns with the
    /// mouse. Projected walks the visible nodes and maps them through the active camera to window
    /// points, which DrawAll uses for markers and the collision manager uses for picking. Triangle
    /// selectors treat a node as a box for ray tests.
    /// </summary>
    public class IMesh
    {
    }

    /// <summary>
    /// A mesh named by its path; no file is read.
    /// </summary>
    public class IAnimatedMesh
    {
        private readonly IMesh mesh = new IMesh();

        public IMesh GetMesh(int frame)
        {
            return mesh;
        }
    }

    public class ISceneNodeAnimator
    {
        internal virtual void Animate(ISceneNode node, long now, float seconds)
        {
        }
    }

    internal class FlyStraightAnimator : ISceneNodeAnimator
    {
        private readonly Vector3D start, end;
        private readonly int duration;
        private readonly bool loop;
        private long begin = -1;

        public FlyStraightAnimator(Vector3D start, Vector3D end, int duration, bool loop)
        {
            this.start = start;
            this.end = end;
            this.duration = Math.Max(1, duration);
            this.loop = loop;
        }

        internal override void Animate(ISceneNode node, long now, float seconds)
        {
            if (begin < 0)
                begin = now;
            float t = (now - begin) / (float)duration;
            t = loop ? t - (float)Math.Floor(t) : Math.Min(1f, t);
            node.Position = start + (end - start) * t;
        }
    }

    public class ISceneNode
    {
        internal readonly ISceneManager Scene;
        private readonly List<ISceneNode> children = new List<ISceneNode>();
        private readonly List<ISceneNodeAnimator> animators = new List<ISceneNodeAnimator>();

        internal ISceneNode(ISceneManager scene, ISceneNode parent, int id)
        {
            Scene = scene;
            ID = id;
            Name = "";
            Scale = new Vector3D(1, 1, 1);
            Visible = true;
            // A fixed box from -1 to 1 on each axis, unlike Irrlicht, where a node's box comes
            // from its mesh or type.
            BoundingBox = new Box3D(-1, -1, -1, 1, 1, 1);
            Parent = parent;
            if (parent != null)
                lock (scene.Sync)
                    parent.children.Add(this);
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public Vector3D Position { get; set; }
        public Vector3D Rotation { get; set; }
        public Vector3D Scale { get; set; }
        public bool Visible { get; set; }
        public Box3D BoundingBox { get; internal set; }
        internal ISceneNode Parent { get; private set; }

        public Vector3D AbsolutePosition
        {
            get { return Parent == null ? Position : Parent.AbsolutePosition + Position; }
        }

        public ISceneNode[] Children
        {
            get { lock (Scene.Sync) return children.ToArray(); }
        }

        public void AddAnimator(ISceneNodeAnimator animator)
        {
            lock (Scene.Sync)
                animators.Add(animator);
        }

        public void RemoveAnimators()
        {
            lock (Scene.Sync)
                animators.Clear();
        }

        public void Remove()
        {
            lock (Scene.Sync)
                if (Parent != null)
                    Parent.children.Remove(this);
        }

        /// <summary>
        /// The three material methods have empty bodies in this stub, so flags, material types and
        /// textures change nothing, unlike Irrlicht.
        /// </summary>
        public void SetMaterialFlag(MaterialFlag flag, bool value)
        {
        }

        public void SetMaterialType(MaterialType type)
        {
        }

        public void SetMaterialTexture(int layer, ITexture texture)
        {
        }

        internal void RemoveAllChildren()
        {
            lock (Scene.Sync)
                children.Clear();
        }

        internal virtual void Animate(long now, float seconds, DeviceWindow window)
        {
            ISceneNodeAnimator[] current;
            lock (Scene.Sync)
                current = animators.ToArray();
            foreach (ISceneNodeAnimator a in current)
                a.Animate(this, now, seconds);
            foreach (ISceneNode child in Children)
                child.Animate(now, seconds, window);
        }
    }

    public class IAnimatedMeshSceneNode : ISceneNode
    {
        internal IAnimatedMeshSceneNode(ISceneManager scene, ISceneNode parent, int id) : base(scene, parent, id) { }
    }

    public class IBillboardSceneNode : ISceneNode
    {
        internal IBillboardSceneNode(ISceneManager scene, ISceneNode parent, int id) : base(scene, parent, id) { }
    }

    public class IParticleEmitter
    {
    }

    public class IParticleAffector
    {
    }

    public class IParticleSystemSceneNode : ISceneNode
    {
        internal IParticleSystemSceneNode(ISceneManager scene, ISceneNode parent, int id) : base(scene, parent, id) { }

        public Dimension2Df ParticleSize { get; set; }

        /// <summary>
        /// Emitters and affectors are empty, and SetEmitter and AddAffector do nothing, so no
        /// particles appear, unlike Irrlicht.
        /// </summary>
        public IParticleEmitter CreateBoxEmitter(Box3D box, Vector3D direction, uint minParticlesPerSecond, uint maxParticlesPerSecond,
            Color minStartColor, Color maxStartColor, int lifeTimeMin, int lifeTimeMax, int maxAngleDegrees)
        {
            return new IParticleEmitter();
        }

        public void SetEmitter(IParticleEmitter emitter)
        {
        }

        public IParticleAffector CreateFadeOutParticleAffector(Color targetColor, int timeNeededToFadeOut)
        {
            return new IParticleAffector();
        }

        public void AddAffector(IParticleAffector affector)
        {
        }
    }

    /// <summary>
    /// A first person camera: the arrow keys move it, the mouse turns it.
    /// </summary>
    public class ICameraSceneNode : ISceneNode
    {
        private const float FieldOfView = (float)(Math.PI / 2.5);
        private readonly float rotateSpeed, moveSpeed;
        private Point? lastMouse;

        internal ICameraSceneNode(ISceneManager scene, ISceneNode parent, int id, float rotateSpeed, float moveSpeed) : base(scene, parent, id)
        {
            this.rotateSpeed = rotateSpeed;
            this.moveSpeed = moveSpeed;
            InputReceiverEnabled = true;
            NearValue = 1f;
        }

        /// <summary>
        /// Aspect ratio and culling are stored but unused; projection takes its proportions from
        /// the window size, unlike Irrlicht's camera, which uses the aspect ratio.
        /// </summary>
        public float AspectRatio { get; set; }
        public bool AutomaticCulling { get; set; }
        public float NearValue { get; set; }
        public bool InputReceiverEnabled { get; set; }

        public Vector3D Target
        {
            get { return AbsolutePosition + Forward; }
        }

        private Vector3D Forward
        {
            get
            {
                double pitch = Rotation.X * Math.PI / 180, yaw = Rotation.Y * Math.PI / 180;
                return new Vector3D((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
            }
        }

        internal override void Animate(long now, float seconds, DeviceWindow window)
        {
            if (Scene.ActiveCamera == this && InputReceiverEnabled)
            {
                Point mouse = window.Canvas.PointToClient(Cursor.Position);
                if (lastMouse.HasValue && mouse != lastMouse.Value && window.Canvas.ClientRectangle.Contains(mouse))
                {
                    float pitch = Math.Max(-89f, Math.Min(89f, Rotation.X + (mouse.Y - lastMouse.Value.Y) * rotateSpeed / 200f));
                    Rotation = new Vector3D(pitch, Rotation.Y + (mouse.X - lastMouse.Value.X) * rotateSpeed / 200f, Rotation.Z);
                }
                lastMouse = mouse;
                Vector3D forward = Forward;
                Vector3D right = new Vector3D(forward.Z, 0, -forward.X).Normalize();
                float step = moveSpeed * seconds;
                if (window.IsHeld(Keys.Up)) Position = Position + forward * step;
                if (window.IsHeld(Keys.Down)) Position = Position - forward * step;
                if (window.IsHeld(Keys.Right)) Position = Position + right * step;
                if (window.IsHeld(Keys.Left)) Position = Position - right * step;
            }
            else
                lastMouse = null;
            base.Animate(now, seconds, window);
        }

        /// <summary>
        /// Where a point of the world appears on a screen of the given size, or null when it is
        /// behind the camera.
        /// </summary>
        internal PointF? Project(Vector3D point, Size screen)
        {
            Vector3D f = Forward;
            Vector3D r = new Vector3D(f.Z, 0, -f.X).Normalize();
            Vector3D u = new Vector3D(f.Y * r.Z - f.Z * r.Y, f.Z * r.X - f.X * r.Z, f.X * r.Y - f.Y * r.X);
            Vector3D d = point - AbsolutePosition;
            float z = d.X * f.X + d.Y * f.Y + d.Z * f.Z;
            if (z <= NearValue)
                return null;
            float x = d.X * r.X + d.Y * r.Y + d.Z * r.Z, y = d.X * u.X + d.Y * u.Y + d.Z * u.Z;
            float focal = (float)(screen.Height / 2 / Math.Tan(FieldOfView / 2));
            return new PointF(screen.Width / 2f + x / z * focal, screen.Height / 2f - y / z * focal);
        }
    }

    /// <summary>
    /// With no mesh data, a selector made for a node stands for that node's box: its position,
    /// with its scale as size.
    /// </summary>
    public class ITriangleSelector
    {
        private readonly ISceneNode node;

        internal ITriangleSelector(ISceneNode node)
        {
            this.node = node;
        }

        internal virtual bool Hit(Vector3D from, Vector3D direction, ref float distance)
        {
            Vector3D half = node.Scale * 0.5f, c = node.AbsolutePosition;
            float[] o = { from.X, from.Y, from.Z }, d = { direction.X, direction.Y, direction.Z };
            float[] lo = { c.X - half.X, c.Y - half.Y, c.Z - half.Z }, hi = { c.X + half.X, c.Y + half.Y, c.Z + half.Z };
            float near = 0, far = distance;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < Math.Min(lo[i], hi[i]) || o[i] > Math.Max(lo[i], hi[i]))
                        return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return false;
            }
            distance = near;
            return true;
        }
    }

    public class IMetaTriangleSelector : ITriangleSelector
    {
        private readonly List<ITriangleSelector> selectors = new List<ITriangleSelector>();

        internal IMetaTriangleSelector() : base(null) { }

        public void AddTriangleSelector(ITriangleSelector selector)
        {
            lock (selectors)
                selectors.Add(selector);
        }

        public bool RemoveTriangleSelector(ITriangleSelector selector)
        {
            lock (selectors)
                return selectors.Remove(selector);
        }

        internal override bool Hit(Vector3D from, Vector3D direction, ref float distance)
        {
            bool hit = false;
            ITriangleSelector[] all;
            lock (selectors)
                all = selectors.ToArray();
            foreach (ITriangleSelector s in all)
                hit |= s.Hit(from, direction, ref distance);
            return hit;
        }
    }

    public class ISceneCollisionManager
    {
        private const float PickRadius = 8f;
        private readonly ISceneManager scene;

        internal ISceneCollisionManager(ISceneManager scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// The visible node drawn nearest the screen position, within a few pixels, or null.
        /// </summary>
        public ISceneNode GetSceneNodeFromScreenCoordinatesBB(Position2D position)
        {
            // Picks by distance from each node's projected point rather than by its bounding box
            // as Irrlicht does. With the pointer at (100, 100), a node drawn at (103, 104) is 5
            // pixels away and is kept unless a later node lies at 5 pixels or less.
            ISceneNode best = null;
            float bestDistance = PickRadius;
            foreach (KeyValuePair<ISceneNode, PointF> drawn in scene.Projected())
            {
                float dx = drawn.Value.X - position.X, dy = drawn.Value.Y - position.Y;
                float distance = (float)Math.Sqrt(dx * dx + dy * dy);
                if (distance <= bestDistance)
                {
                    best = drawn.Key;
                    bestDistance = distance;
                }
            }
            return best;
        }

        public bool GetCollisionPoint(Line3D ray, ITriangleSelector selector, out Vector3D outCollisionPoint, out Triangle3D outTriangle)
        {
            // The triangle always comes back empty, since selectors hold no triangles, unlike
            // Irrlicht, which gives the triangle that was hit.
            outTriangle = new Triangle3D();
            outCollisionPoint = new Vector3D();
            Vector3D direction = ray.end - ray.start;
            float length = direction.Length, distance = length;
            if (selector == null || length == 0 || !selector.Hit(ray.start, direction.Normalize(), ref distance))
                return false;
            outCollisionPoint = ray.start + direction.Normalize() * distance;
            return true;
        }
    }

    public class ISceneManager
    {
        internal readonly object Sync = new object();
        private readonly IrrlichtDevice device;

        internal ISceneManager(IrrlichtDevice device)
        {
            this.device = device;
            RootSceneNode = new ISceneNode(this, null, 0);
            SceneCollisionManager = new ISceneCollisionManager(this);
        }

        public ISceneNode RootSceneNode { get; private set; }
        public ICameraSceneNode ActiveCamera { get; set; }
        public ISceneCollisionManager SceneCollisionManager { get; private set; }

        private static T Place<T>(T node, Vector3D position) where T : ISceneNode
        {
            node.Position = position;
            return node;
        }

        public ICameraSceneNode AddCameraSceneNodeFPS(ISceneNode parent, float rotateSpeed, float moveSpeed, int id)
        {
            return ActiveCamera = new ICameraSceneNode(this, parent ?? RootSceneNode, id, rotateSpeed, moveSpeed);
        }

        public ISceneNode AddLightSceneNode(ISceneNode parent, Vector3D position, Colorf color, float radius)
        {
            // Colour and radius are ignored, so the node only marks a position, unlike Irrlicht,
            // whose lights light the scene.
            return Place(new ISceneNode(this, parent ?? RootSceneNode, -1), position);
        }

        public IBillboardSceneNode AddBillboardSceneNode(ISceneNode parent, Dimension2Df size, Vector3D position)
        {
            return AddBillboardSceneNode(parent, size, position, -1);
        }

        public IBillboardSceneNode AddBillboardSceneNode(ISceneNode parent, Dimension2Df size, Vector3D position, int id)
        {
            return Place(new IBillboardSceneNode(this, parent ?? RootSceneNode, id), position);
        }

        public ISceneNode AddCubeSceneNode(float size, ISceneNode parent, int id, Vector3D position)
        {
            return Place(new ISceneNode(this, parent ?? RootSceneNode, id), position);
        }

        public IAnimatedMesh GetMesh(string path)
        {
            // A missing file still gives a mesh in this stub, unlike Irrlicht, which gives null
            // when the mesh cannot be loaded.
            return new IAnimatedMesh();
        }

        public IAnimatedMeshSceneNode AddAnimatedMeshSceneNode(IAnimatedMesh mesh, ISceneNode parent, int id)
        {
            return new IAnimatedMeshSceneNode(this, parent ?? RootSceneNode, id);
        }

        public IAnimatedMeshSceneNode AddAnimatedMeshSceneNode(IAnimatedMesh mesh, ISceneNode parent, int id, Vector3D position, Vector3D rotation, Vector3D scale)
        {
            IAnimatedMeshSceneNode node = Place(AddAnimatedMeshSceneNode(mesh, parent, id), position);
            node.Rotation = rotation;
            node.Scale = scale;
            return node;
        }

        public ISceneNode AddOctTreeSceneNode(IAnimatedMesh mesh, ISceneNode parent, int id)
        {
            return new ISceneNode(this, parent ?? RootSceneNode, id);
        }

        public IParticleSystemSceneNode AddParticleSystemSceneNode(bool withDefaultEmitter, ISceneNode parent, int id, Vector3D position, Vector3D rotation, Vector3D scale)
        {
            IParticleSystemSceneNode node = Place(new IParticleSystemSceneNode(this, parent ?? RootSceneNode, id), position);
            node.Rotation = rotation;
            node.Scale = scale;
            return node;
        }

        public ISceneNodeAnimator CreateFlyStraightAnimator(Vector3D startPoint, Vector3D endPoint, int timeForWay, bool loop)
        {
            return new FlyStraightAnimator(startPoint, endPoint, timeForWay, loop);
        }

        /// <summary>
        /// Spline and collision-response animators do nothing in this stub, unlike Irrlicht, which
        /// moves the node along the spline or keeps it out of the world under gravity.
        /// </summary>
        public ISceneNodeAnimator CreateFollowSplineAnimator(int startTime, Vector3D[] points, float speed, float tightness)
        {
            return new ISceneNodeAnimator();
        }

        public ISceneNodeAnimator CreateCollisionResponseAnimator(ITriangleSelector world, ISceneNode node, Vector3D ellipsoidRadius,
            Vector3D gravityPerSecond, Vector3D ellipsoidTranslation, float slidingValue)
        {
            return new ISceneNodeAnimator();
        }

        public IMetaTriangleSelector CreateMetaTriangleSelector()
        {
            return new IMetaTriangleSelector();
        }

        public ITriangleSelector CreateTriangleSelector(IMesh mesh, ISceneNode node)
        {
            return new ITriangleSelector(node);
        }

        public ITriangleSelector CreateOctTreeTriangleSelector(IMesh mesh, ISceneNode node, int minimalPolysPerNode)
        {
            return new ITriangleSelector(node);
        }

        /// <summary>
        /// Reads the top-level nodes of an .irr scene file into the root node, in file order.
        /// </summary>
        public bool LoadScene(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
            // Only direct children named node are read, and of those only Name, Id, Position,
            // Rotation, Scale and Visible. Nested nodes, meshes and materials are skipped, unlike
            // Irrlicht, which builds the whole scene. An Id that int.Parse rejects throws.
            foreach (XmlElement n in doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "node"))
            {
                ISceneNode node = new ISceneNode(this, RootSceneNode, -1);
                foreach (XmlElement a in n.SelectNodes("attributes/*").OfType<XmlElement>())
                {
                    string value = a.GetAttribute("value");
                    switch (a.GetAttribute("name"))
                    {
                        case "Name": node.Name = value; break;
                        case "Id": node.ID = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "Position": node.Position = Vector3D.Parse(value); break;
                        case "Rotation": node.Rotation = Vector3D.Parse(value); break;
                        case "Scale": node.Scale = Vector3D.Parse(value); break;
                        case "Visible": node.Visible = value == "true"; break;
                    }
                }
            }
            return true;
        }

        public void Clear()
        {
            RootSceneNode.RemoveAllChildren();
            ActiveCamera = null;
        }

        /// <summary>
        /// Draws every visible node as a small marker with its ID.
        /// </summary>
        public void DrawAll()
        {
            foreach (KeyValuePair<ISceneNode, PointF> drawn in Projected())
                device.Window.Marker(drawn.Value, drawn.Key.ID.ToString(CultureInfo.InvariantCulture), System.Drawing.Color.Yellow);
        }

        /// <summary>
        /// The visible nodes, other than cameras, with where the active camera shows them.
        /// </summary>
        internal List<KeyValuePair<ISceneNode, PointF>> Projected()
        {
            List<KeyValuePair<ISceneNode, PointF>> result = new List<KeyValuePair<ISceneNode, PointF>>();
            ICameraSceneNode camera = ActiveCamera;
            if (camera == null)
                return result;
            Size screen = device.Window.Area;
            Stack<ISceneNode> todo = new Stack<ISceneNode>(RootSceneNode.Children);
            while (todo.Count > 0)
            {
                ISceneNode node = todo.Pop();
                if (!node.Visible || node is ICameraSceneNode)
                    continue;
                PointF? at = camera.Project(node.AbsolutePosition, screen);
                if (at.HasValue)
                    result.Add(new KeyValuePair<ISceneNode, PointF>(node, at.Value));
                foreach (ISceneNode child in node.Children)
                    todo.Push(child);
            }
            return result;
        }

        internal void Animate(long now, float seconds, DeviceWindow window)
        {
            RootSceneNode.Animate(now, seconds, window);
        }
    }
}
