/*
 * Shows the error-handling window, logs one gripper-initialisation error with the detail
 * "timeout", prints the resulting message and the daily log file name, then runs the window's
 * message loop until a two-second timer ends it.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.Examples.ErrorHandle
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form_ErrorHandlingManager window = Form_ErrorHandlingManager.GetSingleton();
            window.Show();
            ErrorHandlingManager.ErrorLog(eAcqERROR.GRIPPER_INIT_ERROR, "timeout");
            Console.Write(ErrorHandlingManager.ErrorLogMessage);
            Console.WriteLine("Daily log file: " + Form_ErrorHandlingManager.LogFileName);

            // show the window for two seconds, then quit
            var timer = new Timer { Interval = 2000 };
            timer.Tick += (s, e) => Application.Exit();
            timer.Start();
            Application.Run(window);
        }
    }
}
