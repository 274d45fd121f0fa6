using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Irrlicht;
using Irrlicht.GUI;
using Rescue;
using Rescue.Engine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rescue.Tests
{
    /// <summary>
    /// Builds engines the way Program.Main does, from the folder the program starts in, and drives
    /// them through their device's event receiver.
    /// </summary>
    static class Sim
    {
        public static readonly string Root = FindRoot();
        public static readonly string Bin = Path.Combine(Root, "002_Rescue", "src", "bin", "Debug");
        public static readonly StringWriter Out = new StringWriter();

        static Sim()
        {
            Environment.CurrentDirectory = Bin;
            Console.SetOut(TextWriter.Synchronized(Out));
            Thread watchdog = new Thread(CloseErrorBoxes);
            watchdog.IsBackground = true;
            watchdog.Start();
        }

        public static readonly List<string> ErrorBoxes = new List<string>();

        /// <summary>
        /// Error boxes are modal: each one is read and closed, as a user would.
        /// </summary>
        static void CloseErrorBoxes()
        {
            while (true)
            {
                Thread.Sleep(300);
                try
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        if (f.GetType().Name == "MessageBoxForm")
                            f.BeginInvoke(new MethodInvoker(() =>
                            {
                                lock (ErrorBoxes)
                                    ErrorBoxes.Add(string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)) + " " + f.Text);
                                f.Close();
                            }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Rescue.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static Engine.Engine Start(Program.Modes mode)
        {
            Program.Mode = mode;
            if (Program.DumbForm == null)
            {
                Program.DumbForm = new Form();
                IntPtr handle = Program.DumbForm.Handle;
            }
            Engine.Engine engine = new Engine.Engine();
            SetProgramEngine(engine);
            engine.Tick();
            return engine;
        }

        /// <summary>
        /// Program.Exit ends the engine that Program.Main made; tests name which one that is.
        /// </summary>
        public static void SetProgramEngine(Engine.Engine engine)
        {
            typeof(Program).GetField("engine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, engine);
        }

        public static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(o);
                PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (p != null)
                    return (T)p.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        public static object Get(object o, string name)
        {
            return Get<object>(o, name);
        }

        public static IrrlichtDevice Device(Engine.Engine e)
        {
            return e.graphicsManager.device;
        }

        public static void Send(Engine.Engine e, Event ev)
        {
            Device(e).EventReceiver.OnEvent(ev);
        }

        public static void Click(Engine.Engine e, IGUIElement element)
        {
            Send(e, new Event { Type = EventType.GUIEvent, GUIEventType = GUIEvent.ButtonClicked, GUIEventCaller = element });
        }

        /// <summary>
        /// A click on the row that the list already highlights is "selected again", as the
        /// device's list reports it.
        /// </summary>
        public static void Pick(Engine.Engine e, IGUIListBox list, int index)
        {
            GUIEvent type = list.Selected == index ? GUIEvent.ListBoxSelectedAgain : GUIEvent.ListBoxChanged;
            list.Selected = index;
            Send(e, new Event { Type = EventType.GUIEvent, GUIEventType = type, GUIEventCaller = list });
        }

        /// <summary>
        /// Queues an event on the device, as its window does, and ticks the engine once, so the
        /// event reaches the program through the device's own Run().
        /// </summary>
        public static void Post(Engine.Engine e, Event ev)
        {
            typeof(IrrlichtDevice).GetMethod("Post", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Device(e), new object[] { ev });
            e.Tick();
        }

        public static void Key(Engine.Engine e, KeyCode key, bool down = true)
        {
            Send(e, new Event { Type = EventType.KeyInput, Key = key, KeyPressedDown = down });
        }

        /// <summary>
        /// Ticks the engines until the condition holds, for at most the given seconds.
        /// </summary>
        public static bool Until(Func<bool> condition, double seconds, params Engine.Engine[] engines)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                foreach (Engine.Engine e in engines)
                    if (e.State != Engine.Engine.States.Terminated)
                        e.Tick();
                if (engines.Length == 0)
                    Thread.Sleep(10);
            }
            return true;
        }

        public static void Run(double seconds, params Engine.Engine[] engines)
        {
            Until(() => false, seconds, engines);
        }

        public static string Output
        {
            get { return Out.ToString(); }
        }
    }

    /// <summary>
    /// Runs a class's tests in the order of their names.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }
}
