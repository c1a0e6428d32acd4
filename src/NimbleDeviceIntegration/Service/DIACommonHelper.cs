using System;
using System.Configuration;
using System.IO;
using System.Net.NetworkInformation;

namespace NimbleDeviceIntegration.Service
{
    public static class DIACommonHelper
    {
        public static string GetUserPhotoPath() => GetFolder("UserPhotoPath");

        public static string GetDeviceTemplatePath() => GetFolder("DeviceTemplatePath");

        public static string GetDeviceLogsPath() => GetFolder("DeviceLogsPath");

        /// <summary>
        /// True when the address answers a ping.
        /// </summary>
        public static bool IsDeviceOnline(string ip)
        {
            try
            {
                using var ping = new Ping();
                return ping.Send(ip, 2000).Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The folder named by the setting (relative to the program's folder), created when
        /// missing, with a trailing directory separator.
        /// </summary>
        private static string GetFolder(string settingName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[settingName]);
            Directory.CreateDirectory(path);
            return path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
