/*
 * A disposable contract for working with an attendance device. It covers connecting and
 * disconnecting, handlers for device events, and commands that read logs, users, photos, capacity
 * and the clock, upload or delete users, set the time, and clear or change stored data. The
 * settable _machineNumber is the only state the contract exposes. Results come back as bool flags,
 * counts, strings, collections or out parameters.
 */
using Nimble.Modules.Attendance.Models;
using NimbleDeviceIntegration.Service.Models;
using System;
using System.Collections.Generic;

namespace NimbleDeviceIntegration.Service.Services
{
    public interface IDeviceService : IDisposable
    {
        int _machineNumber { get; set; }

        /// <summary>
        /// The axCZKEM1_ handlers are public members of the interface, so any holder of an
        /// IDeviceService can call them directly.
        /// </summary>
        void axCZKEM1_OnEnrollFingerEx(string EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength);
        void axCZKEM1_OnDoor(int EventType);
        void axCZKEM1_OnAlarm(int AlarmType, int EnrollNumber, int Verified);
        void axCZKEM1_OnHIDNum(int CardNumber);
        void axCZKEM1_OnNewUser(int EnrollNumber);
        void axCZKEM1_OnDeleteTemplate(int EnrollNumber, int FingerIndex);
        void axCZKEM1_OnFingerFeature(int Score);
        /// <summary>
        /// Unlike the non-Ex variant below, this one takes EnrollNumber as a string and adds a
        /// WorkCode argument.
        /// </summary>
        void axCZKEM1_OnAttTransactionEx(string EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month,
            int Day, int Hour, int Minute, int Second, int WorkCode);
        void axCZKEM1_OnAttTransaction(int EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month,
            int Day, int Hour, int Minute, int Second);
        void axCZKEM1_OnVerify(int UserID);
        void axCZKEM1_OnFinger();
        void axCZKEM1_OnWriteCard(int iEnrollNumber, int iActionResult, int iLength);
        void axCZKEM1_OnEmptyCard(int iActionResult);
        void axCZKEM1_OnKeyPress(int iKey);
        void axCZKEM1_OnEnrollFinger(int EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength);
        /// <summary>
        /// The overloads differ in their isCheckOnlineStatus default: true here, false in the other
        /// one. A three-argument call such as ConnectDevice(ip, port, key) binds to the second
        /// overload, because this one has no default for _devClient.
        /// </summary>
        bool ConnectDevice(string IpAddress, int Port, int CommKey, zkemkeeper.CZKEM _devClient, bool isCheckOnlineStatus = true);
        bool ConnectDevice(string IpAddress, int Port, int CommKey, bool isRegEvent = false,
            bool isCheckOnlineStatus = false, string deviceType = "");
        void DisconnectDevice();
        string GetDeviceLastError();
        int RegRealTimeEvents();
        void UnRegRealTimeEvent();
        DeviceType GetZkDeviceType(string deviceType);
        ICollection<DeviceRawLog> LogDownloadFromDevice(string deviceDirection, zkemkeeper.CZKEM _devClient);
        ICollection<UserInfoModel> GetAllUserInfo(bool isReturnTemplate, string BioType = "");
        string FetchDeviceInfo();
        bool DownloadUserPhoto(ICollection<int> enrollIDs);
        bool GetAllUserPhoto();
        string GetCapacityInfoStr();
        /// <summary>
        /// Implementations must assign all seven out parameters before returning, even when they
        /// return false.
        /// </summary>
        bool GetCapacityInfo(out int adminCnt, out int userCount, out int fpCnt, out int recordCnt, out int pwdCnt, out int oplogCnt, out int faceCnt);
        bool UploadUserInfoToDevice(ICollection<UserInfoModel> model, ICollection<UserTemplateModel> userTemplates);
        bool DeleteUserInfoFromDevice(ICollection<UserInfoModel> model);
        bool PowerOffDevice();
        bool RestartDevice();
        bool GetDeviceTime(out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond);
        /// <summary>
        /// The three overloads set the clock with no argument, with a DateTime, or with separate
        /// components.
        /// </summary>
        bool SetDeviceTime();
        bool SetDeviceTime(DateTime dateTimeVal);
        bool SetDeviceTime(int Year, int Month, int Day, int Hour, int Minute, int Second);
        bool EnableDevice();
        bool DisableDevice();
        bool DisableDeviceWithTimeOut(int timeOutSec);
        bool ClearGeneralLog();
        bool ClearUser(int dataType);
        bool ClearAdmin();
        bool SetBulkPrivilege(List<string> enrollNos, int? previlege, bool? enabled);
        bool DeleteFingerPrint(List<string> enrollNos, int deletionNo);
        bool DeleteCards(List<string> enrollNos);
    }
}
