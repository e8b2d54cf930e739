/*
 * Starts the application on an STA thread with visual styles and runs MainForm's message loop
 * until it closes. A ThreadAbortException escaping the loop is swallowed, so the process exits
 * quietly.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace GartaRel
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new MainForm());
            }
            catch (ThreadAbortException)
            {
            }

        }
    }
}
