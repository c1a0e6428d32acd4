/*
 * Sets up what every test class here shares: a local API server process, a folder of terminal JSON
 * files and a logged-in session, built once by the xUnit collection fixture and torn down after
 * the last test. Other files read what the server stored through Stored, seed and read terminal
 * files through SeedTerminal and Terminal, reach private form fields and handlers through Ui, and
 * answer message boxes with MessageBoxes. Parallel runs are switched off for the whole assembly
 * because tests share static login state, environment variables, files and one server port.
 */
using Newtonsoft.Json.Linq;
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// Binds the name used in [Collection("StandIns")] to this fixture, so one instance serves all
    /// those classes.
    /// </summary>
    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }

    /// <summary>
    /// Starts the web API stand-in on 127.0.0.1:5181 (the test App.config's address), points the
    /// terminal stand-in at a fresh folder and logs in as the kiosk does.
    /// </summary>
    public class StandIns : IDisposable
    {
        public static readonly string Root = FindRoot();
        /// <summary>
        /// A new GUID folder per run keeps terminal files from earlier runs out.
        /// </summary>
        public static readonly string TerminalsDir = Path.Combine(Path.GetTempPath(), "zkem-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process _server;

        public StandIns()
        {
            Directory.CreateDirectory(TerminalsDir);
            // An environment variable is process-wide, so terminal code loaded in this process
            // sees the same folder.
            Environment.SetEnvironmentVariable("ZKEM_TERMINALS_DIR", TerminalsDir);
            // Takes the first ApiServer.dll found under any build output folder below bin.
            string serverDll = Directory.GetFiles(Path.Combine(Root, "stubs", "ApiServer", "bin"), "ApiServer.dll", SearchOption.AllDirectories).First();
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" --urls http://127.0.0.1:5181 --Logging:LogLevel:Default=Warning")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Polls with TCP connects for up to 60 seconds until the server accepts connections.
            Ui.WaitFor(() => { try { using var client = new TcpClient("127.0.0.1", 5181); return true; } catch (SocketException) { return false; } }, 60);
            // This login sets the token and login model that every test relies on.
            Assert.True(new SecurityService().Login(new LoginModel { User = "kiosk", Pass = "kiosk@123" }).Result);
        }

        public void Dispose()
        {
            _server.Kill();
            // Deletes the terminal folder with everything the tests wrote into it.
            Directory.Delete(TerminalsDir, true);
        }

        /// <summary>
        /// What the stand-in stored, from its /stub/ pages (logs, photos).
        /// </summary>
        public static JArray Stored(string what)
        {
            using var client = new HttpClient();
            // GETs /stub/{what} from the server and parses the body as a JSON array.
            return JArray.Parse(client.GetStringAsync("http://127.0.0.1:5181/stub/" + what).Result);
        }

        /// <summary>
        /// Writes a terminal for 127.0.0.1:port from the shipped seed terminal.
        /// </summary>
        public static string SeedTerminal(int port, int commKey = 0)
        {
            // Every terminal starts as a copy of the 4370 seed file; only CommKey is changed.
            var terminal = JObject.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "zkemkeeper", "terminals", "127.0.0.1_4370.json")));
            terminal["CommKey"] = commKey;
            string file = Path.Combine(TerminalsDir, $"127.0.0.1_{port}.json");
            File.WriteAllText(file, terminal.ToString());
            return file;
        }

        public static JObject Terminal(int port) => JObject.Parse(File.ReadAllText(Path.Combine(TerminalsDir, $"127.0.0.1_{port}.json")));

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until one holds the solution file.
            while (!File.Exists(Path.Combine(dir, "NimbleDeviceIntegration.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    public static class Ui
    {
        /// <summary>
        /// Pumps this thread's window messages until the condition holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            // Measured in wall-clock time from the call; 20 seconds unless given.
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until)
                    throw new TimeoutException("The condition did not hold in time.");
                // DoEvents lets this thread's forms run handlers and BeginInvoke calls while the
                // test waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Get<T>(object target, string fieldName) =>
            (T)target.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        public static void Call(object target, string handler, EventArgs args = null) =>
            target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { target, args ?? EventArgs.Empty });
    }

    /// <summary>
    /// Answers every message box that opens while it lives, and keeps their texts.
    /// </summary>
    public sealed class MessageBoxes : IDisposable
    {
        private readonly List<string> _texts = new List<string>();
        private readonly Thread _watcher;
        private volatile bool _stop;

        public MessageBoxes(DialogResult answer = DialogResult.OK)
        {
            // Each box is added once, so its text is recorded and answered only once.
            var answered = new HashSet<Form>();
            _watcher = new Thread(() =>
            {
                while (!_stop)
                {
                    Form[] forms;
                    // OpenForms can change while other threads open forms; the copy is retried on
                    // the next pass.
                    try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                    catch (InvalidOperationException) { continue; }
                    // Boxes are found by type name, and only once they have a handle, since
                    // BeginInvoke needs one.
                    foreach (Form box in forms.Where(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && answered.Add(f)))
                    {
                        lock (_texts)
                            _texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        // Setting DialogResult on the box's own thread closes the modal box and
                        // returns this answer.
                        box.BeginInvoke(new Action(() => box.DialogResult = answer));
                    }
                    Thread.Sleep(50);
                }
            }) { IsBackground = true };
            _watcher.Start();
        }

        public string[] Texts
        {
            // Returns a copy under the lock so callers never see the list while the watcher adds
            // to it.
            get { lock (_texts) return _texts.ToArray(); }
        }

        /// <summary>
        /// Waits, pumping messages, until a box with this text was answered.
        /// </summary>
        public void WaitFor(string text) => Ui.WaitFor(() => Texts.Any(t => t.Contains(text)));

        public void Dispose()
        {
            _stop = true;
            // Join makes sure no box is answered after Dispose returns.
            _watcher.Join();
        }
    }
}
