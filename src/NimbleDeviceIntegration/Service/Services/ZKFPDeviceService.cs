using Nimble.AppCore.Helpers;
using Nimble.Modules.Attendance.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NimbleDeviceIntegration.Service.Services
{
    /// <summary>
    /// Pushes the punches of the USB fingerprint reader at the kiosk to the server, and the
    /// offline log that the kiosk writes when the server can't be reached.
    /// </summary>
    public class ZKFPDeviceService
    {
        /// <summary>
        /// The key the kiosk encrypts its offline log lines with.
        /// </summary>
        private const string OfflineLogKey = "YOUR_ENCRYPTION_KEY";
        private readonly int _deviceId;
        private readonly ApiCommunicationService _apiService;

        public ZKFPDeviceService(int deviceId)
        {
            _deviceId = deviceId;
            _apiService = new ApiCommunicationService();
        }

        /// <summary>
        /// Pushes one punch as a real-time log. A server that can't be reached gives an error
        /// response, not an exception.
        /// </summary>
        public ClientResponse AutoSaveDeviceLogs(string enrollId, string punchTime, int verifyMode, string applicationType)
        {
            try
            {
                var log = CreateLog(enrollId, punchTime);
                log.DirectionFromDevice = verifyMode.ToString();
                log.DownloadSource = applicationType;
                return _apiService.PushLogsToServer(new List<DeviceRawLog> { log }, _deviceId, true).Result;
            }
            catch (Exception ex)
            {
                return new ClientResponse().Set(ex.GetBaseException().Message, "error", "Auto Save Device Logs");
            }
        }

        /// <summary>
        /// Pushes the lines of the offline AttendanceLog.txt and removes them once the server
        /// has them. True when nothing is left to push.
        /// </summary>
        public async Task<bool> DownloadLogsAndPushToServer()
        {
            string logFile = Path.Combine(DIACommonHelper.GetDeviceLogsPath(), "AttendanceLog.txt");
            if (!File.Exists(logFile))
                return true;

            string[] lines = File.ReadAllLines(logFile);
            List<DeviceRawLog> logs = lines
                .Select(line => CryptorEngine.Decrypt(line.Trim(), true, OfflineLogKey).Split(new[] { "::" }, StringSplitOptions.None))
                .Where(parts => parts.Length == 2)
                .Select(parts => CreateLog(parts[0], parts[1]))
                .ToList();
            if (logs.Count > 0)
            {
                ClientResponse response = await _apiService.PushLogsToServer(logs, _deviceId, false).ConfigureAwait(false);
                if (!response.IsSuccess)
                    return false;
            }

            // The kiosk only appends, so the lines read above are the first ones of the file.
            File.WriteAllLines(logFile, File.ReadAllLines(logFile).Skip(lines.Length));
            return true;
        }

        /// <summary>
        /// punchTime is the kiosk's "MM/dd/yyyy HH:mm:ss" in the current culture.
        /// </summary>
        private DeviceRawLog CreateLog(string enrollId, string punchTime)
        {
            DateTime punch = DateTime.ParseExact(punchTime, "MM/dd/yyyy HH:mm:ss", CultureInfo.CurrentCulture);
            return new DeviceRawLog
            {
                DeviceID = _deviceId,
                AttEnrollID = Convert.ToInt32(enrollId),
                LogDate = punch.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                LogTime = punch.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                DownloadDate = DateTime.Now
            };
        }
    }
}
