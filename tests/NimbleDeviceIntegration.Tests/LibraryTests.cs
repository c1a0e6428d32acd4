/*
 * Checks helpers shared by the service and forms: the JsonResponse envelope, CryptorEngine, the
 * reflection-based model extension methods, the DataEmpty control, and the csharp example in
 * README.md. Most tests are in-memory calls; the last compiles the example with CodeDom against
 * the built assemblies, seeds a terminal file for port 4370 and runs the example against the local
 * server.
 */
using Microsoft.CSharp;
using Nimble.AppCore.Helpers;
using Nimble.Modules.Attendance.Models;
using NimbleDeviceIntegration.AppCore;
using NimbleDeviceIntegration.Service;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    [Collection("StandIns")]
    public class LibraryTests
    {
        [Fact]
        public void JsonResponse_BuildsTheEnvelopeFromWhatItIsGiven()
        {
            var builder = new JsonResponse();
            var ok = builder.JsonResult(true, ResponseType.Success, "done", 5);
            // Without a given status code a successful result carries 200.
            Assert.Equal((true, ResponseType.Success, "done", (object)5, 200), (ok.Success, ok.ResponseType, ok.Message, ok.Data, ok.StatusCode));
            var warning = builder.JsonResultAsync(false, ResponseType.Warning, "check", null, 409, "conflict").Result;
            // An explicit status code and error object are carried through unchanged.
            Assert.Equal((ResponseType.Warning, 409, (object)"conflict"), (warning.ResponseType, warning.StatusCode, warning.Errors));
            var failed = builder.JsonExceptionResult("boom");
            // An exception result is unsuccessful with status 500.
            Assert.Equal((false, ResponseType.Exception, 500), (failed.Success, failed.ResponseType, failed.StatusCode));
        }

        [Fact]
        public void CryptorEngine_RoundTripsAndGivesEmptyTextForAForeignCipher()
        {
            // Encrypts with hashing on and the default key, then decrypts back to the same text.
            Assert.Equal("15::12/01/2026 09:00:00", CryptorEngine.Decrypt(CryptorEngine.Encrypt("15::12/01/2026 09:00:00", true), true));
            Assert.Equal("plain key", CryptorEngine.Decrypt(CryptorEngine.Encrypt("plain key", false), false));
            string cipher = CryptorEngine.Encrypt("given key", true, "another passphrase");
            Assert.Equal("given key", CryptorEngine.Decrypt(cipher, true, "another passphrase"));
            // The same cipher decrypted with the default key does not give the plaintext back.
            Assert.NotEqual("given key", CryptorEngine.Decrypt(cipher, true));
            // Text that is not a cipher decrypts to an empty string instead of throwing.
            Assert.Equal("", CryptorEngine.Decrypt("not a cipher at all", true));
            Assert.Equal("", CryptorEngine.Encrypt("", true));
        }

        [Fact]
        public void ModelHelper_ReadsWritesAndCopiesPropertiesByName()
        {
            var log = new DeviceRawLog { DeviceID = 3, LogDate = "2026-01-02" };
            log.SetPropertyValue("WorkCode", "7");
            // Setting a property that does not exist is ignored rather than throwing.
            log.SetPropertyValue("NoSuchProperty", "x");
            // Lookups ignore case ("deviceid" finds DeviceID), and an unknown name reads as null.
            Assert.Equal(("7", (object)3, null), (log.WorkCode, log.GetPropertyValue("deviceid"), log.GetPropertyValue("NoSuchProperty")));
            Assert.Equal("System.Int32", log.GetPropertyDataType("DEVICEID"));

            var copy = log.Copy();
            // Copy returns a separate object that holds the same values.
            Assert.NotSame(log, copy);
            Assert.Equal(("2026-01-02", "7"), (copy.LogDate, copy.WorkCode));
            var target = new ClientResponse();
            // Properties are matched by name: Unknown has no target and is skipped, and a
            // StatusType of "error" makes IsError true.
            new { Message = "copied", StatusType = "error", Unknown = 1 }.CopyPropertiesTo(target);
            Assert.Equal(("copied", true), (target.Message, target.IsError));

            // Keys are sorted so the check does not depend on the order reflection gives.
            Assert.Equal("AttEnrollID,DeviceID,DeviceRawLogID,DownloadDate,LogDate,WorkCode", string.Join(",", log.GetKeyValues().Keys.OrderBy(k => k)));
            var devices = new List<DeviceRawLog> { new DeviceRawLog { DeviceID = 1, WorkCode = "a" }, new DeviceRawLog { DeviceID = 1, WorkCode = "b" } };
            // Both logs share key "1"; the first value, "a", is kept.
            Assert.Equal(new Dictionary<string, string> { ["1"] = "a" }, devices.KeyValueDictonaryHelper("DeviceID", "WorkCode"));
        }

        [Fact]
        public void ComparePropertiesWith_ListsTheChangedFieldsIncludingNulls()
        {
            var before = new DeviceRawLog { DeviceID = 1, LogDate = "2026-01-01", WorkCode = "0", LogTime = "" };
            var after = new DeviceRawLog { DeviceID = 2, LogDate = "2026-01-01", WorkCode = null, CreatedBy = "admin", LogTime = null };
            var changes = after.ComparePropertiesWith(before);
            // "0" to null and null to "admin" are changes, while LogTime going from "" to null is
            // not, so an empty string and null count as equal; nulls print as empty.
            Assert.Equal(new[] { "DeviceID 1 2", "WorkCode 0 ", "CreatedBy  admin" }, changes.Select(c => $"{c.FieldName} {c.OldValue} {c.NewValue}"));
        }

        [Fact]
        public void DataEmpty_FillsItsParentWithThePlaceholderAndABorder()
        {
            using var form = new Form { ClientSize = new Size(300, 200) };
            var empty = new DataEmpty();
            form.Controls.Add(empty);
            form.Show();
            // Docked to fill, the control takes the form's whole 300 by 200 client area.
            Assert.Equal((DockStyle.Fill, new Size(300, 200)), (empty.Dock, empty.Size));
            Assert.Equal(new Size(32, 32), empty.BackgroundImage.Size);
            using var picture = new Bitmap(300, 200);
            empty.DrawToBitmap(picture, new Rectangle(0, 0, 300, 200));
            // The pixel at the left edge differs from one 10 pixels in, which shows the border is
            // drawn.
            Assert.NotEqual(picture.GetPixel(10, 10), picture.GetPixel(0, 10));
        }

        [Fact]
        public void ReadmeExample_CompilesAndPushesATerminalsLogs()
        {
            string readme = File.ReadAllText(Path.Combine(StandIns.Root, "README.md"));
            // Takes the first csharp block; the lazy match stops at its closing fence, and the
            // "\n" needs LF line endings after the opening fence.
            string example = Regex.Match(readme, "```csharp\n(.*?)```", RegexOptions.Singleline).Groups[1].Value;
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Framework assemblies come from the framework; the project's own DLLs come from the
            // test output folder.
            var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Net.Http.dll" }.Concat(
                new[] { "NimbleDeviceIntegration.dll", "Nimble.dll", "zkemkeeper.dll" }.Select(dll => Path.Combine(bin, dll))).ToArray());
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, example);
            // Only errors fail the test; warnings are allowed.
            Assert.Empty(compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));

            StandIns.SeedTerminal(4370);
            var run = compiled.CompiledAssembly.GetTypes().Single(t => t.Name == "Example").GetMethod("PushTerminalLogs");
            // Task.Run invokes the example on a pool thread with no synchronization context, so
            // blocking on .Result cannot wait on this thread.
            ClientResponse pushed = Task.Run(() => (Task<ClientResponse>)run.Invoke(null, null)).Result;
            Assert.Equal("2 logs saved.", pushed.Message);
        }
    }
}
