using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegrationApp.Forms;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// The login and the device-user screen through their own handlers, with the server stand-in
    /// (devices 1 and 2 of this client, users of device 2) and a terminal stand-in for device 1.
    /// </summary>
    [Collection("StandIns")]
    public class ManageDeviceUserFormTests
    {
        private static ManageDeviceUserForm OpenScreen()
        {
            // Reseeding resets the terminal to the shipped seed before each screen opens.
            StandIns.SeedTerminal(4370);
            var form = new ManageDeviceUserForm();
            form.Show();
            return form;
        }

        private static T Control<T>(Form form, string name) => Ui.Get<T>(form, name);

        private static string Status(Form form) => Control<Label>(form, "WorkProgressLabel").Text;

        private static void Click(Form form, string button) => Control<Button>(form, button).PerformClick();

        /// <summary>
        /// Sets the three filters and refreshes; an empty enroll number or bio type means no filter
        /// on it.
        /// </summary>
        private static DataGridView LoadDbUsers(ManageDeviceUserForm form, int deviceIndex, string enrollNumber = "", string bioType = "")
        {
            Control<ComboBox>(form, "DeviceIDFilterCombo").SelectedIndex = deviceIndex;
            Control<TextBox>(form, "AttendanceCodeTextBox").Text = enrollNumber;
            // The bio type is set through Text, so any string can be tried as a filter.
            Control<ComboBox>(form, "BiotypeCombo").Text = bioType;
            Click(form, "RefreshGridBtn");
            return Control<DataGridView>(form, "DeviceUserListGrid");
        }

        /// <summary>
        /// Prints each terminal user as "enroll card fingers face", with fingers as the indexes
        /// stored for them, users joined by " | ".
        /// </summary>
        private static string TerminalUsers() =>
            string.Join(" | ", StandIns.Terminal(4370)["Users"].Select(u => $"{u["EnrollNumber"]} {u["Card"]} {string.Join(",", u["Fingers"].Children<Newtonsoft.Json.Linq.JProperty>().Select(p => p.Name))} {u["Face"]}"));

        [Fact]
        public void Login_OpensTheScreenOrShowsTheServersRefusal()
        {
            // Without a login the screen closes itself before it is built.
            SecurityService.LoginSuccessModel = null;
            // MessageBoxes answers any box the closing screen shows, so construction does not
            // block.
            using (new MessageBoxes())
                Assert.Empty(new ManageDeviceUserForm().Controls);

            var login = new LoginForm();
            login.Show();
            Control<TextBox>(login, "UserNameTextbox").Text = "admin";
            Control<TextBox>(login, "PasswordTextbox").Text = "wrong";
            using (var boxes = new MessageBoxes())
            {
                Click(login, "BtnLogin");
                // The text keeps the outer exception's wording with the server's message in
                // brackets.
                Assert.Equal("Unable to Login with error \nOne or more errors occurred. (Invalid user name or password.)", Assert.Single(boxes.Texts));
            }
            // A refused login opens no device-user screen.
            Assert.Empty(Application.OpenForms.OfType<ManageDeviceUserForm>());

            Control<TextBox>(login, "PasswordTextbox").Text = "admin@123";
            Click(login, "BtnLogin");
            var screen = Assert.Single(Application.OpenForms.OfType<ManageDeviceUserForm>());
            screen.Dispose();
            login.Hide();
        }

        [Fact]
        public void OpenScreen_ListsTheClientsDevicesAfterTheDash()
        {
            using var form = OpenScreen();
            foreach (var combo in new[] { "DeviceIDFilterCombo", "UploadToDeviceIDCombo" })
            {
                var box = Control<ComboBox>(form, combo);
                // The dash comes first, then the device names in the server's order.
                Assert.Equal(new[] { "-", "Main Gate", "Back Office" }, box.Items.Cast<object>().Select(box.GetItemText));
            }
        }

        [Fact]
        public void LoadUsersFromDb_FiltersByDeviceEnrollNumberAndBioType()
        {
            using var form = OpenScreen();
            Assert.Equal(4, LoadDbUsers(form, 2).Rows.Count);
            Assert.Equal("[4] Users from Db loaded successfully.", Status(form));
            // Enroll filter 202 leaves a single row.
            Assert.Equal("Ram Thapa", LoadDbUsers(form, 2, "202").Rows.Cast<DataGridViewRow>().Single().Cells["Name"].Value);
            // Bio type "Card" leaves only user 203.
            Assert.Equal("203", LoadDbUsers(form, 2, "", "Card").Rows.Cast<DataGridViewRow>().Single().Cells["EnrollNumber"].Value);
        }

        [Fact]
        public void ViewUsersInDevice_ListsTheTerminalsUsersOrAsksForADevice()
        {
            using var form = OpenScreen();
            using (var boxes = new MessageBoxes())
            {
                // No device is chosen yet, so the read is refused with a message box.
                Click(form, "btnDownloadFingerPrint");
                Assert.Equal(new[] { "Input valid DeviceID to Transfer Users." }, boxes.Texts);
            }
            Control<ComboBox>(form, "UploadToDeviceIDCombo").SelectedIndex = 1;
            Click(form, "btnDownloadFingerPrint");
            Assert.Equal("Loaded [4] Templates from Device.", Status(form));
            Assert.Equal(4, Control<DataGridView>(form, "DeviceUserListGrid").Rows.Count);
        }

        [Fact]
        public void UploadUsersToDevice_PutsTheSelectedDbUsersTemplatesAndCardsOnTheTerminal()
        {
            using var form = OpenScreen();
            LoadDbUsers(form, 2).SelectAll();
            // Selecting rows updates the status with their count.
            Assert.Equal("4 Rows Selected", Status(form));
            Control<ComboBox>(form, "UploadToDeviceIDCombo").SelectedIndex = 1;
            using (var boxes = new MessageBoxes())
            {
                Click(form, "UploadUsersToDeviceBtn");
                // The upload finishes after the click returns, so the test waits for its success
                // box.
                boxes.WaitFor("Data Upload Success");
            }
            // EndsWith because the seed's own users come first; 201 gets finger 6 and face data,
            // 202 finger 1, and 203 card 10203040 with no templates.
            Assert.EndsWith("201  6 U2l0YSBmYWNlIHRlbXBsYXRl | 202  1  | 203 10203040  ", TerminalUsers());
        }

        [Fact]
        public void DownloadUsersToDb_PushesTheTerminalsUsersToTheServer()
        {
            using var form = OpenScreen();
            Control<ComboBox>(form, "UploadToDeviceIDCombo").SelectedIndex = 1;
            Click(form, "DownloadUsersBtn");
            // Terminal users are pushed to the server under device 1, which then lists four users.
            Assert.Equal("Downloaded [4] records uploaded", Status(form));
            Assert.Equal(4, LoadDbUsers(form, 1).Rows.Count);
            Assert.Equal("[4] Users from Db loaded successfully.", Status(form));
        }

        [Fact]
        public void DownloadUserPictures_WritesAndPostsTheSelectedUsersPhotos()
        {
            using var form = OpenScreen();
            Control<ComboBox>(form, "UploadToDeviceIDCombo").SelectedIndex = 1;
            Click(form, "btnDownloadFingerPrint");
            var grid = Control<DataGridView>(form, "DeviceUserListGrid");
            grid.ClearSelection();
            grid.Rows[0].Selected = true;
            // The photo is deleted first, so its presence afterwards proves this click wrote it.
            File.Delete(DIACommonHelper.GetUserPhotoPath() + "101.jpg");
            Click(form, "DownloadUserPictureBtn");
            Assert.Equal("Photo upload successful", Status(form));
            Assert.True(File.Exists(DIACommonHelper.GetUserPhotoPath() + "101.jpg"));
            // The same photo is posted to the server under device 1.
            Assert.Contains(StandIns.Stored("photos"), p => (string)p["FileName"] == "101.jpg" && (int)p["DeviceId"] == 1);
        }

        [Fact]
        public void ClearUsersFromDevice_EmptiesTheTerminalOnlyAfterYes()
        {
            using var form = OpenScreen();
            Control<ComboBox>(form, "UploadToDeviceIDCombo").SelectedIndex = 1;
            // Answering No leaves the seed's two users on the terminal.
            using (new MessageBoxes(DialogResult.No))
                Click(form, "ClearUsersBtn");
            Assert.Equal(2, StandIns.Terminal(4370)["Users"].Count());
            using (new MessageBoxes(DialogResult.Yes))
                Click(form, "ClearUsersBtn");
            Assert.Empty(StandIns.Terminal(4370)["Users"]);
        }
    }
}
