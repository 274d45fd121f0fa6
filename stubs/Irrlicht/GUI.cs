// Stand-in for Irrlicht.NET (Irrlicht.GUI namespace): each element is a real Windows Forms control
// on the device's window. Elements may be made and changed from any thread; their controls are
// made and changed only on the thread that runs the device.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Irrlicht.Core;
using Irrlicht.Video;

namespace Irrlicht.GUI
{
    /// <summary>
    /// Keeps each GUI element's state under the environment's lock and marks the element and the
    /// environment changed on every edit. When the device runs, the environment's Apply makes,
    /// updates or removes the matching Windows Forms controls on the canvas. Clicks and list
    /// selections on those controls come back as GUI events posted to the device's queue.
    /// </summary>
    public enum GUIEvent { ButtonClicked, ListBoxChanged, ListboxChanged = ListBoxChanged, ListBoxSelectedAgain, EditBoxEnter, ScrollBarChanged }

    public enum SkinType { Irrlicht, WindowsClassic, WindowsMetallic }

    public enum SkinColor { ButtonTextColor, EditableTextColor, HighlightTextColor }

    public enum CheckBoxApperance { Normal }

    public class IGUIFont
    {
        internal IGUIFont(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class IGUISkin
    {
        private readonly Dictionary<SkinColor, Color> colors = new Dictionary<SkinColor, Color>();

        public IGUIFont Font { get; set; }

        public Color GetColor(SkinColor which)
        {
            Color c;
            // A colour that was never set gives opaque black in this stub, unlike an Irrlicht
            // skin, which starts with its own value for each colour.
            return colors.TryGetValue(which, out c) ? c : new Color(255, 0, 0, 0);
        }

        public void SetColor(SkinColor which, Color color)
        {
            colors[which] = color;
        }
    }

    public interface IGUIElement
    {
        int ID { get; }
        string Text { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        Rect RelativePosition { get; set; }
        Rect AbsolutePosition { get; }
        void Remove();
        void Draw();
    }

    public interface IGUIStaticText : IGUIElement
    {
    }

    public interface IGUIListBox : IGUIElement
    {
        int ItemCount { get; }
        int Selected { get; set; }
        void AddItem(string text);
        void Clear();
        string GetListItem(int index);
    }

    /// <summary>
    /// An element's state; Apply makes its control match it.
    /// </summary>
    internal class Element : IGUIStaticText, IGUIListBox
    {
        private readonly IGUIEnvironment gui;
        private readonly Func<Control> make;
        private readonly List<string> items = new List<string>();
        private string text;
        private bool visible = true, enabled = true, removed, changed = true, applying;
        private Rect position;
        private int selected = -1;
        private Control control;

        public Element(IGUIEnvironment gui, int id, string text, Rect position, Func<Control> make)
        {
            this.gui = gui;
            ID = id;
            this.text = text ?? "";
            this.position = position;
            this.make = make;
        }

        public int ID { get; private set; }

        public string Text
        {
            get { lock (gui.Sync) return text; }
            set { Change(() => text = value ?? ""); }
        }

        public bool Visible
        {
            get { lock (gui.Sync) return visible; }
            set { Change(() => visible = value); }
        }

        public bool Enabled
        {
            get { lock (gui.Sync) return enabled; }
            set { Change(() => enabled = value); }
        }

        public Rect RelativePosition
        {
            get { lock (gui.Sync) return position; }
            set { Change(() => position = value); }
        }

        public Rect AbsolutePosition
        {
            // Parents are ignored, so this always equals the relative position, unlike Irrlicht,
            // which adds the parent's absolute position.
            get { return RelativePosition; }
        }

        public int ItemCount
        {
            get { lock (gui.Sync) return items.Count; }
        }

        public int Selected
        {
            get { lock (gui.Sync) return selected; }
            set { Change(() => selected = value); }
        }

        public void AddItem(string item)
        {
            Change(() => items.Add(item));
        }

        public void Clear()
        {
            Change(() => { items.Clear(); selected = -1; });
        }

        public string GetListItem(int index)
        {
            lock (gui.Sync)
                return index >= 0 && index < items.Count ? items[index] : "";
        }

        public void Remove()
        {
            Change(() => removed = true);
        }

        public void Draw()
        {
        }

        /// <summary>
        /// The program uses disabled buttons only as backgrounds: they are drawn into the frame
        /// rather than standing above it as controls.
        /// </summary>
        public void DrawInto(DeviceWindow window)
        {
            if (control is Button && visible && !enabled)
                window.DisabledButton(position, text);
        }

        private void Change(Action change)
        {
            lock (gui.Sync)
            {
                change();
                changed = true;
                gui.Changed = true;
            }
        }

        /// <summary>
        /// Runs on the device's thread, under the GUI's lock. Returns false once the element is gone.
        /// </summary>
        public bool Apply(Control parent)
        {
            if (removed)
            {
                if (control != null)
                {
                    parent.Controls.Remove(control);
                    control.Dispose();
                }
                return false;
            }
            if (!changed)
                return true;
            applying = true;
            if (control == null)
            {
                control = make();
                Hook(control);
                parent.Controls.Add(control);
                control.BringToFront();
            }
            control.Bounds = System.Drawing.Rectangle.FromLTRB(position.X1, position.Y1, position.X2, position.Y2);
            control.Visible = visible && (enabled || !(control is Button));
            control.Enabled = enabled;
            ListBox list = control as ListBox;
            if (list != null)
            {
                list.BeginUpdate();
                list.Items.Clear();
                list.Items.AddRange(items.ToArray());
                list.SelectedIndex = selected >= 0 && selected < items.Count ? selected : -1;
                list.EndUpdate();
            }
            else if (control.Text != text)
                control.Text = text;
            changed = false;
            applying = false;
            return true;
        }

        private void Hook(Control c)
        {
            // No handler is hooked for scroll bars or for Enter in edit boxes, so ScrollBarChanged
            // and EditBoxEnter are never raised in this stub, unlike Irrlicht.
            if (c is Button)
                c.Click += (s, e) => gui.Raise(GUIEvent.ButtonClicked, this);
            else if (c is TextBox)
                c.TextChanged += (s, e) => { if (!applying) lock (gui.Sync) text = c.Text; };
            else if (c is ListBox)
            {
                ListBox list = (ListBox)c;
                list.MouseDown += (s, e) =>
                {
                    int index = list.IndexFromPoint(e.Location);
                    if (index < 0)
                        return;
                    bool again;
                    lock (gui.Sync)
                    {
                        again = index == selected;
                        selected = index;
                    }
                    gui.Raise(again ? GUIEvent.ListBoxSelectedAgain : GUIEvent.ListBoxChanged, this);
                };
            }
        }
    }

    public class IGUIEnvironment
    {
        internal readonly object Sync = new object();
        internal bool Changed;
        private readonly IrrlichtDevice device;
        private readonly List<Element> elements = new List<Element>();

        internal IGUIEnvironment(IrrlichtDevice device)
        {
            this.device = device;
            Skin = new IGUISkin();
        }

        public IGUISkin Skin { get; set; }

        public IGUISkin CreateSkin(SkinType type)
        {
            // The type is ignored and a skin with no colours set comes back, unlike Irrlicht,
            // where the type chooses the skin's look.
            return new IGUISkin();
        }

        /// <summary>
        /// No font file is read; the window's own font is used.
        /// </summary>
        public IGUIFont GetFont(string path)
        {
            return new IGUIFont(path);
        }

        public void DrawAll()
        {
            lock (Sync)
                foreach (Element e in elements)
                    e.DrawInto(device.Window);
        }

        public IGUIElement AddButton(Rect rect, IGUIElement parent, int id, string text)
        {
            // The parent argument is ignored here and in every other Add method, so each control
            // sits directly on the canvas.
            return Add(new Element(this, id, text, rect, () => new Button { FlatStyle = FlatStyle.Standard, BackColor = System.Drawing.SystemColors.Control, ForeColor = System.Drawing.Color.Black }));
        }

        public IGUIStaticText AddStaticText(string text, Rect rect, bool border, bool wordWrap, IGUIElement parent, int id)
        {
            return Add(new Element(this, id, text, rect, () => new Label { BorderStyle = border ? BorderStyle.FixedSingle : BorderStyle.None, BackColor = border ? System.Drawing.Color.Black : System.Drawing.Color.Transparent, ForeColor = System.Drawing.Color.White }));
        }

        public IGUIStaticText AddStaticText(string text, Rect rect, bool border)
        {
            return AddStaticText(text, rect, border, true, null, -1);
        }

        public IGUIElement AddEditBox(string text, Rect rect, bool border, IGUIElement parent, int id)
        {
            return Add(new Element(this, id, text, rect, () => new TextBox { AutoSize = false, BackColor = System.Drawing.Color.White, ForeColor = System.Drawing.Color.Black, BorderStyle = border ? BorderStyle.FixedSingle : BorderStyle.None }));
        }

        public IGUIListBox AddListBox(Rect rect, IGUIElement parent, int id, bool drawBackground)
        {
            return Add(new Element(this, id, "", rect, () => new ListBox { IntegralHeight = false, BackColor = System.Drawing.Color.White, ForeColor = System.Drawing.Color.Black }));
        }

        public IGUIElement AddScrollBar(bool horizontal, Rect rect, IGUIElement parent, int id)
        {
            return Add(new Element(this, id, "", rect, () => horizontal ? (Control)new HScrollBar() : new VScrollBar()));
        }

        public IGUIElement AddImage(ITexture image, Position2D position, bool useAlpha, IGUIElement parent, int id)
        {
            // The texture and alpha flag are ignored: a bordered 250 by 250 panel stands in for
            // the image, unlike Irrlicht, which sizes the image from its texture.
            return Add(new Element(this, id, "", new Rect(position.X, position.Y, position.X + 250, position.Y + 250), () => new Panel { BorderStyle = BorderStyle.FixedSingle }));
        }

        private Element Add(Element e)
        {
            lock (Sync)
            {
                elements.Add(e);
                Changed = true;
            }
            return e;
        }

        internal void Raise(GUIEvent type, IGUIElement caller)
        {
            device.Post(new Event { Type = EventType.GUIEvent, GUIEventType = type, GUIEventCaller = caller });
        }

        /// <summary>
        /// Brings the window's controls in line with the elements.
        /// </summary>
        internal void Apply()
        {
            lock (Sync)
            {
                if (!Changed)
                    return;
                Changed = false;
                Control canvas = device.Window.Canvas;
                canvas.SuspendLayout();
                elements.RemoveAll(e => !e.Apply(canvas));
                canvas.ResumeLayout();
                // Keys keep reaching the window when the control that had the focus is removed.
                if (!device.Window.ContainsFocus)
                    device.Window.Focus();
            }
        }
    }
}
