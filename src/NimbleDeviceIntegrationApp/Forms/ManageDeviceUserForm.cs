/*
 * Moves device users between the database, reached through ApiCommunicationService, and a
 * biometric device chosen in UploadToDeviceIDCombo, with DeviceUserListGrid as the shared view.
 * Load fills both device combos from the API list and puts a "-" entry with id 0 at the top. Every
 * device action rejects id 0, so that entry means no device chosen. Each device button follows the
 * same steps: parse the combo value, fetch the device info, check the device is online, get an
 * IDeviceService from AppCommonHelper.GetDeviceInstance, connect, do the work and disconnect.
 * Upload and picture download read the grid's selected rows, so the grid has to be filled first.
 * API calls block on Result on the UI thread, except in the upload, whose device work runs on a
 * background task.
 */
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using NimbleDeviceIntegration.Service.Services;
using NimbleDeviceIntegrationApp.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace NimbleDeviceIntegrationApp.Forms
{
    public partial class ManageDeviceUserForm : Form
    {
        /// <summary>
        /// Created once in the constructor after the permission check, and used by every handler
        /// for device and user lookups.
        /// </summary>
        private readonly ApiCommunicationService _apiService;
        /// <summary>
        /// Holds the device service from the most recent View Users In Device or Download Users to
        /// DB click; each of those clicks replaces it.
        /// </summary>
        private IDeviceService? _deviceService;

        public ManageDeviceUserForm()
        {
            // The form is only meant to open for a logged-in user with form permission. Close
            // before the handle exists disposes the form, so construction stops there.
            if (!SecurityService.HasFormPermission())
            {
                MessageBox.Show("You need to login to view this page. Click ok to close the form.");
                Close();
                return;
            }
            // The components and the API service are only set up when the permission check passes,
            // so the handlers below expect both to exist.
            InitializeComponent();
            _apiService = new ApiCommunicationService();
        }

        /// <summary>
        /// Blocks until the device list arrives, then binds two separate lists. Separate lists keep
        /// each combo's selection independent; with one shared list object both combos would share
        /// a currency manager and move together.
        /// </summary>
        private void ManageDeviceUserForm_Load(object sender, EventArgs e)
        {
            ICollection<DeviceListModel> _devices = _apiService.GetDeviceList().Result;
            // Id 0 is the placeholder entry. For example, API devices 3 and 7 become the list -,
            // 3, 7. RefreshGridBtn passes 0 on as its device filter, and each device action
            // rejects 0 as no device chosen.
            _devices = _devices.Prepend(new DeviceListModel { DeviceId = 0, DeviceName = "-" }).ToList();
            DeviceIDFilterCombo.DataSource = _devices;
            DeviceIDFilterCombo.DisplayMember = "DeviceName";
            DeviceIDFilterCombo.ValueMember = "DeviceID";

            List<DeviceListModel> _uploadtoDevices = _devices.ToList();
            UploadToDeviceIDCombo.DataSource = _uploadtoDevices;
            UploadToDeviceIDCombo.DisplayMember = "DeviceName";
            UploadToDeviceIDCombo.ValueMember = "DeviceID";
        }

        /// <summary>
        /// Loads users from the DB into the grid, using the device, enroll number and bio type
        /// filters in the panel.
        /// </summary>
        private void RefreshGridBtn_Click(object sender, EventArgs e)
        {
            AppCommonHelper.ClearGrid(DeviceUserListGrid);
            AppCommonHelper.ShowStatusBar(WorkProgressLabel, "Loading Data from db...", false);
            try
            {
                // A missing selection or a value that is not a number falls back to 0, the same id
                // as the "-" entry.
                if (!int.TryParse(DeviceIDFilterCombo.SelectedValue?.ToString(), out int _deviceId))
                    _deviceId = 0;

                // The designer limits this box to 6 characters. Empty or non-numeric text becomes
                // -1, so "" and "12a" both give -1, while "42" gives 42.
                if (!int.TryParse(AttendanceCodeTextBox.Text, out int _enrollNumber))
                    _enrollNumber = -1;

                // BiotypeCombo is a drop-down list, so its text is one of "", FingerPrint, Face or
                // Card. A failed request throws out of Result and is reported in the status bar by
                // the catch, not in a message box.
                ICollection<UserInfoModel> _users = _apiService.GetDeviceUserListFromDb(_deviceId, _enrollNumber, BiotypeCombo.Text, false).Result;
                DeviceUserListGrid.DataSource = _users;
                AppCommonHelper.ShowStatusBar(WorkProgressLabel, string.Format("[{0}] Users from Db loaded successfully.", _users.Count), true);
            }
            catch (Exception ex)
            {
                AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Unable to Load Data from Db with Error: {ex.Message} ", false);
            }
        }

        /// <summary>
        /// Sends the selected grid rows, together with their stored templates, to the device chosen
        /// in UploadToDeviceIDCombo.
        /// </summary>
        private void UploadUsersToDeviceBtn_Click(object sender, EventArgs e)
        {
            AppCommonHelper.ShowStatusBar(WorkProgressLabel, "Preparing BioIDs to get Template from DB", false);
            try
            {
                // A null selection, text that is not a number, or the "-" entry (id 0) all stop
                // the upload here.
                if (!int.TryParse(UploadToDeviceIDCombo.SelectedValue?.ToString(), out int deviceIDTo) || deviceIDTo == 0)
                {
                    MessageBox.Show("Input valid DeviceID to Transfer Users.");
                    return;
                }

                var _device = _apiService.GetDeviceInfo(deviceIDTo).Result;

                if (_device == null)
                {
                    MessageBox.Show($"Device not found for ID {deviceIDTo}");
                    return;
                }

                // The online check comes before any grid or template work, so an unreachable
                // device costs no DB lookup.
                if (!DIACommonHelper.IsDeviceOnline(_device.IpAddress))
                {
                    MessageBox.Show($"Device offline. [{deviceIDTo}]");
                    return;
                }

                ICollection<UserInfoModel> _model = new List<UserInfoModel>();
                // Walks the selected rows from last to first, so the list is built in the reverse
                // of SelectedRows order. Cells are read by UserInfoModel property names, so the
                // grid must be bound to UserInfoModel rows. A missing column or a null BioType
                // cell throws, and the catch below reports it.
                for (int i = DeviceUserListGrid.SelectedRows.Count - 1; i >= 0; i--)
                {
                    var row = DeviceUserListGrid.SelectedRows[i];
                    UserInfoModel _userInfo = new UserInfoModel
                    {
                        EmployeeBioId = Convert.ToInt32(row.Cells[nameof(UserInfoModel.EmployeeBioId)].Value),
                        BioType = row.Cells[nameof(UserInfoModel.BioType)].Value.ToString(),
                        Enabled = Convert.ToBoolean(row.Cells[nameof(UserInfoModel.Enabled)].Value),
                        EnrollNumber = Convert.ToString(row.Cells[nameof(UserInfoModel.EnrollNumber)].Value),
                        FingerIndex = Convert.ToInt32(row.Cells[nameof(UserInfoModel.FingerIndex)].Value),
                        iFlag = Convert.ToInt32(row.Cells["FingerIndex"].Value),
                        MachineNumber = Convert.ToInt32(row.Cells[nameof(UserInfoModel.MachineNumber)].Value),
                        Name = Convert.ToString(row.Cells[nameof(UserInfoModel.Name)].Value),
                        Password = Convert.ToString(row.Cells[nameof(UserInfoModel.Password)].Value),
                        Privelage = Convert.ToInt32(row.Cells[nameof(UserInfoModel.Privelage)].Value),
                        TempLength = Convert.ToInt32(row.Cells[nameof(UserInfoModel.TempLength)].Value),
                        TmpData = Convert.ToString(row.Cells[nameof(UserInfoModel.TmpData)].Value)
                    };

                    _model.Add(_userInfo);
                }

                AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Loading [{_model.Count}] Template from DB", false);
                // Card users are left out of the template request. For example, selected rows with
                // bio ids 10 (Face) and 11 (Card) ask only for 10.
                ICollection<UserTemplateModel> userTemplates =
                    _apiService.GetDeviceUserTemplateOnlyListFromDbByBioID(_model.Where(wh => wh.BioType != "Card").Select(s => s.EmployeeBioId).ToList()).Result;

                // Stops only when no template came back and no Card user is selected. A selection
                // that holds a Card user goes on even with zero templates.
                if ((userTemplates == null || userTemplates.Count == 0) && !_model.Where(wh => wh.BioType == "Card").Any())
                {
                    MessageBox.Show("Template not found for selected users.");
                    return;
                }

                AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Loaded [{userTemplates?.Count ?? 0}] Templates from DB and processing upload in device.", true);

                bool UploadStatus = false;
                string lastError = string.Empty;
                // The device work runs on a thread-pool thread and the click handler returns at
                // once. Exceptions thrown inside this task never reach the catch below; they are
                // shown by the continuation, and its message boxes are shown from that thread.
                Task.Run(() =>
                {
                    // The using declaration disposes the device instance when the lambda ends,
                    // whether it returns normally or throws.
                    using var deviceHelper = AppCommonHelper.GetDeviceInstance(_device.DeviceType, deviceIDTo);
                    bool connectionIfAny = deviceHelper.ConnectDevice(_device.IpAddress, _device.Port, _device.CommKey, false, false, _device.DeviceType);
                    if (!connectionIfAny)
                    {
                        MessageBox.Show($"Unable to Connect with device {deviceIDTo} with message {deviceHelper.GetDeviceLastError()}");
                    }
                    else
                    {
                        // The first call sends the whole selection, Card users included, together
                        // with the fetched templates.
                        UploadStatus = deviceHelper.UploadUserInfoToDevice(_model, userTemplates);
                        // The second call sends only Card users with no templates. Both calls must
                        // succeed for the upload to be reported as a success.
                        UploadStatus &= deviceHelper.UploadUserInfoToDevice(_model.Where(wh => wh.BioType == "Card").ToList(), null);
                        // Read once, after both upload calls, so it holds the last error the
                        // device reported.
                        lastError = deviceHelper.GetDeviceLastError();
                        if (!UploadStatus)
                        {
                            MessageBox.Show("Unable to Load Data with Error: " + lastError);
                        }
                        else
                        {
                            MessageBox.Show("Data Upload Success");
                        }
                    }
                }).ContinueWith(t => MessageBox.Show(t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Lists the users read from the chosen device in the grid, filtered by BiotypeCombo.Text;
        /// nothing is written to the DB.
        /// </summary>
        private void btnDownloadFingerPrint_Click(object sender, EventArgs e)
        {
            try
            {
                if (!int.TryParse(UploadToDeviceIDCombo.SelectedValue?.ToString(), out int deviceIDTo) || deviceIDTo == 0)
                {
                    MessageBox.Show("Input valid DeviceID to Transfer Users.");
                    return;
                }

                var _device = _apiService.GetDeviceInfo(deviceIDTo).Result;
                if (_device == null)
                {
                    MessageBox.Show($"Device not found for ID {deviceIDTo}");
                    return;
                }

                if (!DIACommonHelper.IsDeviceOnline(_device.IpAddress))
                {
                    MessageBox.Show($"Device offline. [{deviceIDTo}]");
                    return;
                }

                // The grid is cleared only after the device passes the checks, so a rejected click
                // keeps the rows already shown.
                AppCommonHelper.ClearGrid(DeviceUserListGrid);

                AppCommonHelper.ShowStatusBar(WorkProgressLabel, "Downloading user templates from device.", false);
                _deviceService = AppCommonHelper.GetDeviceInstance(_device.DeviceType, _device.DeviceId);

                if (_deviceService.ConnectDevice(_device.IpAddress, _device.Port, _device.CommKey, false, false, _device.DeviceType))
                {
                    // The first argument is false here and true in DownloadUsersBtn_Click;
                    // otherwise the two device reads are the same.
                    ICollection<UserInfoModel> users = _deviceService.GetAllUserInfo(false, BiotypeCombo.Text);
                    DeviceUserListGrid.DataSource = users;
                    _deviceService.DisconnectDevice();
                    // Sets the label directly instead of calling ShowStatusBar, and gives it a
                    // green background.
                    this.WorkProgressLabel.Text = $"Loaded [{users.Count}] Templates from Device.";
                    this.WorkProgressLabel.BackColor = System.Drawing.Color.Green;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation first; answering No leaves the device untouched.
        /// </summary>
        private void ClearUsersBtn_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Sure to Clear", "Confirmation",
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {
                    if (!int.TryParse(UploadToDeviceIDCombo.SelectedValue?.ToString(), out int deviceIDTo) || deviceIDTo == 0)
                    {
                        MessageBox.Show("Input valid DeviceID to Transfer Users.");
                        return;
                    }

                    var _device = _apiService.GetDeviceInfo(deviceIDTo).Result;

                    if (_device == null)
                    {
                        MessageBox.Show($"Device not found for ID {deviceIDTo}");
                        return;
                    }

                    if (!DIACommonHelper.IsDeviceOnline(_device.IpAddress))
                    {
                        MessageBox.Show($"Device offline. [{deviceIDTo}]");
                        return;
                    }

                    using (IDeviceService zkemDeviceHelper = AppCommonHelper.GetDeviceInstance(_device.DeviceType, deviceIDTo))
                    {
                        // ClearUser and the disconnect run only when the connection succeeds. The
                        // using block disposes the instance either way.
                        if (zkemDeviceHelper.ConnectDevice(_device.IpAddress, _device.Port, _device.CommKey, false, false, _device.DeviceType))
                        {
                            zkemDeviceHelper.ClearUser(5);
                            zkemDeviceHelper.DisconnectDevice();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Only selections of more than one row are reported; selecting a single row leaves the
        /// previous status text in place.
        /// </summary>
        private void DeviceUserListGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (DeviceUserListGrid.SelectedRows.Count > 1)
                AppCommonHelper.ShowStatusBar(WorkProgressLabel, DeviceUserListGrid.SelectedRows.Count.ToString() + " Rows Selected", false);
        }

        /// <summary>
        /// Reads all users from the chosen device and pushes them to the server under that device's
        /// id, reporting each stage in the status bar.
        /// </summary>
        private void DownloadUsersBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (!int.TryParse(UploadToDeviceIDCombo.SelectedValue?.ToString(), out int deviceIDTo) || deviceIDTo == 0)
                {
                    MessageBox.Show("Input valid DeviceID to Transfer Users.");
                    return;
                }

                var _device = _apiService.GetDeviceInfo(deviceIDTo).Result;
                if (_device == null)
                {
                    MessageBox.Show($"Device not found for ID {deviceIDTo}");
                    return;
                }
                if (!DIACommonHelper.IsDeviceOnline(_device.IpAddress))
                {
                    MessageBox.Show($"Device offline. [{deviceIDTo}]");
                    return;
                }

                AppCommonHelper.ClearGrid(DeviceUserListGrid);

                AppCommonHelper.ShowStatusBar(WorkProgressLabel, "Downloading user templates from device.", false);
                _deviceService = AppCommonHelper.GetDeviceInstance(_device.DeviceType, _device.DeviceId);

                if (_deviceService.ConnectDevice(_device.IpAddress, _device.Port, _device.CommKey, false, false, _device.DeviceType))
                {
                    // A null or empty result takes the else branch, which shows the device's last
                    // error.
                    ICollection<UserInfoModel>? users = _deviceService.GetAllUserInfo(true, BiotypeCombo.Text);

                    if (users != null && users.Count > 0)
                    {
                        AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Downloaded [{users.Count}] users and Uploading users to DB, please wait....", false);
                        // Blocks the UI thread until the server answers; IsSuccess decides which
                        // status text is shown.
                        ClientResponse _serverResult = _apiService.PushUsersToServer(users, _device.DeviceId).Result;
                        if (_serverResult.IsSuccess)
                        {
                            AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Downloaded [{users.Count}] records uploaded", true);
                        }
                        else
                        {
                            AppCommonHelper.ShowStatusBar(WorkProgressLabel, "Unable to upload data in server with message: " + _serverResult.Message, false);
                        }
                    }
                    else
                    {
                        string lastError = _deviceService.GetDeviceLastError();
                        AppCommonHelper.ShowStatusBar(WorkProgressLabel, "No records found with message " + lastError, false);
                    }
                    // Runs after both branches. An exception from the server push jumps past it to
                    // the catch.
                    _deviceService.DisconnectDevice();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Downloads photos of the selected users from the device to a local folder, then pushes
        /// them to the server for the same device id.
        /// </summary>
        private void DownloadUserPictureBtn_Click(object sender, EventArgs e)
        {
            AppCommonHelper.ShowStatusBar(WorkProgressLabel, "Preparing EnrollIDs to get Template from DB", false);
            try
            {
                if (!int.TryParse(UploadToDeviceIDCombo.SelectedValue?.ToString(), out int deviceIDTo) || deviceIDTo == 0)
                {
                    MessageBox.Show("Input valid DeviceID to Get Pictures.");
                    return;
                }

                var _device = _apiService.GetDeviceInfo(deviceIDTo).Result;
                if (_device == null)
                {
                    MessageBox.Show($"Device not found for ID {deviceIDTo}");
                    return;
                }
                if (!DIACommonHelper.IsDeviceOnline(_device.IpAddress))
                {
                    MessageBox.Show($"Device offline. [{deviceIDTo}]");
                    return;
                }

                ICollection<int> EnrollNumbers = new List<int>();
                for (int i = DeviceUserListGrid.SelectedRows.Count - 1; i >= 0; i--)
                {
                    var row = DeviceUserListGrid.SelectedRows[i];
                    // Enroll numbers are converted to int here, while the upload handler reads
                    // them as strings. A value that is not a number throws and is caught below.
                    EnrollNumbers.Add(Convert.ToInt32(row.Cells["EnrollNumber"].Value));
                }

                using (IDeviceService zkemDeviceHelper = AppCommonHelper.GetDeviceInstance(_device.DeviceType, deviceIDTo))
                {
                    bool connectionIfAny = zkemDeviceHelper.ConnectDevice(_device.IpAddress, _device.Port, _device.CommKey, false, false, _device.DeviceType);
                    if (!connectionIfAny)
                    {
                        MessageBox.Show($"Unable to Connect with device {deviceIDTo} with message {zkemDeviceHelper.GetDeviceLastError()}");
                        return;
                    }

                    // When the download fails, only the status text changes. The code still
                    // disconnects and pushes to the server, and the next ShowStatusBar call
                    // overwrites this status.
                    bool DownloadPhotoStatus = zkemDeviceHelper.DownloadUserPhoto(EnrollNumbers);
                    if (!DownloadPhotoStatus)
                    {
                        string lastError = zkemDeviceHelper.GetDeviceLastError();
                        AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"User Photo download fail with error: {lastError}", false);
                    }

                    zkemDeviceHelper.DisconnectDevice();

                    AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Downloaded Pictures from Device to Folder {DIACommonHelper.GetUserPhotoPath()}. And uploading to Server", true);
                    // Sends only the enroll numbers and the device id; the status line above names
                    // the folder the photos were saved to.
                    ClientResponse _photoServerResult = _apiService.PushUserPhotoToServer(EnrollNumbers, deviceIDTo).Result;
                    if (!_photoServerResult.IsSuccess)
                    {
                        AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Unable to upload photo in server with error {_photoServerResult.Message}", false);
                    }
                    else
                    {
                        AppCommonHelper.ShowStatusBar(WorkProgressLabel, $"Photo upload successful", true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void UploadToDeviceIDCombo_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void UploadToDeviceIDCombo_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }
    }
}
