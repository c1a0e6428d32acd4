using Nimble.AppCore.Helpers;
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegrationApp.Forms;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// The kiosk window with the fingerprint reader stand-in: a finger is a template file put at
    /// ZKFP_READER.
    /// </summary>
    [Collection("StandIns")]
    public class AttendanceTests
    {
        private static readonly string Finger = Path.Combine(Path.GetTempPath(), "zkfp-finger.txt");

        private static ZKFPAttendanceForm OpenKiosk(bool withReader = true)
        {
            Environment.SetEnvironmentVariable("ZKFP_READER", withReader ? Finger : null);
            var form = new ZKFPAttendanceForm();
            form.Show();
            return form;
        }

        private static string Status(Form form) => Ui.Get<Label>(form, "lblStatus").Text;

        private static void StartAndPress(ZKFPAttendanceForm form, string enrollId, string template, string expectedStatus)
        {
            Ui.Get<TextBox>(form, "EnrollNumberTextbox").Text = enrollId;
            Ui.Get<Button>(form, "BtnAttendance").PerformClick();
            Assert.Equal("Please enter enroll number and press finger.", Status(form));
            File.WriteAllText(Finger, template);
            Ui.WaitFor(() => Status(form) == expectedStatus);
        }

        private static void Close(ZKFPAttendanceForm form)
        {
            Ui.Call(form, "btnFinalize_Click");
            Ui.Get<System.Threading.Timer>(form, "_timerThread")?.Dispose();
            form.Dispose();
        }

        private static void WriteTemplate(string enrollId, string template) =>
            File.WriteAllText(DIACommonHelper.GetDeviceTemplatePath() + $"FILE_{enrollId}_1.txt", template);

        [Fact]
        public void StartAttendance_AsksForAFingerOnlyWithAReaderAttached()
        {
            var form = OpenKiosk(withReader: false);
            Ui.Get<Button>(form, "BtnAttendance").PerformClick();
            Assert.Equal("No device connected!", Status(form));

            Environment.SetEnvironmentVariable("ZKFP_READER", Finger);
            Ui.Call(form, "EnrollNumberTextbox_KeyPress", new KeyPressEventArgs('\r'));
            Assert.Equal("Please enter enroll number and press finger.", Status(form));
            Close(form);
        }

        [Fact]
        public void MarkAttendance_PushesTheMatchingPunchWithNepalTime()
        {
            WriteTemplate("301", "VGVtcGxhdGUgb2YgMzAx");
            var form = OpenKiosk();
            StartAndPress(form, "301", "VGVtcGxhdGUgb2YgMzAx", "Attendance Successful for Enrollment ID: 301");
            Close(form);

            var log = StandIns.Stored("logs").Single(l => (int)l["AttEnrollID"] == 301);
            Assert.Equal((1, true, "4"), ((int)log["DeviceID"], (bool)log["isRealTimeLog"], (string)log["DownloadSource"]));
            DateTime punch = DateTime.ParseExact($"{log["LogDate"]} {log["LogTime"]}", "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange((punch - DateTime.UtcNow.AddMinutes(345)).TotalMinutes, -2, 2);
        }

        [Fact]
        public void MarkAttendance_RejectsAnotherFingerAndAnEmptyEnrollBox()
        {
            WriteTemplate("302", "VGVtcGxhdGUgb2YgMzAy");
            var form = OpenKiosk();
            StartAndPress(form, "302", "U29tZWJvZHkgZWxzZSdzIGZpbmdlcg==", "Employee Identification failed for Enrollment ID: 302");
            StartAndPress(form, "", "VGVtcGxhdGUgb2YgMzAy", "Please enter Enrollment ID.");
            Close(form);
            Assert.DoesNotContain(StandIns.Stored("logs"), l => (int)l["AttEnrollID"] == 302);
        }

        [Fact]
        public void OfflinePunch_IsLoggedEncryptedAndPushedByTheNextTimerRun()
        {
            string logFile = DIACommonHelper.GetDeviceLogsPath() + "AttendanceLog.txt";
            File.Delete(logFile);
            WriteTemplate("303", "VGVtcGxhdGUgb2YgMzAz");
            var form = OpenKiosk();
            typeof(ZKFPAttendanceForm).GetField("_period", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, 1000);
            string apiUrl = BaseApiConsumeHelper.AppConfigModel.ApiBaseUrl;
            BaseApiConsumeHelper.AppConfigModel.ApiBaseUrl = "http://127.0.0.1:5199/api/DeviceIntegration/";
            try
            {
                StartAndPress(form, "303", "VGVtcGxhdGUgb2YgMzAz", "Attendance Successful for Enrollment ID: 303");
                string line = Assert.Single(File.ReadAllLines(logFile));
                Assert.StartsWith("303::", CryptorEngine.Decrypt(line, true, "YOUR_ENCRYPTION_KEY"));
            }
            finally
            {
                BaseApiConsumeHelper.AppConfigModel.ApiBaseUrl = apiUrl;
            }
            Ui.WaitFor(() => StandIns.Stored("logs").Any(l => (int)l["AttEnrollID"] == 303) && File.ReadAllText(logFile) == "");
            Close(form);
            Assert.Equal(false, (bool)StandIns.Stored("logs").Single(l => (int)l["AttEnrollID"] == 303)["isRealTimeLog"]);
        }

        [Fact]
        public void KioskLoad_ShowsTheServersRefusalOfTheDefaultLogin()
        {
            string password = BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd;
            BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd = "wrong";
            using var boxes = new MessageBoxes();
            try
            {
                OpenKiosk().Dispose();
            }
            finally
            {
                BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd = password;
            }
            Assert.Contains(boxes.Texts, t => t.StartsWith("Unable to Login with error \n") && t.Contains("Invalid user name or password."));
        }
    }
}
