/*
 * Drives ApiCommunicationService against the local API server that the StandIns fixture starts and
 * logs into, checking each call's data and the server's refusal messages. The tests share static
 * state: the access token in BaseApiConsumeHelper.AppConfigModel and
 * SecurityService.LoginSuccessModel, so a test that changes the token restores it in a finally
 * block. Every call is awaited through .Result, so a refused call surfaces wrapped in an exception
 * whose GetBaseException carries the server's text. Pushes write to devices 3 and 42, which no
 * other count here reads, so the device 2 counts stay at four.
 */
using Nimble.Modules.Attendance.Models;
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NimbleDeviceIntegration.Tests
{
    /// <summary>
    /// Joining this collection gives the class the running server and the kiosk login before its
    /// first test.
    /// </summary>
    [Collection("StandIns")]
    public class ApiCommunicationServiceTests
    {
        private readonly ApiCommunicationService _api = new ApiCommunicationService();

        [Fact]
        public void Login_StoresTheTokenOrThrowsTheServersRefusal()
        {
            // A successful login must both return true and hand the new token to the helper's
            // config.
            Assert.True(_api.Login(new LoginModel { User = "admin", Pass = "admin@123", MobileIdentity = "DIA" }).Result);
            Assert.Equal(SecurityService.LoginSuccessModel.Token, BaseApiConsumeHelper.AppConfigModel.LatestAccessToken);
            Assert.True(SecurityService.HasFormPermission());

            // The refused login's task faults, so .Result throws and the server's message is found
            // on the innermost exception.
            var refused = Assert.ThrowsAny<Exception>(() => _api.Login(new LoginModel { User = "admin", Pass = "wrong" }).Result);
            Assert.Contains("Invalid user name or password.", refused.GetBaseException().Message);
        }

        [Fact]
        public void EveryCall_IsRefusedWithATokenTheServerDidNotIssue()
        {
            string token = BaseApiConsumeHelper.AppConfigModel.LatestAccessToken;
            // The forged token is restored in finally; without that every later test would be
            // refused too.
            BaseApiConsumeHelper.AppConfigModel.LatestAccessToken = "forged";
            try
            {
                var refused = Assert.ThrowsAny<Exception>(() => _api.GetDeviceList().Result);
                Assert.Contains("Invalid or expired access token.", refused.GetBaseException().Message);
            }
            finally
            {
                BaseApiConsumeHelper.AppConfigModel.LatestAccessToken = token;
            }
        }

        [Fact]
        public void GetDeviceList_ListsTheDevicesOfThisClientMac()
        {
            var devices = _api.GetDeviceList().Result;
            // Formatting each device as "id name" checks order, ids and names in one comparison.
            Assert.Equal(new[] { "1 Main Gate", "2 Back Office" }, devices.Select(d => $"{d.DeviceId} {d.DeviceName}"));
        }

        [Fact]
        public void GetDeviceInfo_GivesTheDeviceOrThrowsTheServersMessage()
        {
            Device device = _api.GetDeviceInfo(2).Result;
            Assert.Equal(("127.0.0.1", 4371, 1234, "ZK_IFace"), (device.IpAddress, device.Port, device.CommKey, device.DeviceType));

            // Unlike the other refusals this message is matched exactly, not by Contains.
            var unknown = Assert.ThrowsAny<Exception>(() => _api.GetDeviceInfo(99).Result);
            Assert.Equal("Device not found for ID 99.", unknown.GetBaseException().Message);
        }

        [Fact]
        public void GetDeviceUserListFromDb_AppliesEachFilter()
        {
            // A null enroll number means no enroll filter, giving all four users of device 2.
            var all = _api.GetDeviceUserListFromDb(2, null).Result;
            Assert.Equal(4, all.Count);
            // Only the fourth user of device 2 carries template data; the rest have null TmpData.
            Assert.Equal(new string[] { null, null, null, "10203040" }, all.Select(u => u.TmpData));
            Assert.Single(_api.GetDeviceUserListFromDb(2, 202).Result);
            Assert.Equal("201", Assert.Single(_api.GetDeviceUserListFromDb(2, null, "Face").Result).EnrollNumber);
            // With the fourth argument true, every returned user must have a non-empty template.
            Assert.All(_api.GetDeviceUserListFromDb(2, null, "FingerPrint", true).Result, u => Assert.NotEmpty(u.TmpData));
            // A null device id searches every device, so user 203 is found without naming its
            // device.
            Assert.Contains(_api.GetDeviceUserListFromDb(null, null).Result, u => u.EnrollNumber == "203");
        }

        [Fact]
        public void GetDeviceUserTemplateOnlyListFromDbByBioID_GivesThoseTemplates()
        {
            // Bio ids 1 and 3 each yield one fingerprint template, shown as "bioId type
            // fingerIndex data".
            var templates = _api.GetDeviceUserTemplateOnlyListFromDbByBioID(new List<int> { 1, 3 }).Result;
            Assert.Equal(new[] { "1 FingerPrint 6 U2l0YSByaWdodCBpbmRleCBmaW5n", "3 FingerPrint 1 UmFtIGxlZnQgaW5kZXggZmluZ2Vy" },
                templates.Select(t => $"{t.EmployeeBioId} {t.BioType} {t.FingerIndex} {t.TmpData}"));
        }

        [Fact]
        public void PushUsersToServer_StoresTheUsersForTheDevice()
        {
            var user = new UserInfoModel { EnrollNumber = "777", Name = "Pushed User", BioType = "FingerPrint", FingerIndex = 3, TmpData = "cHVzaGVk", Enabled = true };
            // The pushed user is read back with enroll filter 777, an empty bio type and templates
            // only.
            Assert.True(_api.PushUsersToServer(new List<UserInfoModel> { user }, 3).Result.IsSuccess);

            var stored = Assert.Single(_api.GetDeviceUserListFromDb(3, 777, "", true).Result);
            Assert.Equal(("Pushed User", "cHVzaGVk"), (stored.Name, stored.TmpData));
        }

        [Fact]
        public void PushUserPhotoToServer_PostsTheChosenPhotosOrSaysThereAreNone()
        {
            string folder = DIACommonHelper.GetUserPhotoPath();
            // Emptying the photo folder makes the first call see no files at all.
            Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            Assert.Equal("No file found for upload", _api.PushUserPhotoToServer(null, 1).Result.Message);

            // The path is joined by plain concatenation, so the photo folder path ends with a
            // separator.
            File.WriteAllBytes(folder + "501.jpg", new byte[] { 1, 2, 3 });
            File.WriteAllBytes(folder + "502.jpg", new byte[] { 4, 5 });
            // Only 502 is chosen, so 501.jpg on disk is skipped and the message counts one photo.
            ClientResponse response = _api.PushUserPhotoToServer(new List<int> { 502 }, 1).Result;
            Assert.True(response.IsSuccess);
            Assert.Equal("1 photos saved: 502.jpg.", response.Message);
        }

        [Fact]
        public void PushLogsToServer_MakesTheNewestLogTheLatestDate()
        {
            // Device 42 starts with no logs, which the server reports as "noRecord".
            Assert.Equal("noRecord", _api.GetLatestDeviceRawLogDate(42).Result);
            var logs = new List<DeviceRawLog>
            {
                new DeviceRawLog { DeviceID = 42, AttEnrollID = 5, LogDate = "2026-03-02", LogTime = "08:00:00" },
                new DeviceRawLog { DeviceID = 42, AttEnrollID = 6, LogDate = "2026-03-02", LogTime = "17:30:15" }
            };
            Assert.True(_api.PushLogsToServer(logs, 42).Result.IsSuccess);
            // The latest date is the newer log's LogDate and LogTime joined by a space.
            Assert.Equal("2026-03-02 17:30:15", _api.GetLatestDeviceRawLogDate(42).Result);
            // Logs pushed through this call are stored with isRealTimeLog false.
            Assert.All(StandIns.Stored("logs").Where(l => (int)l["DeviceID"] == 42), l => Assert.False((bool)l["isRealTimeLog"]));
        }

        [Fact]
        public void Deserilize_TurnsABodyThatIsNotJsonIntoAnError()
        {
            // A body that is not JSON becomes an error response whose message is the raw body.
            ClientResponse response = _api.DeserilizeApiResponse("<html>Bad Gateway</html>");
            Assert.Equal((true, "<html>Bad Gateway</html>"), (response.IsError, response.Message));

            SelfServiceApiModel login = _api.DeserilizeSelfServiceApiResponse("<html>Bad Gateway</html>");
            Assert.Equal(SelfServiceApiModel.ApiResponseStatusEnum.NetworkError, login.Status);
            // A NetworkError self-service result turned into a ClientResponse is not a success.
            Assert.False(new ClientResponse().Set(login).IsSuccess);
        }
    }
}
