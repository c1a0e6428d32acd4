using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using System;
using System.Windows.Forms;

namespace NimbleDeviceIntegrationApp.Forms
{
    public partial class LoginForm : Form
    {
        private readonly SecurityService _security;

        public LoginForm()
        {
            InitializeComponent();
            _security = new SecurityService();
        }

        /// <summary>
        /// Logs in and opens the device-user screen; a refusal is shown in a message box and the
        /// form stays open.
        /// </summary>
        private void BtnLogin_Click(object sender, EventArgs e)
        {
            LoginModel model = new LoginModel()
            {
                User = UserNameTextbox.Text.Trim(),
                Pass = PasswordTextbox.Text,
                MobileIdentity = "DIA"
            };
            try
            {
                if (_security.Login(model).Result)
                {
                    // The screen closes itself when the login gives no form permission.
                    var screen = new ManageDeviceUserForm();
                    if (!screen.IsDisposed)
                        screen.Show();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Login with error \n" + ex.Message);
            }
        }

        /// <summary>
        /// The kiosk window is hidden while this form is open, so closing it ends the program.
        /// </summary>
        private void LoginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }
    }
}
