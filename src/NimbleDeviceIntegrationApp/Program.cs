using NimbleDeviceIntegrationApp.Forms;
using System;
using System.Windows.Forms;

namespace NimbleDeviceIntegrationApp
{
    internal static class Program
    {
        /// <summary>
        /// Opens the kiosk window; closing it ends the program.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ZKFPAttendanceForm());
        }
    }
}
