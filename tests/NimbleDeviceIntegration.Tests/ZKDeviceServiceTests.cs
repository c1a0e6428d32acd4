/*
 * Exercises the ZK_Colour device service end to end over loopback. Each test seeds a terminal on
 * its own port with StandIns.SeedTerminal, gets a service from AppCommonHelper.GetDeviceInstance
 * and connects to it. Results are then checked through the service's own readers, the terminal
 * store or files on disk. Connected and Users are shared helpers: the first seeds, builds and
 * connects in that order, and the second flattens GetAllUserInfo into one string so a whole user
 * table compares in one assertion. A separate port per test keeps one test's seeded data apart
 * from the others, and the StandIns collection keeps these tests from running in parallel.
 */
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using NimbleDeviceIntegration.Service.Services;
using NimbleDeviceIntegrationApp.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// The IDeviceService implementation, as GetDeviceInstance makes it, against terminal
    /// stand-ins seeded from stubs/zkemkeeper/terminals (users 101 and 102, two records, photos).
    /// </summary>
    [Collection("StandIns")]
    public class ZKDeviceServiceTests
    {
        /// <summary>
        /// Seeds the port before connecting so the terminal exists when ConnectDevice runs, and
        /// asserts the connect so a failure shows up at setup. deviceId defaults to 9, which is why
        /// downloaded logs carry DeviceID 9.
        /// </summary>
        private static IDeviceService Connected(int port, int deviceId = 9)
        {
            StandIns.SeedTerminal(port);
            IDeviceService service = AppCommonHelper.GetDeviceInstance("ZK_Colour", deviceId);
            Assert.True(service.ConnectDevice("127.0.0.1", port, 0, false, true, "ZK_Colour"));
            return service;
        }

        /// <summary>
        /// Each row prints enroll number, name, privilege, enabled, bio type, finger index and
        /// template data, joined by " | ". With isReturnTemplate false, template rows come back
        /// with empty TmpData and so end in a space, while card rows still carry their card number.
        /// </summary>
        private static string Users(IDeviceService service, bool isReturnTemplate = true, string bioType = "") =>
            string.Join(" | ", service.GetAllUserInfo(isReturnTemplate, bioType).Select(u => $"{u.EnrollNumber} {u.Name} {u.Privelage} {u.Enabled} {u.BioType} {u.FingerIndex} {u.TmpData}"));

        [Fact]
        public void Connect_FailsWithAReadableErrorForAWrongAddressOrCommKey()
        {
            // The terminal is seeded with commKey 1234, so key 99 fails with -201. Port 4499 has
            // nothing seeded, so it gives -307.
            StandIns.SeedTerminal(4401, commKey: 1234);
            using IDeviceService service = AppCommonHelper.GetDeviceInstance("ZK_Colour", 9);
            Assert.False(service.ConnectDevice("127.0.0.1", 4401, 99));
            Assert.Equal("The communication key does not match the device (error code -201)", service.GetDeviceLastError());
            Assert.False(service.ConnectDevice("127.0.0.1", 4499, 1234));
            Assert.Equal("The device could not be reached (error code -307)", service.GetDeviceLastError());

            // After DisconnectDevice, a call that needs a session fails with -1, and
            // GetDeviceLastError turns that code into readable text.
            Assert.True(service.ConnectDevice("127.0.0.1", 4401, 1234));
            service.DisconnectDevice();
            Assert.False(service.EnableDevice());
            Assert.Equal("The device is not connected (error code -1)", service.GetDeviceLastError());
        }

        [Fact]
        public void GetZkDeviceType_AnswersZeroForATextThatNamesNoMember()
        {
            // An empty model name still yields a service. GetZkDeviceType accepts only member
            // names: numeric text such as "99" is expected to give default(DeviceType), just as
            // "Unknown" does.
            IDeviceService service = AppCommonHelper.GetDeviceInstance("", 9);
            Assert.Equal(DeviceType.ZK_IFace, service.GetZkDeviceType("ZK_IFace"));
            Assert.Equal(default, service.GetZkDeviceType("Unknown"));
            Assert.Equal(default, service.GetZkDeviceType("99"));
        }

        [Fact]
        public void RealTimePunch_IsPushedToTheServerAsARealTimeLog()
        {
            StandIns.SeedTerminal(4402);
            // The test keeps its own CZKEM handle and passes it to ConnectDevice, so it can act as
            // the terminal and add a punch that the service hears as a real-time event.
            var terminal = new zkemkeeper.CZKEM();
            using IDeviceService service = AppCommonHelper.GetDeviceInstance("ZK_Colour", 12);
            Assert.True(service.ConnectDevice("127.0.0.1", 4402, 0, terminal, isCheckOnlineStatus: true));
            // Registration returns 1 and is done before the punch, so the event has a listener
            // when the record is added.
            Assert.Equal(1, service.RegRealTimeEvents());

            Assert.True(terminal.AddAttendanceRecord("101", 1, 0, new DateTime(2026, 12, 14, 9, 15, 0), 0));
            // Single picks the pushed log by DeviceID 12, the id given to GetDeviceInstance, and
            // fails if none or more than one was stored.
            var log = StandIns.Stored("logs").Single(l => (int)l["DeviceID"] == 12);
            Assert.Equal("101 2026-12-14 09:15:00 0 True", $"{log["AttEnrollID"]} {log["LogDate"]} {log["LogTime"]} {log["DirectionFromDevice"]} {log["isRealTimeLog"]}");
        }

        [Fact]
        public void LogDownload_ReadsEveryRecordOnTheTerminal()
        {
            using var service = Connected(4403);
            // "IN" is the direction given to the download and shows up as DeviceDirection on every
            // row. DirectionFromDevice holds the terminal's own value, 0 or 1.
            var logs = service.LogDownloadFromDevice("IN", null);
            Assert.Equal(new[] { "9 101 2026-12-01 09:02:11 IN 0 0", "9 102 2026-12-01 17:45:30 IN 1 0" },
                logs.Select(l => $"{l.DeviceID} {l.AttEnrollID} {l.LogDate} {l.LogTime} {l.DeviceDirection} {l.DirectionFromDevice} {l.WorkCode}"));
            // Once ClearGeneralLog succeeds, a second download returns no rows.
            Assert.True(service.ClearGeneralLog());
            Assert.Empty(service.LogDownloadFromDevice("IN", null));
        }

        [Fact]
        public void GetAllUserInfo_GivesARowPerTemplateFilteredByBioType()
        {
            using var service = Connected(4404);
            // Rows come one per template, not one per user. User 102 holds a fingerprint, a face
            // and a card, so it appears three times with privilege 3. The face row has finger
            // index 50, and the card row has index 0 with the card number as TmpData.
            Assert.Equal("101 Gita Rai 0 True FingerPrint 6 R2l0YSByaWdodCBpbmRleCBmaW5nZXI= | 102 Bikash Karki 3 True FingerPrint 1 QmlrYXNoIGxlZnQgaW5kZXg="
                + " | 102 Bikash Karki 3 True Face 50 QmlrYXNoIGZhY2U= | 102 Bikash Karki 3 True Card 0 55667788", Users(service));
            Assert.Equal("101 Gita Rai 0 True FingerPrint 6  | 102 Bikash Karki 3 True FingerPrint 1  | 102 Bikash Karki 3 True Face 50  | 102 Bikash Karki 3 True Card 0 55667788", Users(service, false));
            // The bioType filter keeps only the Face row.
            Assert.Equal("102 Bikash Karki 3 True Face 50 QmlrYXNoIGZhY2U=", Users(service, true, "Face"));
        }

        [Fact]
        public void DeviceInfoAndCapacity_CountWhatTheTerminalHolds()
        {
            using var service = Connected(4405);
            Assert.Equal("Serial Number: STUB4370, Firmware: Ver 6.60 stand-in, Type: ZK_Colour", service.FetchDeviceInfo());
            // The sixth out value is discarded; faces comes from the seventh.
            Assert.True(service.GetCapacityInfo(out int admins, out int users, out int fingers, out int records, out int passwords, out _, out int faces));
            // The seeded terminal holds 1 admin, 2 users, 2 fingerprints, 2 records, 1 password
            // and 1 face.
            Assert.Equal((1, 2, 2, 2, 1, 1), (admins, users, fingers, records, passwords, faces));
            // StartsWith is used because the text goes on past the password count.
            Assert.StartsWith("Admins: 1, Users: 2, Fingerprints: 2, Records: 2, Passwords: 1", service.GetCapacityInfoStr());
        }

        [Fact]
        public void UserPhotos_AreWrittenToThePhotoFolderAsEnrollJpg()
        {
            using var service = Connected(4406);
            string folder = DIACommonHelper.GetUserPhotoPath();
            // Removes photos left by an earlier run so that File.Exists reflects only this test;
            // File.Delete does nothing when a file is missing.
            File.Delete(folder + "101.jpg");
            File.Delete(folder + "102.jpg");
            // Asking for 101 writes only 101.jpg. Enroll 555 has no photo, so that call returns
            // false. GetAllUserPhoto then fetches the rest.
            Assert.True(service.DownloadUserPhoto(new List<int> { 101 }));
            Assert.True(File.Exists(folder + "101.jpg") && !File.Exists(folder + "102.jpg"));
            Assert.False(service.DownloadUserPhoto(new List<int> { 555 }));
            Assert.True(service.GetAllUserPhoto());
            Assert.True(File.Exists(folder + "102.jpg"));
        }

        [Fact]
        public void UploadUserInfo_WritesUsersTemplatesAndCards()
        {
            using var service = Connected(4407);
            // Users are matched to templates by EmployeeBioId. Ids 71 and 72 share enroll 301, so
            // one user gets both fingerprint index 4 and face index 50. Id 73 is card-only and
            // carries its card number in TmpData.
            var users = new List<UserInfoModel>
            {
                new UserInfoModel { EmployeeBioId = 71, EnrollNumber = "301", Name = "New One", Password = "9", Privelage = 2, Enabled = true, BioType = "FingerPrint" },
                new UserInfoModel { EmployeeBioId = 72, EnrollNumber = "301", Name = "New One", Password = "9", Privelage = 2, Enabled = true, BioType = "Face" },
                new UserInfoModel { EmployeeBioId = 73, EnrollNumber = "302", Name = "Card Only", Enabled = false, BioType = "Card", TmpData = "99887766" }
            };
            var templates = new List<UserTemplateModel>
            {
                new UserTemplateModel { EmployeeBioId = 71, BioType = "FingerPrint", FingerIndex = 4, iFlag = 1, TmpData = "ZmluZ2Vy" },
                new UserTemplateModel { EmployeeBioId = 72, BioType = "Face", FingerIndex = 50, TmpData = "ZmFjZQ==" }
            };
            Assert.True(service.UploadUserInfoToDevice(users, templates));
            // A card-only upload with null templates must also succeed.
            Assert.True(service.UploadUserInfoToDevice(users.Where(u => u.BioType == "Card").ToList(), null));
            // EndsWith is used because the seeded users 101 and 102 come first in the listing.
            Assert.EndsWith("301 New One 2 True FingerPrint 4 ZmluZ2Vy | 301 New One 2 True Face 50 ZmFjZQ== | 302 Card Only 0 False Card 0 99887766", Users(service));
        }

        [Fact]
        public void UserEdits_DeleteUsersSetPrivilegesDeleteFingerprintsAndCards()
        {
            using var service = Connected(4408);
            // Privilege and enabled are nullable, and null leaves that field unchanged: 101 gets
            // privilege 2 and stays enabled, while 102 keeps privilege 3 and becomes disabled.
            Assert.True(service.SetBulkPrivilege(new List<string> { "101" }, 2, null));
            Assert.True(service.SetBulkPrivilege(new List<string> { "102" }, null, false));
            // Removing 102's finger 1 and then its cards leaves only its face row.
            Assert.True(service.DeleteFingerPrint(new List<string> { "102" }, 1));
            Assert.True(service.DeleteCards(new List<string> { "102" }));
            Assert.Equal("101 Gita Rai 2 True FingerPrint 6  | 102 Bikash Karki 3 False Face 50 ", Users(service, false));

            // Deleting data that is already gone returns false. Unknown enroll 999 also fails,
            // with error -100.
            Assert.False(service.DeleteFingerPrint(new List<string> { "102" }, 1));
            Assert.False(service.SetBulkPrivilege(new List<string> { "999" }, 1, true));
            Assert.Equal("The data does not exist on the device or the operation is not supported (error code -100)", service.GetDeviceLastError());
            // Users are matched by EnrollNumber alone. Deleting 101 a second time fails because
            // the user no longer exists.
            Assert.True(service.DeleteUserInfoFromDevice(new List<UserInfoModel> { new UserInfoModel { EnrollNumber = "101" } }));
            Assert.False(service.DeleteUserInfoFromDevice(new List<UserInfoModel> { new UserInfoModel { EnrollNumber = "101" } }));
            Assert.StartsWith("102 ", Users(service));
        }

        [Fact]
        public void PowerOffAndRestart_EndTheSession()
        {
            using var service = Connected(4409);
            // A restart ends the session, so ClearAdmin fails until ConnectDevice is called again.
            // Powering off likewise leaves GetDeviceTime failing.
            Assert.True(service.RestartDevice());
            Assert.False(service.ClearAdmin());
            Assert.True(service.ConnectDevice("127.0.0.1", 4409, 0));
            Assert.True(service.PowerOffDevice());
            Assert.False(service.GetDeviceTime(out _, out _, out _, out _, out _, out _));
        }

        [Fact]
        public void Clock_IsReadAndSetFromADateOrThePc()
        {
            using var service = Connected(4410);
            // The given date is written to the clock and then read back field by field; seconds
            // are not compared.
            Assert.True(service.SetDeviceTime(new DateTime(2030, 5, 6, 7, 8, 9)));
            Assert.True(service.GetDeviceTime(out int year, out int month, out int day, out int hour, out int minute, out _));
            Assert.Equal((2030, 5, 6, 7, 8), (year, month, day, hour, minute));
            // With no argument the PC clock is used, so the read-back time must be within 5
            // seconds of DateTime.Now.
            Assert.True(service.SetDeviceTime());
            Assert.True(service.GetDeviceTime(out year, out month, out day, out hour, out minute, out int second));
            Assert.InRange((new DateTime(year, month, day, hour, minute, second) - DateTime.Now).TotalSeconds, -5, 5);
        }

        [Fact]
        public void EnableAndDisable_DecideWhetherTheTerminalTakesPunches()
        {
            StandIns.SeedTerminal(4411);
            var terminal = new zkemkeeper.CZKEM();
            using IDeviceService service = AppCommonHelper.GetDeviceInstance("ZK_Colour", 9);
            Assert.True(service.ConnectDevice("127.0.0.1", 4411, 0, terminal, false));
            // While the device is disabled, the terminal refuses punches.
            // DisableDeviceWithTimeOut(60) also disables it, and a timeout of 0 lets punches
            // through again at once.
            Assert.True(service.DisableDevice());
            Assert.False(terminal.AddAttendanceRecord("101", 1, 0, DateTime.Now, 0));
            Assert.True(service.EnableDevice());
            Assert.True(terminal.AddAttendanceRecord("101", 1, 0, DateTime.Now, 0));
            Assert.True(service.DisableDeviceWithTimeOut(60));
            Assert.False(terminal.AddAttendanceRecord("101", 1, 0, DateTime.Now, 0));
            Assert.True(service.DisableDeviceWithTimeOut(0));
            Assert.True(terminal.AddAttendanceRecord("101", 1, 0, DateTime.Now, 0));
        }

        [Fact]
        public void Clear_RemovesLogsUsersOrAdmins()
        {
            using var service = Connected(4412);
            // After ClearAdmin the capacity query reports 0 admins.
            Assert.True(service.ClearAdmin());
            Assert.True(service.GetCapacityInfo(out int admins, out _, out _, out _, out _, out _, out _) && admins == 0);
            // ClearUser takes a numeric code: 1 empties the terminal's Records list, 5 removes all
            // users, and 3 is refused.
            Assert.True(service.ClearUser(1));
            Assert.Empty(StandIns.Terminal(4412)["Records"]);
            Assert.True(service.ClearUser(5));
            Assert.Empty(service.GetAllUserInfo(false));
            Assert.False(service.ClearUser(3));
        }
    }
}
