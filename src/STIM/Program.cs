using System;
using System.IO;
using System.Windows.Forms;
using LORDELIX.NamedArgs;

namespace STIM
{
    static class Program
    {
        /// <summary>The values a terminal passes on the command line ("host=MT5;data_path=...").</summary>
        public static CNamedArgs CommandLine = new CNamedArgs();

        /// <summary>The folder of STIM_Log.txt.</summary>
        public static string LogDirectory = AppDomain.CurrentDomain.BaseDirectory;

        [STAThread]
        static void Main()
        {
            CommandLine.AssignFromCommandLine();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
