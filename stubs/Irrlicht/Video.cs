// Stand-in for Irrlicht.NET (Irrlicht.Video namespace): a video driver that draws plain
// rectangles and markers into the device's window; no image file is read.
using System;
using System.Collections.Generic;
using Irrlicht.Core;

namespace Irrlicht.Video
{
    public enum DriverType { NULL, SOFTWARE, OPENGL, DIRECT3D8, DIRECT3D9 }

    public enum MaterialType { SOLID, TRANSPARENT_VERTEX_ALPHA, TransparentVertexAlpha = TRANSPARENT_VERTEX_ALPHA, TransparentAddColor, LightmapAdd }

    public enum MaterialFlag { WIREFRAME, LIGHTING, ZBUFFER, Wireframe = WIREFRAME, Lighting = LIGHTING, ZBuffer = ZBUFFER }

    public struct Color
    {
        public int Alpha, Red, Green, Blue;

        public Color(int alpha, int red, int green, int blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        internal System.Drawing.Color ToDrawing()
        {
            Func<int, int> c = v => Math.Max(0, Math.Min(255, v));
            return System.Drawing.Color.FromArgb(255, c(Red), c(Green), c(Blue));
        }
    }

    public struct Colorf
    {
        public float R, G, B, A;

        public Colorf(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }

    /// <summary>
    /// A texture named by its path; no file is read.
    /// </summary>
    public class ITexture
    {
        internal ITexture(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class IVideoDriver
    {
        private readonly IrrlichtDevice device;
        private readonly Dictionary<string, ITexture> textures = new Dictionary<string, ITexture>();

        internal IVideoDriver(IrrlichtDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The backBuffer and zBuffer flags are ignored in this stub and the window is always
        /// filled with the color, whereas Irrlicht clears only the buffers asked for.
        /// </summary>
        public bool BeginScene(bool backBuffer, bool zBuffer, Color color)
        {
            device.Window.Begin(color.ToDrawing());
            return true;
        }

        public bool EndScene()
        {
            device.Window.End();
            return true;
        }

        /// <summary>
        /// Any path gives a texture here and no file is read, whereas Irrlicht loads the file and
        /// gives null when it cannot.
        /// </summary>
        public ITexture GetTexture(string path)
        {
            lock (textures)
            {
                ITexture t;
                if (!textures.TryGetValue(path, out t))
                    textures.Add(path, t = new ITexture(path));
                return t;
            }
        }

        public void RemoveAllTextures()
        {
            lock (textures)
                textures.Clear();
        }

        public void Draw2DRectangle(Color color, Rect rect)
        {
            device.Window.Rectangle(color.ToDrawing(), rect, true);
        }

        public void Draw2DImage(ITexture texture, Position2D position)
        {
            device.Window.Rectangle(System.Drawing.Color.Gray, new Rect(position.X - 3, position.Y - 3, position.X + 3, position.Y + 3), true);
        }

        public void Draw2DImage(ITexture texture, Position2D position, Rect sourceRect, Color color, bool useAlpha)
        {
            device.Window.Rectangle(System.Drawing.Color.DimGray, new Rect(position.X, position.Y, position.X + sourceRect.X2 - sourceRect.X1, position.Y + sourceRect.Y2 - sourceRect.Y1), false);
        }
    }
}
