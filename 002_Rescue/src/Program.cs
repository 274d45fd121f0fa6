using System;
using Irrlicht;

using Irrlicht.Core;
using Irrlicht.GUI;
using Irrlicht.Scene;
using Irrlicht.Video;
using Rescue.Engine;
using Rescue.Network;
using Rescue;

namespace Rescue
{
    static class Program
    {
		

        static Engine.Engine engine;
		//This form is a "dumb" form. This is a stupid dot net concept. The idea is closing the program when user clicks to X button.
		//This is needed for registering the program to taskbar. We dont require this.
		public static System.Windows.Forms.Form DumbForm;
		
		/// <summary>
		/// STAThread is required because Windows Forms needs a single-threaded apartment.
		/// </summary>
		[STAThread]
		private static void Main1()
		{
			try
			{
				
				System.Windows.Forms.Application.ThreadException+=new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

				IntPtr X;
			
		
				    
				  DumbForm = new System.Windows.Forms.Form();


				 // Reading Handle forces the native window to be created before Show is called.
				 X=DumbForm.Handle;
				
				DumbForm.Left=400;
				DumbForm.Top=250;
				DumbForm.TopMost=true;
				DumbForm.Show();

				engine = new Rescue.Engine.Engine();

				// The engine is driven by a busy loop on this thread. Exit() ends it by setting
				// the state to Terminated.
				while (engine.State != Engine.Engine.States.Terminated)
				{
					engine.Tick();
				}
                engine.Dispose();
								
		}
				catch(Exception)
				{
				}
		}

		public enum Modes
		{
			Normal, TraineeSingle, FacilitatorSingle
		}

		public static Modes Mode=Modes.Normal;


		[STAThread]
		static void Main(string[] args)
		{
			// The first argument names the mode; with none the program starts in Normal mode.
			if (args.Length > 0)
				Mode = (Modes)Enum.Parse(typeof(Modes), args[0]);
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			
			
			IntPtr X;
				
				     
			DumbForm = new System.Windows.Forms.Form();

			X=DumbForm.Handle;

			// Hidden from the taskbar in this entry point, whereas Main1 leaves the form visible
			// there.
			DumbForm.ShowInTaskbar=false;
			DumbForm.Left=400;
			DumbForm.Top=250;
			DumbForm.Show();
			
			engine = new Rescue.Engine.Engine();
			
			while (engine.State != Engine.Engine.States.Terminated)
			{
				engine.Tick();
			}
			engine.Dispose();
								
			
		}

		
		
		/// <summary>
		/// Exits the message loop on any unhandled exception, and any error raised during that exit
		/// is ignored.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				System.Windows.Forms.Application.Exit();
			}
			catch(Exception)
			{
			}
		}

		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
		}

		private static void Application_ApplicationExit(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Only takes effect on the next check of the loop in Main, after the current Tick returns.
		/// </summary>
		public static void Exit()
		{
			engine.State = Engine.Engine.States.Terminated;
		}
		
		public static void ShowDumbForm()
		{
			DumbForm.Show();
		}
	}
}
