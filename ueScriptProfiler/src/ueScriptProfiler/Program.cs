using System;
using System.Windows.Forms;

namespace ueScriptProfiler
{
    /** The program's start */
    static class Program
    {
        /**
         * Opens the main window, with the raw profile file named on the command line if there is one
         * Args - Command line arguments
         */
        [STAThread]
        static void Main(string[] Args)
        {
            Application.EnableVisualStyles();
            MainForm Window = new MainForm();
            if (Args.Length > 0)
            {
                Window.LoadFile(Args[0]);
            }
            Application.Run(Window);
        }
    }
}
