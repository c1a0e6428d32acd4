/*
 * Drives a ZK attendance terminal through the zkemkeeper client held in axCZKEM1. It connects,
 * reads punch logs and users with their templates and cards, writes and deletes users, reads
 * status and clock, and controls the terminal. A caller connects first with ConnectDevice, which
 * can swap in an outside client, set the comm key and register real-time events; every later
 * method uses that same client and _machineNumber. Punches raised as events and downloaded logs
 * both pass through CreateLog, which stamps them with the constructor's device ID; punches raised
 * as events are pushed to the server one by one. Dispose unregisters the handlers and disconnects.
 */
using Nimble.Modules.Attendance.Models;
using NimbleDeviceIntegration.Service.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace NimbleDeviceIntegration.Service.Services
{
    /// <summary>
    /// IDeviceService over the zkemkeeper SDK of the ZK attendance terminals. Logs are reported
    /// under the device ID given to the constructor.
    /// </summary>
    public class ZKDeviceService : IDeviceService
    {
        /// <summary>
        /// Face templates are read and written under this single index, and GetAllUserInfo reports
        /// it as the FingerIndex of face rows.
        /// </summary>
        private const int FaceIndex = 50;
        /// <summary>
        /// Messages for the codes GetLastError can report; GetDeviceLastError falls back to a
        /// generic text for any other code.
        /// </summary>
        private static readonly Dictionary<int, string> SdkErrors = new Dictionary<int, string>
        {
            { 1, "No error" },
            { 0, "No data was found on the device" },
            { -1, "The device is not connected" },
            { -100, "The data does not exist on the device or the operation is not supported" },
            { -201, "The communication key does not match the device" },
            { -307, "The device could not be reached" }
        };

        private readonly int _deviceId;
        /// <summary>
        /// One API client per service instance, used only by PushRealTimeLog.
        /// </summary>
        private readonly ApiCommunicationService _apiService = new ApiCommunicationService();
        /// <summary>
        /// The first ConnectDevice overload replaces this client; every SDK call below goes through
        /// whichever client is held here at the time.
        /// </summary>
        private zkemkeeper.CZKEM axCZKEM1 = new zkemkeeper.CZKEM();
        /// <summary>
        /// Set on each connect and shown only by FetchDeviceInfo.
        /// </summary>
        private DeviceType _deviceType;
        /// <summary>
        /// A message set only when the ping fails; GetDeviceLastError prefers it over the SDK code,
        /// and each connect clears it.
        /// </summary>
        private string _lastError;

        /// <summary>
        /// Machine number passed to every SDK call; 1 unless a caller changes it.
        /// </summary>
        public int _machineNumber { get; set; } = 1;

        public ZKDeviceService(int deviceId)
        {
            _deviceId = deviceId;
        }

        #region Connection

        /// <summary>
        /// Adopts the given client, then connects without registering events; the online check is
        /// on by default here, off in the other overload.
        /// </summary>
        public bool ConnectDevice(string IpAddress, int Port, int CommKey, zkemkeeper.CZKEM _devClient, bool isCheckOnlineStatus = true)
        {
            axCZKEM1 = _devClient;
            return ConnectDevice(IpAddress, Port, CommKey, false, isCheckOnlineStatus);
        }

        public bool ConnectDevice(string IpAddress, int Port, int CommKey, bool isRegEvent = false, bool isCheckOnlineStatus = false, string deviceType = "")
        {
            _lastError = null;
            _deviceType = GetZkDeviceType(deviceType);
            // The ping runs before the comm key is set, so an offline device fails without any
            // connection attempt.
            if (isCheckOnlineStatus && !DIACommonHelper.IsDeviceOnline(IpAddress))
            {
                _lastError = $"Device {IpAddress} is offline";
                return false;
            }
            // The key is set before Connect_Net so the connection is made with it.
            axCZKEM1.SetCommPassword(CommKey);
            // On this failure _lastError stays null, so GetDeviceLastError reports the SDK's own
            // code.
            if (!axCZKEM1.Connect_Net(IpAddress, Port))
                return false;
            // The return code of the registration is not used here; the connect returns true
            // either way.
            if (isRegEvent)
                RegRealTimeEvents();
            return true;
        }

        public void DisconnectDevice()
        {
            axCZKEM1.Disconnect();
        }

        /// <summary>
        /// Example: code -201 with no ping message gives "The communication key does not match the
        /// device (error code -201)"; a code not in the table gives "Unknown device error (error
        /// code N)".
        /// </summary>
        public string GetDeviceLastError()
        {
            int errorCode = 0;
            axCZKEM1.GetLastError(ref errorCode);
            string message = _lastError ?? (SdkErrors.TryGetValue(errorCode, out string sdkMessage) ? sdkMessage : "Unknown device error");
            return $"{message} (error code {errorCode})";
        }

        public DeviceType GetZkDeviceType(string deviceType)
        {
            // TryParse also accepts numeric text, so IsDefined turns a number that names no member
            // into the default, just like empty or unknown names.
            return Enum.TryParse(deviceType, true, out DeviceType type) && Enum.IsDefined(typeof(DeviceType), type) ? type : default;
        }

        /// <summary>
        /// Handlers are removed before the connection is closed.
        /// </summary>
        public void Dispose()
        {
            UnRegRealTimeEvent();
            DisconnectDevice();
        }

        #endregion

        #region Real-time events

        /// <summary>
        /// Registers every handler and asks the terminal for all its events: 1 when it agreed,
        /// else the SDK's error code.
        /// </summary>
        public int RegRealTimeEvents()
        {
            // Removing first keeps a second call from attaching each handler twice.
            UnRegRealTimeEvent();
            axCZKEM1.OnEnrollFingerEx += axCZKEM1_OnEnrollFingerEx;
            axCZKEM1.OnDoor += axCZKEM1_OnDoor;
            axCZKEM1.OnAlarm += axCZKEM1_OnAlarm;
            axCZKEM1.OnHIDNum += axCZKEM1_OnHIDNum;
            axCZKEM1.OnNewUser += axCZKEM1_OnNewUser;
            axCZKEM1.OnDeleteTemplate += axCZKEM1_OnDeleteTemplate;
            axCZKEM1.OnFingerFeature += axCZKEM1_OnFingerFeature;
            axCZKEM1.OnAttTransactionEx += axCZKEM1_OnAttTransactionEx;
            axCZKEM1.OnAttTransaction += axCZKEM1_OnAttTransaction;
            axCZKEM1.OnVerify += axCZKEM1_OnVerify;
            axCZKEM1.OnFinger += axCZKEM1_OnFinger;
            axCZKEM1.OnWriteCard += axCZKEM1_OnWriteCard;
            axCZKEM1.OnEmptyCard += axCZKEM1_OnEmptyCard;
            axCZKEM1.OnKeyPress += axCZKEM1_OnKeyPress;
            axCZKEM1.OnEnrollFinger += axCZKEM1_OnEnrollFinger;
            // When the terminal refuses, the SDK code is returned in place of 1 so a caller can
            // report it.
            if (axCZKEM1.RegEvent(_machineNumber, 65535))
                return 1;
            int errorCode = 0;
            axCZKEM1.GetLastError(ref errorCode);
            return errorCode;
        }

        public void UnRegRealTimeEvent()
        {
            axCZKEM1.OnEnrollFingerEx -= axCZKEM1_OnEnrollFingerEx;
            axCZKEM1.OnDoor -= axCZKEM1_OnDoor;
            axCZKEM1.OnAlarm -= axCZKEM1_OnAlarm;
            axCZKEM1.OnHIDNum -= axCZKEM1_OnHIDNum;
            axCZKEM1.OnNewUser -= axCZKEM1_OnNewUser;
            axCZKEM1.OnDeleteTemplate -= axCZKEM1_OnDeleteTemplate;
            axCZKEM1.OnFingerFeature -= axCZKEM1_OnFingerFeature;
            axCZKEM1.OnAttTransactionEx -= axCZKEM1_OnAttTransactionEx;
            axCZKEM1.OnAttTransaction -= axCZKEM1_OnAttTransaction;
            axCZKEM1.OnVerify -= axCZKEM1_OnVerify;
            axCZKEM1.OnFinger -= axCZKEM1_OnFinger;
            axCZKEM1.OnWriteCard -= axCZKEM1_OnWriteCard;
            axCZKEM1.OnEmptyCard -= axCZKEM1_OnEmptyCard;
            axCZKEM1.OnKeyPress -= axCZKEM1_OnKeyPress;
            axCZKEM1.OnEnrollFinger -= axCZKEM1_OnEnrollFinger;
        }

        /// <summary>
        /// The punch time is built outside PushRealTimeLog's try, so an invalid date from the
        /// terminal throws here into the event call.
        /// </summary>
        public void axCZKEM1_OnAttTransactionEx(string EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month,
            int Day, int Hour, int Minute, int Second, int WorkCode)
        {
            PushRealTimeLog(EnrollNumber, AttState, new DateTime(Year, Month, Day, Hour, Minute, Second), WorkCode);
        }

        /// <summary>
        /// Same as the Ex handler for a numeric enroll number; the work code is sent as 0.
        /// </summary>
        public void axCZKEM1_OnAttTransaction(int EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month,
            int Day, int Hour, int Minute, int Second)
        {
            PushRealTimeLog(EnrollNumber.ToString(), AttState, new DateTime(Year, Month, Day, Hour, Minute, Second), 0);
        }

        /// <summary>
        /// This handler and those below only write a line to Trace; none of them changes device
        /// data or this object's state.
        /// </summary>
        public void axCZKEM1_OnEnrollFingerEx(string EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength) =>
            Trace.WriteLine($"OnEnrollFingerEx: EnrollNumber={EnrollNumber} FingerIndex={FingerIndex} ActionResult={ActionResult} TemplateLength={TemplateLength}");

        public void axCZKEM1_OnDoor(int EventType) => Trace.WriteLine($"OnDoor: EventType={EventType}");

        public void axCZKEM1_OnAlarm(int AlarmType, int EnrollNumber, int Verified) =>
            Trace.WriteLine($"OnAlarm: AlarmType={AlarmType} EnrollNumber={EnrollNumber} Verified={Verified}");

        public void axCZKEM1_OnHIDNum(int CardNumber) => Trace.WriteLine($"OnHIDNum: CardNumber={CardNumber}");

        public void axCZKEM1_OnNewUser(int EnrollNumber) => Trace.WriteLine($"OnNewUser: EnrollNumber={EnrollNumber}");

        public void axCZKEM1_OnDeleteTemplate(int EnrollNumber, int FingerIndex) =>
            Trace.WriteLine($"OnDeleteTemplate: EnrollNumber={EnrollNumber} FingerIndex={FingerIndex}");

        public void axCZKEM1_OnFingerFeature(int Score) => Trace.WriteLine($"OnFingerFeature: Score={Score}");

        public void axCZKEM1_OnVerify(int UserID) => Trace.WriteLine($"OnVerify: UserID={UserID}");

        public void axCZKEM1_OnFinger() => Trace.WriteLine("OnFinger");

        public void axCZKEM1_OnWriteCard(int iEnrollNumber, int iActionResult, int iLength) =>
            Trace.WriteLine($"OnWriteCard: EnrollNumber={iEnrollNumber} ActionResult={iActionResult} Length={iLength}");

        public void axCZKEM1_OnEmptyCard(int iActionResult) => Trace.WriteLine($"OnEmptyCard: ActionResult={iActionResult}");

        public void axCZKEM1_OnKeyPress(int iKey) => Trace.WriteLine($"OnKeyPress: Key={iKey}");

        public void axCZKEM1_OnEnrollFinger(int EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength) =>
            Trace.WriteLine($"OnEnrollFinger: EnrollNumber={EnrollNumber} FingerIndex={FingerIndex} ActionResult={ActionResult} TemplateLength={TemplateLength}");

        /// <summary>
        /// Pushes a punch made at the terminal as a real-time log.
        /// </summary>
        private void PushRealTimeLog(string enrollNumber, int attState, DateTime punchTime, int workCode)
        {
            // Real-time punches carry no device direction, and attState becomes
            // DirectionFromDevice. CreateLog is outside the try, so a non-numeric enroll number
            // throws into the event call.
            DeviceRawLog log = CreateLog(enrollNumber, punchTime, null, attState, workCode);
            try
            {
                // Result blocks the event thread until the server answers; any failure, also one
                // wrapped in an AggregateException, ends in the catch and is only traced.
                ClientResponse response = _apiService.PushLogsToServer(new List<DeviceRawLog> { log }, _deviceId, true).Result;
                Trace.WriteLine($"Real-time log of {enrollNumber} pushed: {response.StatusType} {response.Message}");
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Real-time log of {enrollNumber} not pushed: {ex.GetBaseException().Message}");
            }
        }

        #endregion

        #region Logs and users

        /// <summary>
        /// Reads the whole general log into the SDK, then takes one record per
        /// SSR_GetGeneralLogData call until it returns false. An empty list means either no records
        /// or a failed read, and a non-numeric enroll number throws out of CreateLog and drops the
        /// whole download.
        /// </summary>
        public ICollection<DeviceRawLog> LogDownloadFromDevice(string deviceDirection, zkemkeeper.CZKEM _devClient)
        {
            zkemkeeper.CZKEM client = _devClient ?? axCZKEM1;
            var logs = new List<DeviceRawLog>();
            if (!client.ReadGeneralLogData(_machineNumber))
                return logs;
            // Passed by ref and reused across records, so each record gets whatever the last call
            // left in it.
            int workCode = 0;
            while (client.SSR_GetGeneralLogData(_machineNumber, out string enrollNumber, out int verifyMode, out int inOutMode,
                out int year, out int month, out int day, out int hour, out int minute, out int second, ref workCode))
            {
                logs.Add(CreateLog(enrollNumber, new DateTime(year, month, day, hour, minute, second), deviceDirection, inOutMode, workCode));
            }
            return logs;
        }

        /// <summary>
        /// One row per fingerprint, face and card of each user, filtered by BioType ("" = all);
        /// null when the users can't be read.
        /// </summary>
        public ICollection<UserInfoModel> GetAllUserInfo(bool isReturnTemplate, string BioType = "")
        {
            // Null means the read failed, while an empty list means the terminal has no matching
            // rows.
            if (!axCZKEM1.ReadAllUserID(_machineNumber))
                return null;
            var users = new List<UserInfoModel>();
            while (axCZKEM1.SSR_GetAllUserInfo(_machineNumber, out string enrollNumber, out string name, out string password, out int privilege, out bool enabled))
            {
                // The card number is read for the user just fetched, before any template call.
                axCZKEM1.GetStrCardNumber(out string cardNumber);
                // Builds a row from the current user's values. Template text is kept only when
                // isReturnTemplate is set, but a card number is always kept since it is the row's
                // data; TempLength is filled either way.
                UserInfoModel NewRow(string bioType, int index, int flag, string data) => new UserInfoModel
                {
                    BioType = bioType, Enabled = enabled, EnrollNumber = enrollNumber, FingerIndex = index, iFlag = flag,
                    MachineNumber = _machineNumber, Name = name, Password = password, Privelage = privilege,
                    TempLength = data.Length, TmpData = isReturnTemplate || bioType == "Card" ? data : null
                };

                // Example: a user with fingers 0 and 3, a face and card 1234 gives four rows with
                // filter "", two with "FingerPrint" and one with "Card".
                if (string.IsNullOrEmpty(BioType) || BioType == "FingerPrint")
                {
                    // Indexes 0 to 9, one per finger; only the indexes the SDK returns a template
                    // for become rows.
                    for (int index = 0; index < 10; index++)
                    {
                        if (axCZKEM1.GetUserTmpExStr(_machineNumber, enrollNumber, index, out int flag, out string template, out _))
                            users.Add(NewRow("FingerPrint", index, flag, template));
                    }
                }
                string face = "";
                int faceLength = 0;
                // Filled by ref; a user without a face adds no row.
                if ((string.IsNullOrEmpty(BioType) || BioType == "Face") && axCZKEM1.GetUserFaceStr(_machineNumber, enrollNumber, FaceIndex, ref face, ref faceLength))
                    users.Add(NewRow("Face", FaceIndex, 0, face));
                // A card number of "0" counts as no card.
                if ((string.IsNullOrEmpty(BioType) || BioType == "Card") && !string.IsNullOrEmpty(cardNumber) && cardNumber != "0")
                    users.Add(NewRow("Card", 0, 0, cardNumber));
            }
            return users;
        }

        public bool UploadUserInfoToDevice(ICollection<UserInfoModel> model, ICollection<UserTemplateModel> userTemplates)
        {
            // Users are written before templates so each template has an owner. One row per
            // EnrollNumber is written, a Card row first when one exists; without a Card row the
            // user's card is cleared.
            foreach (var user in model.GroupBy(g => g.EnrollNumber).Select(g => g.OrderBy(o => o.BioType == "Card" ? 0 : 1).First()))
            {
                // The card is set just before SSR_SetUserInfo, which writes it with the user, so
                // the two calls must stay in this order.
                axCZKEM1.SetStrCardNumber(user.BioType == "Card" ? user.TmpData : "");
                // The first failure stops the whole upload; users already written stay on the
                // device.
                if (!axCZKEM1.SSR_SetUserInfo(_machineNumber, user.EnrollNumber, user.Name, user.Password, user.Privelage, user.Enabled))
                    return false;
            }
            foreach (var template in userTemplates ?? new List<UserTemplateModel>())
            {
                // Templates are matched by EmployeeBioId, and the first row with it supplies the
                // enroll number; templates whose row is absent are skipped.
                var user = model.FirstOrDefault(f => f.EmployeeBioId == template.EmployeeBioId);
                if (user == null)
                    continue;
                // Face templates go under FaceIndex with their text length; any other BioType is
                // written as a fingerprint at its own FingerIndex and flag.
                bool saved = template.BioType == "Face"
                    ? axCZKEM1.SetUserFaceStr(_machineNumber, user.EnrollNumber, FaceIndex, template.TmpData, template.TmpData.Length)
                    : axCZKEM1.SetUserTmpExStr(_machineNumber, user.EnrollNumber, template.FingerIndex, template.iFlag, template.TmpData);
                if (!saved)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Distinct keeps a user with several rows from being deleted twice, and All stops at the
        /// first failure, leaving earlier users deleted.
        /// </summary>
        public bool DeleteUserInfoFromDevice(ICollection<UserInfoModel> model)
        {
            // Backup number 12 deletes the user with all their data.
            return model.Select(s => s.EnrollNumber).Distinct().All(enrollNumber => axCZKEM1.SSR_DeleteEnrollData(_machineNumber, enrollNumber, 12));
        }

        /// <summary>
        /// A null privilege or enabled keeps the user's own.
        /// </summary>
        public bool SetBulkPrivilege(List<string> enrollNos, int? previlege, bool? enabled)
        {
            // Each user is read first so the values not being changed are written back as they
            // were. Example: privilege 3 and enabled null set privilege 3 and keep each user's
            // enabled flag. All stops at the first user that can't be read or written, and earlier
            // users stay changed.
            return enrollNos.All(enrollNumber =>
                axCZKEM1.SSR_GetUserInfo(_machineNumber, enrollNumber, out string name, out string password, out int userPrivilege, out bool userEnabled)
                && axCZKEM1.SSR_SetUserInfo(_machineNumber, enrollNumber, name, password, previlege ?? userPrivilege, enabled ?? userEnabled));
        }

        public bool DeleteFingerPrint(List<string> enrollNos, int deletionNo)
        {
            // deletionNo is passed unchanged to SSR_DelUserTmpExt for every user; All stops at the
            // first failure.
            return enrollNos.All(enrollNumber => axCZKEM1.SSR_DelUserTmpExt(_machineNumber, enrollNumber, deletionNo));
        }

        public bool DeleteCards(List<string> enrollNos)
        {
            // Reads the user, sets an empty card, then writes the user back with its own values,
            // which clears only the card; All stops at the first failure.
            return enrollNos.All(enrollNumber =>
                axCZKEM1.SSR_GetUserInfo(_machineNumber, enrollNumber, out string name, out string password, out int privilege, out bool enabled)
                && axCZKEM1.SetStrCardNumber("")
                && axCZKEM1.SSR_SetUserInfo(_machineNumber, enrollNumber, name, password, privilege, enabled));
        }

        #endregion

        #region Device information and photos

        public string FetchDeviceInfo()
        {
            string firmware = "";
            // Empty when either read fails; the type shown is the one parsed at connect time.
            if (!axCZKEM1.GetFirmwareVersion(_machineNumber, ref firmware) || !axCZKEM1.GetSerialNumber(_machineNumber, out string serialNumber))
                return string.Empty;
            return $"Serial Number: {serialNumber}, Firmware: {firmware}, Type: {_deviceType}";
        }

        public bool GetCapacityInfo(out int adminCnt, out int userCount, out int fpCnt, out int recordCnt, out int pwdCnt, out int oplogCnt, out int faceCnt)
        {
            // All counts start at 0 and the reads stop at the first failure, so when it returns
            // false the later counts stay 0.
            adminCnt = userCount = fpCnt = recordCnt = pwdCnt = oplogCnt = faceCnt = 0;
            return axCZKEM1.GetDeviceStatus(_machineNumber, 1, ref adminCnt)
                && axCZKEM1.GetDeviceStatus(_machineNumber, 2, ref userCount)
                && axCZKEM1.GetDeviceStatus(_machineNumber, 3, ref fpCnt)
                && axCZKEM1.GetDeviceStatus(_machineNumber, 4, ref pwdCnt)
                && axCZKEM1.GetDeviceStatus(_machineNumber, 5, ref oplogCnt)
                && axCZKEM1.GetDeviceStatus(_machineNumber, 6, ref recordCnt)
                && axCZKEM1.GetDeviceStatus(_machineNumber, 21, ref faceCnt);
        }

        public string GetCapacityInfoStr()
        {
            // Empty when any count can't be read, so partial counts are never shown.
            if (!GetCapacityInfo(out int adminCnt, out int userCount, out int fpCnt, out int recordCnt, out int pwdCnt, out int oplogCnt, out int faceCnt))
                return string.Empty;
            return $"Admins: {adminCnt}, Users: {userCount}, Fingerprints: {fpCnt}, Records: {recordCnt}, Passwords: {pwdCnt}, Operation logs: {oplogCnt}, Faces: {faceCnt}";
        }

        /// <summary>
        /// Writes each user's photo as "&lt;enroll&gt;.jpg" into the photo folder; true when all
        /// were found.
        /// </summary>
        public bool DownloadUserPhoto(ICollection<int> enrollIDs)
        {
            // ToList runs every download before All checks the results, so one missing photo
            // doesn't stop the others.
            return enrollIDs.Select(s => DownloadPhoto(s.ToString())).ToList().All(downloaded => downloaded);
        }

        public bool GetAllUserPhoto()
        {
            if (!axCZKEM1.ReadAllUserID(_machineNumber))
                return false;
            var enrollNumbers = new List<string>();
            while (axCZKEM1.SSR_GetAllUserInfo(_machineNumber, out string enrollNumber, out _, out _, out _, out _))
                enrollNumbers.Add(enrollNumber);
            // Here true means at least one photo was downloaded, unlike DownloadUserPhoto, which
            // needs every one.
            return enrollNumbers.Select(DownloadPhoto).ToList().Any(downloaded => downloaded);
        }

        private bool DownloadPhoto(string enrollNumber)
        {
            string fileName = enrollNumber + ".jpg";
            // The terminal's "<enroll>.jpg" is saved under the same name in the photo folder,
            // which GetUserPhotoPath creates when missing.
            return axCZKEM1.DownloadFile(_machineNumber, fileName, DIACommonHelper.GetUserPhotoPath() + fileName);
        }

        #endregion

        #region Device control

        public bool PowerOffDevice() => axCZKEM1.PowerOffDevice(_machineNumber);

        public bool RestartDevice() => axCZKEM1.RestartDevice(_machineNumber);

        public bool GetDeviceTime(out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond)
        {
            // Zeroed first so the outs hold defined values even when the read fails.
            dwYear = dwMonth = dwDay = dwHour = dwMinute = dwSecond = 0;
            return axCZKEM1.GetDeviceTime(_machineNumber, ref dwYear, ref dwMonth, ref dwDay, ref dwHour, ref dwMinute, ref dwSecond);
        }

        /// <summary>
        /// Sets the terminal's clock to the PC's time.
        /// </summary>
        public bool SetDeviceTime() => axCZKEM1.SetDeviceTime(_machineNumber);

        /// <summary>
        /// Only whole seconds reach the terminal, and the value's Kind is not looked at.
        /// </summary>
        public bool SetDeviceTime(DateTime dateTimeVal) =>
            SetDeviceTime(dateTimeVal.Year, dateTimeVal.Month, dateTimeVal.Day, dateTimeVal.Hour, dateTimeVal.Minute, dateTimeVal.Second);

        public bool SetDeviceTime(int Year, int Month, int Day, int Hour, int Minute, int Second) =>
            axCZKEM1.SetDeviceTime2(_machineNumber, Year, Month, Day, Hour, Minute, Second);

        public bool EnableDevice() => axCZKEM1.EnableDevice(_machineNumber, true);

        public bool DisableDevice() => axCZKEM1.EnableDevice(_machineNumber, false);

        public bool DisableDeviceWithTimeOut(int timeOutSec) => axCZKEM1.DisableDeviceWithTimeOut(_machineNumber, timeOutSec);

        public bool ClearGeneralLog() => axCZKEM1.ClearGLog(_machineNumber);

        /// <summary>
        /// dataType 1 attendance records, 2 fingerprints, 4 operation logs, 5 users.
        /// </summary>
        public bool ClearUser(int dataType) => axCZKEM1.ClearData(_machineNumber, dataType);

        public bool ClearAdmin() => axCZKEM1.ClearAdministrators(_machineNumber);

        #endregion

        /// <summary>
        /// Shared by downloaded and real-time logs. Convert.ToInt32 throws on a non-numeric enroll
        /// number. The time is split into an invariant date and "HH:mm:ss" time, so a punch at
        /// 9:05:07 gives "09:05:07"; DownloadDate is the PC's local time when the log is built.
        /// </summary>
        private DeviceRawLog CreateLog(string enrollNumber, DateTime logTime, string deviceDirection, int inOutMode, int workCode)
        {
            return new DeviceRawLog
            {
                DeviceID = _deviceId,
                AttEnrollID = Convert.ToInt32(enrollNumber),
                LogDate = logTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                LogTime = logTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                DeviceDirection = deviceDirection,
                DirectionFromDevice = inOutMode.ToString(),
                WorkCode = workCode.ToString(),
                DownloadDate = DateTime.Now
            };
        }
    }
}
