using System;
using System.Windows.Forms;

namespace PJAppSrv
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The using block disposes the main form after the message loop ends.
            using (MainForm mainForm = new MainForm())
                Application.Run(mainForm);
        }
    }
}
