using NimbleDeviceIntegration.Service.Services;
using System.Drawing;
using System.Windows.Forms;

namespace NimbleDeviceIntegrationApp.Helpers
{
    public static class AppCommonHelper
    {
        /// <summary>
        /// Shows the message on the status label, green for a success and red for a failure.
        /// </summary>
        public static void ShowStatusBar(Label label, string message, bool isSuccess)
        {
            label.Text = message;
            label.BackColor = isSuccess ? Color.Green : Color.Firebrick;
            label.ForeColor = Color.White;
        }

        public static void ClearGrid(DataGridView grid)
        {
            grid.DataSource = null;
        }

        /// <summary>
        /// The service of a ZK terminal; logs it reads are reported under deviceId.
        /// </summary>
        public static IDeviceService GetDeviceInstance(string deviceType, int deviceId)
        {
            return new ZKDeviceService(deviceId);
        }
    }
}
