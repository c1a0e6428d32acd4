/*
 * Records fingerprint attendance: the user types an enrollment number and presses a finger, and
 * the form matches the scan against that number's stored templates and saves a punch. Starting a
 * session first ends any earlier one, then initializes the SDK, opens the first reader and an
 * in-memory template cache, and starts a background capture thread and a one-minute timer that
 * uploads device logs through a BackgroundWorker. The capture thread only acquires images; each
 * good capture is sent to the window as a custom message, so loading templates, identifying and
 * saving all happen on the UI thread. A punch the service does not accept is appended, encrypted,
 * to a local log file. btnFinalize_Click must run before the reader is reopened; the login link
 * and a cancelled close also call it.
 */
using Nimble.AppCore.Helpers;
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using NimbleDeviceIntegration.Service.Services;
using libzkfpcsharp;
using NimbleDeviceIntegrationApp.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace NimbleDeviceIntegrationApp.Forms
{
    public partial class ZKFPAttendanceForm : Form
    {
        #region Global Variable(s)

        /// <summary>
        /// Set by btnFinalize_Click and cleared only when a new capture thread starts; the capture
        /// loop checks it on every 200 ms pass.
        /// </summary>
        private bool bIsTimeToDie = false;
        private Thread captureThread;
        private bool IsRegister = false;
        private bool bIdentify = true;
        private bool IsAutoOpen = false;
        private bool IsRepeatedAttd = false;
        /// <summary>
        /// Raw image buffer for AcquireFingerprint, sized width × height from the reader in
        /// btnOpen_Click; for example, a 300 × 400 reader would give 120,000 bytes.
        /// </summary>
        private byte[] FPBuffer;
        private int RegisterCount = 0;
        private const int REGISTER_FINGER_COUNT = 3;
        private static int USED = 0;
        private byte[][] RegTmps = new byte[REGISTER_FINGER_COUNT][];
        private byte[] RegTmp = new byte[2048];
        /// <summary>
        /// Template of the latest capture, written by the capture thread and read by DefWndProc.
        /// SendMessage waits for the UI thread to handle the message, so the next capture cannot
        /// overwrite it during a match.
        /// </summary>
        private byte[] CapTmp = new byte[2048];
        /// <summary>
        /// Passed by ref to AcquireFingerprint, so it is set back to the full buffer size before
        /// every capture.
        /// </summary>
        private int cbCapTmp = 2048;
        private int cbRegTmp = 0;
        private int iFid = 1;
        private nint mDevHandle = IntPtr.Zero;
        /// <summary>
        /// In-memory template cache from DBInit; DefWndProc fills it for one enrollment number and
        /// clears it after each identification.
        /// </summary>
        private nint mDBHandle = IntPtr.Zero;
        /// <summary>
        /// Window handle read on the UI thread at load, so the capture thread can send messages to
        /// it without touching the control.
        /// </summary>
        private nint FormHandle = IntPtr.Zero;
        private int mfpWidth = 0;
        private int mfpHeight = 0;
        private int mfpDpi = 0;
        private string message = string.Empty;
        private readonly BackgroundWorker worker;
        private readonly ApiCommunicationService _apiService;
        private readonly ZKFPDeviceService _zkfpService;
        private DirectoryInfo _attdLogsDirectory;
        private DirectoryInfo _tempDirectory;
        private ClientResponse _response;
        private readonly SecurityService _security;
        private System.Threading.Timer _timerThread;
        /// <summary>
        /// Milliseconds between upload runs started by the timer.
        /// </summary>
        private int _period = 60000;
        /// <summary>
        /// Application-defined message id just above WM_USER (0x0400); the capture thread sends it
        /// and DefWndProc handles it.
        /// </summary>
        private const int MESSAGE_CAPTURED_OK = 0x0400 + 6;
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(nint hwnd, int wMsg, nint wParam, nint lParam);
        #endregion

        #region Constructor

        public ZKFPAttendanceForm()
        {
            InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(ZKFPAttendanceForm_FormClosing);
            worker = new BackgroundWorker();
            _apiService = new ApiCommunicationService();
            _zkfpService = new ZKFPDeviceService(1);
            _tempDirectory = new DirectoryInfo(DIACommonHelper.GetDeviceTemplatePath());
            _attdLogsDirectory = new DirectoryInfo(DIACommonHelper.GetDeviceLogsPath());
            _response = new ClientResponse();
            _security = new SecurityService();
            worker.WorkerReportsProgress = true;
            // DoWork is the periodic log upload that UploadBulkLogs triggers through the timer.
            worker.DoWork += worker_DoWork;
        }
        #endregion


        private void AttendanceForm_Load(object sender, EventArgs e)
        {
            // Cached here for DoCapture, which runs on another thread.
            FormHandle = this.Handle;
            LoginModel model = new LoginModel()
            {
                User = BaseApiConsumeHelper.AppConfigModel.DefaultLoginUser,
                Pass = BaseApiConsumeHelper.AppConfigModel.DefaultLoginPwd,
                MobileIdentity = "DIA"
            };
            try
            {
                // .Result blocks the UI thread until the login task ends. Any exception, including
                // one the task rethrows wrapped, lands in the catch and is only reported, so the
                // form stays open.
                if (_security.Login(model).Result)
                {
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Login with error \n" + ex.Message);
            }
        }

        private void UploadBulkLogs()
        {
            // The last session's timer is disposed. The new one is armed once it is assigned, then
            // fires at once and every _period ms (60 s).
            _timerThread?.Dispose();
            _timerThread = new System.Threading.Timer(_ =>
            {
                // The timer is paused while the worker starts and rearmed afterwards, so callbacks
                // cannot pile up; if the last upload is still running, this tick is skipped rather
                // than queued.
                _timerThread.Change(Timeout.Infinite, Timeout.Infinite);
                if (!worker.IsBusy)
                {
                    worker.RunWorkerAsync();
                }
                _timerThread.Change(_period, _period);
            }, null, Timeout.Infinite, _period);
            _timerThread.Change(0, _period);

        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // DoWork waits for the upload, so the worker stays busy until it ends.
                Task.Run(() =>
                {
                    return ProcessDownload();
                }).Wait();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the status label is updated through BeginInvoke. Any
        /// failure is reported there and turned into false.
        /// </summary>
        private async Task<bool> ProcessDownload()
        {
            try
            {
                return (await _zkfpService.DownloadLogsAndPushToServer());
            }
            catch (Exception ex)
            {
                lblStatus.BeginInvoke(new Action(() => lblStatus.Text = "Unable to download with Error: " + ex.Message));
                return false;
            }
        }
        #region Button Event(s)

        private void BtnAttendance_Click(object sender, EventArgs e)
        {
            int ret = zkfperrdef.ZKFP_ERR_OK;

            // Ends any running session first by stopping capture, pausing uploads and closing the
            // reader, so Init and OpenDevice start from a fresh SDK state.
            btnFinalize_Click(sender, e);
            // Stays disabled until btnOpen_Click or one of the failure paths below enables it
            // again.
            this.BtnAttendance.Enabled = false;
            if ((ret = zkfp2.Init()) == zkfperrdef.ZKFP_ERR_OK)
            {
                int nCount = zkfp2.GetDeviceCount();
                if (nCount > 0)
                {
                    btnOpen_Click(sender, e);
                }
                else
                {
                    // With zero readers, the Init that just succeeded is undone at once.
                    zkfp2.Terminate();
                    AppCommonHelper.ShowStatusBar(lblStatus, "No device connected!", false);
                    this.BtnAttendance.Enabled = true;
                }
            }
            else
            {
                AppCommonHelper.ShowStatusBar(lblStatus, "Initialize fail, ret = " + ret + "!", false);
                this.BtnAttendance.Enabled = true;
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            int ret = zkfp.ZKFP_ERR_OK;
            nint hDevice = IntPtr.Zero;

            // Opens the reader at index 0, the first one found. A failed open is only recorded in
            // _response, so the setup below still runs.
            mDevHandle = hDevice = zkfp2.OpenDevice(0);
            if (IntPtr.Zero == hDevice)
            {
                _response.StatusType = "error";
                _response.Message = "Open Device failed";
            }
            else
            {
                _response.StatusType = "success";
                _response.Message = "Please enter enroll number and press finger.";
                AppCommonHelper.ShowStatusBar(lblStatus, _response.Message ?? "", true);
                this.BtnAttendance.Enabled = true;
            }
            nint hDBCache = IntPtr.Zero;
            // A failed cache init closes the reader and overwrites a success status with an error,
            // so no capture thread or timer starts below.
            mDBHandle = hDBCache = zkfp2.DBInit();
            if (IntPtr.Zero == hDBCache)
            {
                zkfp2.CloseDevice(mDevHandle);
                mDevHandle = IntPtr.Zero;
                _response.StatusType = "error";
                _response.Message = "Init DB failed";
            }

            // Resets the registration counters and gives each of the three template slots a fresh
            // 2048-byte buffer.
            RegisterCount = 0;
            cbRegTmp = 0;
            iFid = 1;
            for (int i = 0; i < REGISTER_FINGER_COUNT; i++)
            {
                RegTmps[i] = new byte[2048];
            }

            // Each query fills the 4-byte buffer, which ByteArray2Int turns into an int. Because
            // size is passed by ref, it is set back to 4 before each call.
            byte[] paramValue = new byte[4];
            int size = 4;
            zkfp2.GetParameters(mDevHandle, 1, paramValue, ref size);
            zkfp2.ByteArray2Int(paramValue, ref mfpWidth);

            size = 4;
            zkfp2.GetParameters(mDevHandle, 2, paramValue, ref size);
            zkfp2.ByteArray2Int(paramValue, ref mfpHeight);
            FPBuffer = new byte[mfpWidth * mfpHeight];

            size = 4;
            zkfp2.GetParameters(mDevHandle, 3, paramValue, ref size);
            zkfp2.ByteArray2Int(paramValue, ref mfpDpi);

            IsAutoOpen = false;


            // Uploads and capture start only on success, and the timer's first tick runs at once.
            if (_response.StatusType == "success")
            {
                UploadBulkLogs();

                captureThread = new Thread(new ThreadStart(DoCapture));
                captureThread.IsBackground = true;
                // Cleared just before Start, since btnFinalize_Click left it set.
                bIsTimeToDie = false;
                captureThread.Start();
            }
            else
            {
                this.BtnAttendance.Enabled = true;
                AppCommonHelper.ShowStatusBar(lblStatus, _response.Message ?? "", false);
            }
        }

        /// <summary>
        /// Polls the reader every 200 ms until bIsTimeToDie is set or a newer session's thread has
        /// replaced this one; matching is handed to the UI thread.
        /// </summary>
        private void DoCapture()
        {
            while (!bIsTimeToDie && captureThread == Thread.CurrentThread)
            {
                try
                {
                    cbCapTmp = 2048;
                    // Each pass polls once; a read that returns anything but OK just waits for the
                    // next pass.
                    int ret = zkfp2.AcquireFingerprint(mDevHandle, FPBuffer, CapTmp, ref cbCapTmp);
                    if (ret == zkfp.ZKFP_ERR_OK)
                    {
                        // SendMessage blocks until DefWndProc has finished matching, so captures
                        // are handled one at a time.
                        SendMessage(FormHandle, MESSAGE_CAPTURED_OK, IntPtr.Zero, IntPtr.Zero);
                    }
                    Thread.Sleep(200);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// MESSAGE_CAPTURED_OK arrives here because the form's WndProc passes messages it does not
        /// handle on to DefWndProc. This runs on the UI thread, so controls are used directly; all
        /// other messages go to the base.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {

            switch (m.Msg)
            {
                case MESSAGE_CAPTURED_OK:
                    {
                        AppCommonHelper.ShowStatusBar(lblStatus, $"Processing......", true);
                        string AttEnrollID = EnrollNumberTextbox.Text.Trim();
                        int fid = 0, score = 0;

                        // Without a number nothing is loaded or matched; the scan is dropped and
                        // the cache is left as it was.
                        if (string.IsNullOrEmpty(AttEnrollID))
                        {
                            AppCommonHelper.ShowStatusBar(lblStatus, "Please enter Enrollment ID.", false);
                            return;
                        }

                        // Keeps only template files whose names hold FILE_<number>_<digits>, so
                        // the cache gets this number's templates alone.
                        List<string> tempFileList = _tempDirectory.GetFiles("*.txt").Where(wh => IsTemplateFileOf(wh.Name, AttEnrollID)).Select(x => x.FullName).ToList();
                        int ret = zkfp.ZKFP_ERR_OK;
                        HashSet<int> loadedTempIds = new HashSet<int>();
                        foreach (var filePath in tempFileList)
                        {
                            // Each file holds one template as a Base64 string, decoded into the
                            // blob that DBAdd takes.
                            var all_data = System.IO.File.ReadAllText(filePath);
                            var refTemp = zkfp.Base64String2Blob(all_data);
                            string filename = filePath.Substring(filePath.LastIndexOf('\\') + 1);
                            // For "FILE_15_2.txt" the suffix is "2", and the template id is 2. The
                            // cache holds only this employee's templates, so the suffix tells them
                            // apart, and an enrollment number of any length fits the int id.
                            var splitTempCount = filename.Split('_').Last().Split('.').First();
                            // IsTemplateFileOf has already made the suffix all digits, so this
                            // parses it as a number.
                            int tempId = Convert.ToInt32(splitTempCount);
                            ret = zkfp2.DBAdd(mDBHandle, tempId, refTemp);
                            loadedTempIds.Add(tempId);
                        }


                        if (bIdentify)
                        {
                            // DBIdentify gives the best-matching id in fid, and a match counts
                            // only if that id was loaded for this number. With no template files,
                            // loadedTempIds is empty and the else branch runs.
                            ret = zkfp2.DBIdentify(mDBHandle, CapTmp, ref fid, ref score);
                            if (zkfp.ZKFP_ERR_OK == ret && loadedTempIds.Contains(fid))
                            {
                                // The punch time is the current UTC time converted to the Nepal
                                // Standard Time zone and formatted as month/day/year with a
                                // 24-hour clock; logMessage joins the number and the time with
                                // "::".
                                var tzi = TimeZoneInfo.FindSystemTimeZoneById("Nepal Standard Time");
                                var datetime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, tzi);
                                var punchTime = datetime.ToString("MM/dd/yyyy HH:mm:ss");
                                var applicationType = "4";
                                var verifyMode = 2;
                                string logMessage = $"{AttEnrollID}::{punchTime}";
                                _response = _zkfpService.AutoSaveDeviceLogs(AttEnrollID, punchTime, verifyMode, applicationType);
                                // When the service does not report success, the punch is kept
                                // locally: the file is opened or created, the stream is moved to
                                // its end, and one encrypted line is appended.
                                if (!_response.IsSuccess)
                                {
                                    using (FileStream fs = new($"{_attdLogsDirectory}\\AttendanceLog.txt", FileMode.OpenOrCreate, FileAccess.ReadWrite))
                                    {
                                        var sw = new StreamWriter(fs);
                                        sw.BaseStream.Seek(0, SeekOrigin.End);
                                        sw.WriteLine("{0}", CryptorEngine.Encrypt(logMessage, true, "YOUR_ENCRYPTION_KEY"));
                                        sw.Close();
                                        fs.Close();
                                        sw.Dispose();
                                        fs.Dispose();
                                    }
                                }
                                // The cache is cleared on both outcomes, so the next capture,
                                // possibly for another number, starts empty.
                                ret = zkfp2.DBClear(mDBHandle);
                                zkfp.ZKFP_ERR_OK = zkfperrdef.ZKFP_ERR_OK;
                                message = "Attendance Successful for Enrollment ID: " + AttEnrollID;
                                AppCommonHelper.ShowStatusBar(lblStatus, message, true);
                            }
                            else
                            {
                                ret = zkfp2.DBClear(mDBHandle);
                                zkfp.ZKFP_ERR_OK = zkfperrdef.ZKFP_ERR_OK;
                                message = "Employee Identification failed for Enrollment ID: " + AttEnrollID;
                                AppCommonHelper.ShowStatusBar(lblStatus, message, false);
                            }

                        }
                        // The custom message is fully handled here and never reaches the base
                        // DefWndProc.
                        return;
                    }

                default:
                    {
                        base.DefWndProc(ref m);
                        break;
                    }
            }
        }

        /// <summary>
        /// Stops the session in order: flag the capture loop, pause the upload timer, wait one
        /// second so the loop, which sleeps 200 ms per pass, can exit before CloseDevice, then
        /// close the reader and shut the SDK down. The timer is only paused here; UploadBulkLogs
        /// disposes it on the next start.
        /// </summary>
        private void btnFinalize_Click(object sender, EventArgs e)
        {
            bIsTimeToDie = true;
            _timerThread?.Change(Timeout.Infinite, Timeout.Infinite);
            RegisterCount = 0;
            Thread.Sleep(1000);
            zkfp2.CloseDevice(mDevHandle);
            zkfp2.Terminate();
            cbRegTmp = 0;
        }
        #endregion
        #region Helper(s)

        /// <summary>
        /// Matches names holding FILE_&lt;enrollId&gt;_ followed by digits only before the
        /// extension. For enrollId 15, FILE_15_2.txt leaves "2" and matches, FILE_155_2.txt has no
        /// FILE_15_ and fails, and FILE_15_2a.txt fails the digit check. Because IndexOf is used,
        /// the prefix may sit anywhere in the name.
        /// </summary>
        private static bool IsTemplateFileOf(string fileName, string enrollId)
        {
            string prefix = "FILE_" + enrollId + "_";
            int start = fileName.IndexOf(prefix, StringComparison.Ordinal);
            if (start < 0)
                return false;
            string rest = Path.GetFileNameWithoutExtension(fileName.Substring(start + prefix.Length));
            return rest.Length > 0 && rest.All(char.IsDigit);
        }

        private void EnrollNumberTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter starts a new session through the button, then trims the typed number.
            if (e.KeyChar == '\r')
            {
                BtnAttendance.PerformClick();
                EnrollNumberTextbox.Text = EnrollNumberTextbox.Text.Trim();
            }
        }
        #endregion


        /// <summary>
        /// Clears the cache and stops the session before handing over to a new LoginForm. This form
        /// is hidden, not closed, so FormClosing does not run.
        /// </summary>
        private void linkLoginForm_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            zkfp2.DBClear(mDBHandle);
            btnFinalize_Click(sender, e);
            LoginForm loginForm = new LoginForm();
            loginForm.Show();
            this.Hide();
        }

        private void ZKFPAttendanceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // On Windows shutdown the close goes ahead with no reader cleanup.
            if (e.CloseReason == CloseReason.WindowsShutDown)
                return;

            // Only a close whose DialogResult is Cancel releases the cache and reader and exits
            // the whole application.
            if (this.DialogResult == DialogResult.Cancel)
            {
                zkfp2.DBClear(mDBHandle);
                btnFinalize_Click(sender, e);
                Application.Exit();
            }
        }
    }
}
