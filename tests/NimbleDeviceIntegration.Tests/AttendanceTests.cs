/*
 * Exercises ZKFPAttendanceForm, the kiosk window, through its private controls and handlers
 * reached by reflection via Ui. A press is made by writing a template to the file the ZKFP_READER
 * variable names; it must match the enrolled file FILE_{id}_1.txt in the device template folder,
 * and the outcome appears in lblStatus, which the tests poll while pumping messages. Accepted
 * punches reach the server's stored logs; with the API address unreachable, a punch is appended
 * encrypted to AttendanceLog.txt and sent on a later timer run. Each test opens one form into
 * _form, which Dispose tears down.
 */
using Nimble.AppCore.Helpers;
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegrationApp.Forms;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// The kiosk window with the fingerprint reader stand-in: a finger is a template file put at
    /// ZKFP_READER.
    /// </summary>
    [Collection("StandIns")]
    public class AttendanceTests : IDisposable
    {
        /// <summary>
        /// One reader file in the temp folder serves every test; each press overwrites its content.
        /// </summary>
        private static readonly string Finger = Path.Combine(Path.GetTempPath(), "zkfp-finger.txt");
        private ZKFPAttendanceForm _form;

        private ZKFPAttendanceForm OpenKiosk(bool withReader = true)
        {
            // Set before the form is built; null removes the variable so the form finds no reader.
            Environment.SetEnvironmentVariable("ZKFP_READER", withReader ? Finger : null);
            _form = new ZKFPAttendanceForm();
            _form.Show();
            return _form;
        }

        private static string Status(Form form) => Ui.Get<Label>(form, "lblStatus").Text;

        /// <summary>
        /// Starts a session, checks the prompt appears, then presses.
        /// </summary>
        private static void StartAndPress(ZKFPAttendanceForm form, string enrollId, string template, string expectedStatus)
        {
            Ui.Get<Button>(form, "BtnAttendance").PerformClick();
            Assert.Equal("Please enter enroll number and press finger.", Status(form));
            Press(form, enrollId, template, expectedStatus);
        }

        private static void Press(ZKFPAttendanceForm form, string enrollId, string template, string expectedStatus)
        {
            Ui.Get<TextBox>(form, "EnrollNumberTextbox").Text = enrollId;
            File.WriteAllText(Finger, template);
            // Waits, up to Ui.WaitFor's default 20 seconds, for the status the press should
            // produce.
            Ui.WaitFor(() => Status(form) == expectedStatus);
        }

        /// <summary>
        /// Closes the kiosk after each test, failed or not, so its capture thread does not take the
        /// next test's finger.
        /// </summary>
        public void Dispose()
        {
            Ui.Call(_form, "btnFinalize_Click");
            // The timer field is null when no session was started, hence the null-conditional
            // dispose.
            Ui.Get<System.Threading.Timer>(_form, "_timerThread")?.Dispose();
            _form.Dispose();
        }

        /// <summary>
        /// The "_1" file for an enroll id is the template a press is matched against.
        /// </summary>
        private static void WriteTemplate(string enrollId, string template) =>
            File.WriteAllText(DIACommonHelper.GetDeviceTemplatePath() + $"FILE_{enrollId}_1.txt", template);

        [Fact]
        public void StartAttendance_AsksForAFingerOnlyWithAReaderAttached()
        {
            var form = OpenKiosk(withReader: false);
            Ui.Get<Button>(form, "BtnAttendance").PerformClick();
            Assert.Equal("No device connected!", Status(form));

            // Attaching the reader afterwards and pressing Enter ('\r') in the enroll box starts
            // the session.
            Environment.SetEnvironmentVariable("ZKFP_READER", Finger);
            Ui.Call(form, "EnrollNumberTextbox_KeyPress", new KeyPressEventArgs('\r'));
            Assert.Equal("Please enter enroll number and press finger.", Status(form));

            // Starting again disposes the last session's upload timer.
            var timer = Ui.Get<System.Threading.Timer>(form, "_timerThread");
            Ui.Get<Button>(form, "BtnAttendance").PerformClick();
            // Change on a disposed Timer throws ObjectDisposedException, which proves the second
            // start disposed it.
            Assert.Throws<ObjectDisposedException>(() => timer.Change(0, 0));
        }

        [Fact]
        public void MarkAttendance_PushesTheMatchingPunchWithNepalTime()
        {
            WriteTemplate("301", "VGVtcGxhdGUgb2YgMzAx");
            var form = OpenKiosk();
            StartAndPress(form, "301", "VGVtcGxhdGUgb2YgMzAx", "Attendance Successful for Enrollment ID: 301");

            // Single also proves the punch was stored exactly once.
            var log = StandIns.Stored("logs").Single(l => (int)l["AttEnrollID"] == 301);
            // A kiosk punch goes to device 1 as a real-time log with download source "4".
            Assert.Equal((1, true, "4"), ((int)log["DeviceID"], (bool)log["isRealTimeLog"], (string)log["DownloadSource"]));
            DateTime punch = DateTime.ParseExact($"{log["LogDate"]} {log["LogTime"]}", "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // 345 minutes is 5 h 45 min ahead of UTC; at 10:00 UTC the punch must read between
            // 15:43 and 15:47.
            Assert.InRange((punch - DateTime.UtcNow.AddMinutes(345)).TotalMinutes, -2, 2);
        }

        [Fact]
        public void MarkAttendance_RejectsAnotherFingerAndAnEmptyEnrollBox()
        {
            WriteTemplate("302", "VGVtcGxhdGUgb2YgMzAy");
            var form = OpenKiosk();
            // A different template fails identification for the typed enroll id.
            StartAndPress(form, "302", "U29tZWJvZHkgZWxzZSdzIGZpbmdlcg==", "Employee Identification failed for Enrollment ID: 302");
            // With the enroll box empty, even the right finger only gets the prompt for an id.
            Press(form, "", "VGVtcGxhdGUgb2YgMzAy", "Please enter Enrollment ID.");
            Assert.DoesNotContain(StandIns.Stored("logs"), l => (int)l["AttEnrollID"] == 302);
        }

        [Fact]
        public void OfflinePunch_IsLoggedEncryptedAndPushedByTheNextTimerRun()
        {
            string logFile = DIACommonHelper.GetDeviceLogsPath() + "AttendanceLog.txt";
            // Deleting the log first lets Assert.Single see only this punch's line.
            File.Delete(logFile);
            WriteTemplate("303", "VGVtcGxhdGUgb2YgMzAz");
            var form = OpenKiosk();
            string apiUrl = BaseApiConsumeHelper.AppConfigModel.ApiBaseUrl;
            // Nothing in these tests listens on port 5199, so the push fails and the punch is kept
            // locally.
            BaseApiConsumeHelper.AppConfigModel.ApiBaseUrl = "http://127.0.0.1:5199/api/DeviceIntegration/";
            try
            {
                // The kiosk still reports success while the punch only sits in the local file.
                StartAndPress(form, "303", "VGVtcGxhdGUgb2YgMzAz", "Attendance Successful for Enrollment ID: 303");
                string line = Assert.Single(File.ReadAllLines(logFile));
                // The line decrypts with this passphrase to text that begins with the enroll id
                // and "::".
                Assert.StartsWith("303::", CryptorEngine.Decrypt(line, true, "YOUR_ENCRYPTION_KEY"));
            }
            finally
            {
                // The address is restored before the timer runs, so that run can reach the server.
                BaseApiConsumeHelper.AppConfigModel.ApiBaseUrl = apiUrl;
            }
            // The next timer run is started now that the line is on disk, so it cannot meet the
            // punch's append; the length is read without opening the file that run rewrites.
            Ui.Get<System.Threading.Timer>(form, "_timerThread").Change(0, -1);
            // Done when the server has the punch and the local file has been emptied.
            Ui.WaitFor(() => StandIns.Stored("logs").Any(l => (int)l["AttEnrollID"] == 303) && new FileInfo(logFile).Length == 0);
            // A punch sent from the file is stored with isRealTimeLog false, unlike a live one.
            Assert.False((bool)StandIns.Stored("logs").Single(l => (int)l["AttEnrollID"] == 303)["isRealTimeLog"]);
        }

        [Fact]
        public void KioskLoad_ShowsTheServersRefusalOfTheDefaultLogin()
        {
            string password = BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd;
            // The kiosk logs in with the default password on load; a wrong one makes that login
            // fail.
            BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd = "wrong";
            // Catches and answers the error box, which would otherwise block the load.
            using var boxes = new MessageBoxes();
            try
            {
                OpenKiosk();
            }
            finally
            {
                BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd = password;
            }
            Assert.Contains(boxes.Texts, t => t.StartsWith("Unable to Login with error \n") && t.Contains("Invalid user name or password."));
        }
    }
}
