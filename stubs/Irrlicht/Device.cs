// Stand-in for Irrlicht.NET (Irrlicht namespace): the device is a Windows Forms window; its GUI
// elements are real controls and its scene is drawn as labelled markers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Irrlicht.Core;
using Irrlicht.GUI;
using Irrlicht.Scene;
using Irrlicht.Video;

namespace Irrlicht
{
    /// <summary>
    /// Runs the program's device as a Windows Forms window. The window's key and mouse handlers and
    /// the GUI controls post events into a locked queue. Each Run pumps window messages, brings the
    /// controls in line with the GUI elements, hands the queued events to EventReceiver in order,
    /// then animates the scene with the seconds since the previous Run. Drawing goes into an
    /// off-screen bitmap between Begin and End, and End hands a copy of it to the canvas to paint.
    /// </summary>
    public enum EventType { GUIEvent, GuiEvent = GUIEvent, MouseInput, KeyInput }

    public enum MouseInputEvent { LMousePressedDown, RMousePressedDown, LMouseLeftUp, MouseMoved }

    public enum KeyCode
    {
        Return = 0x0D, RETURN = Return, Shift = 0x10, Escape = 0x1B, ESCAPE = Escape,
        Left = 0x25, Up = 0x26, Right = 0x27, Down = 0x28,
        Key0 = 0x30, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        KeyA = 0x41, KeyB, KeyC, KeyD, KeyE, KeyF, KeyG, KeyH, KeyI, KeyJ, KeyK, KeyL, KeyM,
        KeyN, KeyO, KeyP, KeyQ, KeyR, KeyS, KeyT, KeyU, KeyV, KeyW, KeyX, KeyY, KeyZ
    }

    public class Event
    {
        public EventType Type { get; set; }
        public GUIEvent GUIEventType { get; set; }
        public IGUIElement GUIEventCaller { get; set; }
        public KeyCode Key { get; set; }
        public bool KeyPressedDown { get; set; }
        public MouseInputEvent MouseInputType { get; set; }
        public Position2D MousePos { get; set; }
    }

    public interface IEventReceiver
    {
        bool OnEvent(Event e);
    }

    public class ICursorControl
    {
        private readonly IrrlichtDevice device;

        internal ICursorControl(IrrlichtDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Setting this does not hide or show the system pointer in this stub, unlike Irrlicht's
        /// cursor control, which does.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// The pointer's position in the window's client area.
        /// </summary>
        public Position2D Position
        {
            get { return device.Window.Pointer; }
        }
    }

    public class IFileSystem
    {
        /// <summary>
        /// Archives are not read: files are looked up in the working folder.
        /// </summary>
        public bool AddZipFileArchive(string path)
        {
            // The path is ignored and true comes back even for a missing archive, unlike Irrlicht,
            // which reports false when the archive cannot be opened.
            return true;
        }
    }

    public class IrrlichtDevice : IDisposable
    {
        internal readonly DeviceWindow Window;
        private readonly Queue<Event> events = new Queue<Event>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private long lastRun;
        private bool closed;
        private bool active;

        /// <summary>
        /// Only size and fullscreen are used in this stub: the driver type, colour depth, stencil
        /// and vsync arguments are ignored, unlike Irrlicht, which picks its renderer from the
        /// driver type.
        /// </summary>
        public IrrlichtDevice(DriverType type, Dimension2D size, int bits, bool fullscreen, bool stencil, bool vsync)
        {
            Window = new DeviceWindow(this, size, fullscreen);
            GUIEnvironment = new IGUIEnvironment(this);
            VideoDriver = new IVideoDriver(this);
            SceneManager = new ISceneManager(this);
            CursorControl = new ICursorControl(this);
            FileSystem = new IFileSystem();
            Window.Show();
            Window.Activate();
            active = true;
        }

        public IGUIEnvironment GUIEnvironment { get; private set; }
        public IVideoDriver VideoDriver { get; private set; }
        public ISceneManager SceneManager { get; private set; }
        public ICursorControl CursorControl { get; private set; }
        public IFileSystem FileSystem { get; private set; }
        public IEventReceiver EventReceiver { get; set; }

        public string WindowCaption
        {
            set { Window.Caption = value; }
        }

        public bool WindowActive
        {
            get { return active && !closed; }
        }

        internal long Milliseconds
        {
            get { return clock.ElapsedMilliseconds; }
        }

        internal void Post(Event e)
        {
            lock (events)
                events.Enqueue(e);
        }

        /// <summary>
        /// Runs one frame of the device: window messages, GUI changes, events and animators.
        /// </summary>
        public bool Run()
        {
            if (closed)
                return false;
            Application.DoEvents();
            if (closed || Window.IsDisposed)
                return false;
            active = Window.Visible && Window.WindowState != FormWindowState.Minimized;
            GUIEnvironment.Apply();
            // A device that the program closes from one of its events finishes this frame.
            while (!closed)
            {
                Event e;
                lock (events)
                {
                    if (events.Count == 0)
                        break;
                    e = events.Dequeue();
                }
                if (EventReceiver != null)
                    EventReceiver.OnEvent(e);
            }
            long now = Milliseconds;
            if (!closed)
                SceneManager.Animate(now, (now - lastRun) / 1000f, Window);
            lastRun = now;
            return true;
        }

