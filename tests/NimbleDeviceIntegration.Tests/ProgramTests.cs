/*
 * Runs the application's private Main on its own STA thread, as a real start would, and checks
 * that the program ends when its last window closes. Main is found by reflection, every window is
 * closed through BeginInvoke because it belongs to the program's thread, and each test allows that
 * thread 20 seconds to finish.
 */
using NimbleDeviceIntegrationApp.Forms;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// The start: Program.Main on a UI thread of its own, as the start command runs it.
    /// </summary>
    [Collection("StandIns")]
    public class ProgramTests
    {
        private static Thread StartProgram()
        {
            var main = typeof(ZKFPAttendanceForm).Assembly.GetType("NimbleDeviceIntegrationApp.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var thread = new Thread(() => main.Invoke(null, null));
            // Windows Forms needs a single-threaded apartment for its windows and message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        private static T WaitForForm<T>() where T : Form
        {
            T form = null;
            // Only visible forms count, so a hidden kiosk still in OpenForms is not taken.
            Ui.WaitFor(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
            return form;
        }

        [Fact]
        public void ClosingTheKiosk_EndsTheProgram()
        {
            var program = StartProgram();
            var kiosk = WaitForForm<ZKFPAttendanceForm>();
            Assert.Equal("ZKFP Attendance Form", kiosk.Text);
            kiosk.BeginInvoke(new Action(kiosk.Close));
            Assert.True(program.Join(20000));
        }

        [Fact]
        public void LoginLink_HidesTheKioskAndClosingTheLoginFormEndsTheProgram()
        {
            var program = StartProgram();
            var kiosk = WaitForForm<ZKFPAttendanceForm>();
            // The handler runs on the kiosk's own thread; the link argument is null.
            kiosk.BeginInvoke(new Action(() => Ui.Call(kiosk, "linkLoginForm_LinkClicked", new LinkLabelLinkClickedEventArgs(null))));
            var login = WaitForForm<LoginForm>();
            // Opening the login form must also hide the kiosk.
            Ui.WaitFor(() => !kiosk.Visible);
            login.BeginInvoke(new Action(login.Close));
            Assert.True(program.Join(20000));
        }
    }
}
