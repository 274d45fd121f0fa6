/*
 * Writes sender-tagged messages to the console; Error also shows a message box and calls
 * Application.Exit.
 */
using System;
using System.Windows.Forms;

namespace Rescue.Engine
{
    public static class Logger
    {
        private static void Log(string message)
        {
            Console.WriteLine(message);
            
        }
        
        /// <summary>
        /// MessageBox.Show blocks until dismissed, and only then is Application.Exit called.
        /// </summary>
        public static void Error(object sender, string message)
        {
            Log("Error@" + sender.ToStr()  + " : "+ message);
            MessageBox.Show("Error: " + message);
            Application.Exit();
        }
        public static void Warning(object sender, string message)
        {
            Log("Warning@" + sender.ToStr()  + " : " + message);
        }
        public static void Success(object sender, string message)
        {
            Log("Success@" + sender.ToStr()  + " : " + message);
        }

        /// <summary>
        /// Discards its message.
        /// </summary>
        public static void Test(object sender,string message)
        {
        }
    }
}