        public void CloseDevice()
        {
            closed = true;
            if (Window.InvokeRequired)
                Window.BeginInvoke(new MethodInvoker(Window.Close));
            else
                Window.Close();
        }

        public void Dispose()
        {
            CloseDevice();
        }

        internal void Closed()
        {
            closed = true;
        }
    }

    /// <summary>
    /// The device's window: a canvas that shows the last drawn frame, with the GUI's controls on it.
    /// </summary>
    internal class DeviceWindow : Form
    {
        private readonly IrrlichtDevice device;
        private readonly HashSet<Keys> held = new HashSet<Keys>();
        private Bitmap frame, shown;
        private Graphics painter;
        private Point lastMouse;

        public readonly Panel Canvas;

        public DeviceWindow(IrrlichtDevice device, Dimension2D size, bool fullscreen)
        {
            this.device = device;
            KeyPreview = true;
            Font = new Font(Font.FontFamily, 6f);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);
            if (fullscreen)
                FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(size.Width, size.Height);
            Canvas = new DoubleBufferedPanel { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.Black };
            Canvas.Paint += (s, e) => { if (shown != null) e.Graphics.DrawImageUnscaled(shown, 0, 0); };
            Canvas.MouseMove += (s, e) => Mouse(MouseInputEvent.MouseMoved, e.Location);
            // Only left presses and moves are posted in this stub, so right presses and left
            // releases, which Irrlicht also reports, never arrive.
            Canvas.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) Mouse(MouseInputEvent.LMousePressedDown, e.Location); };
            Controls.Add(Canvas);
            KeyDown += (s, e) => Down(e.KeyCode);
            KeyUp += (s, e) => { held.Remove(e.KeyCode); Key(e.KeyCode, false); };
            FormClosed += (s, e) => device.Closed();
        }

        public string Caption
        {
            set
            {
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(() => Text = value));
                else
                    Text = value;
            }
        }

        public Position2D Pointer
        {
            get { return new Position2D(lastMouse.X, lastMouse.Y); }
        }

        public bool IsHeld(Keys key)
        {
            return held.Contains(key);
        }

        /// <summary>
        /// The arrow keys move the camera rather than the focus between controls.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            if (key != Keys.Left && key != Keys.Right && key != Keys.Up && key != Keys.Down)
                return base.ProcessDialogKey(keyData);
            Down(key);
            return true;
        }

        private void Down(Keys key)
        {
            if (held.Add(key) || key != Keys.ShiftKey)
                Key(key, true);
        }

        private void Key(Keys key, bool down)
        {
            device.Post(new Event { Type = EventType.KeyInput, Key = (KeyCode)(int)key, KeyPressedDown = down });
        }

        private void Mouse(MouseInputEvent type, Point location)
        {
            lastMouse = location;
            device.Post(new Event { Type = EventType.MouseInput, MouseInputType = type, MousePos = new Position2D(location.X, location.Y) });
        }

        public Size Area
        {
            get { return Canvas.ClientSize; }
        }

        public void Begin(System.Drawing.Color background)
        {
            Size size = Area;
            if (frame == null || frame.Size != size)
            {
                frame = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
                painter = Graphics.FromImage(frame);
            }
            painter.Clear(background);
        }

        private static System.Drawing.Rectangle ToRectangle(Rect r)
        {
            return System.Drawing.Rectangle.FromLTRB(Math.Min(r.X1, r.X2), Math.Min(r.Y1, r.Y2), Math.Max(r.X1, r.X2), Math.Max(r.Y1, r.Y2));
        }

        public void Rectangle(System.Drawing.Color color, Rect r, bool filled)
        {
            if (painter == null)
                return;
            System.Drawing.Rectangle area = ToRectangle(r);
            using (Brush b = new SolidBrush(color))
            using (Pen p = new Pen(color))
            {
                if (filled)
                    painter.FillRectangle(b, area);
                else
                    painter.DrawRectangle(p, area);
            }
        }

        /// <summary>
        /// A disabled button, drawn into the frame.
        /// </summary>
        public void DisabledButton(Rect r, string text)
        {
            if (painter == null)
                return;
            System.Drawing.Rectangle area = ToRectangle(r);
            ControlPaint.DrawButton(painter, area, ButtonState.Inactive);
            TextRenderer.DrawText(painter, text, Font, area, SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        public void Marker(PointF at, string label, System.Drawing.Color color)
        {
            if (painter == null)
                return;
            using (Brush b = new SolidBrush(color))
            {
                painter.FillRectangle(b, at.X - 3, at.Y - 3, 6, 6);
                painter.DrawString(label, Font, b, at.X + 4, at.Y - 6);
            }
        }

        public void End()
        {
            if (frame == null)
                return;
            Bitmap old = shown;
            shown = (Bitmap)frame.Clone();
            if (old != null)
                old.Dispose();
            Canvas.Invalidate();
        }

        private class DoubleBufferedPanel : Panel
        {
            public DoubleBufferedPanel()
            {
                DoubleBuffered = true;
            }
        }
    }
}
