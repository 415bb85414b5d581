using System;
using System.Windows.Forms;

namespace GeoAnalyticsLicenseTool
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. The first argument, when given, is the environment hint.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Without arguments the hint is an empty string, never null.
            Application.Run(new MainForm(args.Length > 0 ? args[0] : ""));
        }
    }
}
