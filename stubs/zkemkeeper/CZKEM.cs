// Stand-in for the ZK terminals' SDK (zkemkeeper, a Windows COM library) and for the terminals
// themselves. It has only the members NimbleDeviceIntegration calls. Each terminal is a JSON file
// "<ip>_<port>.json" in the folder named by the environment variable ZKEM_TERMINALS_DIR (default:
// "terminals" beside the program), holding its comm key, users, templates, cards, attendance
// records, photos, clock and enabled state. A terminal with no file does not connect.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace zkemkeeper
{
    /// <summary>
    /// Keeps each terminal's state in its JSON file: every call re-reads the file, and a call that
    /// changes the terminal writes it back and adds one to its operation-log count. SetCommPassword
    /// must come before Connect_Net, which compares the key. ReadAllUserID and ReadGeneralLogData
    /// take a snapshot that SSR_GetAllUserInfo and SSR_GetGeneralLogData then step through one row
    /// per call. A user read leaves its card for GetStrCardNumber, and SetStrCardNumber must come
    /// before SSR_SetUserInfo. GetLastError reports the code from the last failing call, or 1 after
    /// a success. The machineNumber argument is ignored by every method.
    /// </summary>
    public class CZKEM
    {
        private const int ErrNoData = 0, ErrNotConnected = -1, ErrNotFound = -100, ErrCommKey = -201, ErrUnreachable = -307;

        private int _commKey, _lastError, _userIndex, _recordIndex;
        private string _file, _cardNumber = "";
        private bool _eventsRegistered;
        private List<TerminalUser> _users = new List<TerminalUser>();
        private List<TerminalRecord> _records = new List<TerminalRecord>();

        /// <summary>
        /// Of these events, only OnAttTransactionEx is ever raised, and only by AddAttendanceRecord
        /// after RegEvent; the others are never raised in this stub, unlike the SDK, where a
        /// registered terminal raises them when something happens on it.
        /// </summary>
        public event Action<string, int, int, int> OnEnrollFingerEx;
        public event Action<int> OnDoor;
        public event Action<int, int, int> OnAlarm;
        public event Action<int> OnHIDNum;
        public event Action<int> OnNewUser;
        public event Action<int, int> OnDeleteTemplate;
        public event Action<int> OnFingerFeature;
        public event Action<string, int, int, int, int, int, int, int, int, int, int> OnAttTransactionEx;
        public event Action<int, int, int, int, int, int, int, int, int, int> OnAttTransaction;
        public event Action<int> OnVerify;
        public event Action OnFinger;
        public event Action<int, int, int> OnWriteCard;
        public event Action<int> OnEmptyCard;
        public event Action<int> OnKeyPress;
        public event Action<int, int, int, int> OnEnrollFinger;

        public bool SetCommPassword(int commKey)
        {
            _commKey = commKey;
            return true;
        }

        public bool Connect_Net(string ipAddress, int port)
        {
            string dir = Environment.GetEnvironmentVariable("ZKEM_TERMINALS_DIR") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "terminals");
            string file = Path.Combine(dir, $"{ipAddress}_{port}.json");
            if (!File.Exists(file))
                return Fail(ErrUnreachable);
            if (JsonConvert.DeserializeObject<Terminal>(File.ReadAllText(file)).CommKey != _commKey)
                return Fail(ErrCommKey);
            _file = file;
            return Ok();
        }

        public void Disconnect()
        {
            _file = null;
            _eventsRegistered = false;
        }

        public bool GetLastError(ref int errorCode)
        {
            errorCode = _lastError;
            return true;
        }

        public bool RegEvent(int machineNumber, int eventMask)
        {
            return Use(t => _eventsRegistered = eventMask != 0);
        }

        public bool ReadGeneralLogData(int machineNumber)
        {
            return Use(t =>
            {
                _records = t.Records.ToList();
                _recordIndex = 0;
                return _records.Count > 0 || Fail(ErrNoData);
            });
        }

        public bool SSR_GetGeneralLogData(int machineNumber, out string enrollNumber, out int verifyMode, out int inOutMode, out int year, out int month, out int day, out int hour, out int minute, out int second, ref int workCode)
        {
            TerminalRecord r = _file != null && _recordIndex < _records.Count ? _records[_recordIndex++] : null;
            enrollNumber = r?.EnrollNumber;
            verifyMode = r?.VerifyMode ?? 0;
            inOutMode = r?.InOutMode ?? 0;
            DateTime time = r?.Time ?? default;
            year = time.Year; month = time.Month; day = time.Day; hour = time.Hour; minute = time.Minute; second = time.Second;
            workCode = r?.WorkCode ?? 0;
            return r != null || Fail(ErrNoData);
        }

        public bool ReadAllUserID(int machineNumber)
        {
            return Use(t =>
            {
                _users = t.Users.ToList();
                _userIndex = 0;
                return true;
            });
        }

        public bool SSR_GetAllUserInfo(int machineNumber, out string enrollNumber, out string name, out string password, out int privilege, out bool enabled)
        {
            TerminalUser u = _file != null && _userIndex < _users.Count ? _users[_userIndex++] : null;
            return ReadUser(u, out enrollNumber, out name, out password, out privilege, out enabled) || Fail(ErrNoData);
        }

        public bool SSR_GetUserInfo(int machineNumber, string enrollNumber, out string name, out string password, out int privilege, out bool enabled)
        {
            TerminalUser u = _file == null ? null : Load().Users.FirstOrDefault(x => x.EnrollNumber == enrollNumber);
            return ReadUser(u, out _, out name, out password, out privilege, out enabled) || Fail(_file == null ? ErrNotConnected : ErrNotFound);
        }

        public bool GetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, out int flag, out string tmpData, out int tmpLength)
        {
            TerminalTemplate tmp = null;
            bool found = Use(t => (t.Users.FirstOrDefault(x => x.EnrollNumber == enrollNumber)?.Fingers.TryGetValue(fingerIndex, out tmp) ?? false) || Fail(ErrNotFound));
            flag = tmp?.Flag ?? 0;
            tmpData = tmp?.Data ?? "";
            tmpLength = tmpData.Length;
            return found;
        }

        public bool GetUserFaceStr(int machineNumber, string enrollNumber, int faceIndex, ref string tmpData, ref int tmpLength)
        {
            string face = null;
            bool found = Use(t => (face = t.Users.FirstOrDefault(x => x.EnrollNumber == enrollNumber)?.Face) != null || Fail(ErrNotFound));
            tmpData = face ?? "";
            tmpLength = tmpData.Length;
            return found;
        }

        /// <summary>
        /// The card of the user last read, or the card set for the next user written.
        /// </summary>
        public bool GetStrCardNumber(out string cardNumber)
        {
            cardNumber = _cardNumber;
            return true;
        }

        public bool SetStrCardNumber(string cardNumber)
        {
            _cardNumber = cardNumber ?? "";
            return true;
        }

        /// <summary>
        /// Adds or updates the user, with the card set by SetStrCardNumber.
        /// </summary>
        public bool SSR_SetUserInfo(int machineNumber, string enrollNumber, string name, string password, int privilege, bool enabled)
        {
            return Change(t =>
            {
                TerminalUser u = FindOrAddUser(t, enrollNumber);
                u.Name = name;
                u.Password = password;
                u.Privilege = privilege;
                u.Enabled = enabled;
                u.Card = _cardNumber;
                return true;
            });
        }

        public bool SetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, int flag, string tmpData)
        {
            return Change(t => WithUser(t, enrollNumber, u => u.Fingers[fingerIndex] = new TerminalTemplate { Flag = flag, Data = tmpData }));
        }

        public bool SetUserFaceStr(int machineNumber, string enrollNumber, int faceIndex, string tmpData, int tmpLength)
        {
            return Change(t => WithUser(t, enrollNumber, u => u.Face = tmpData));
        }

        /// <summary>
        /// Deletes the user with all their data.
        /// </summary>
        public bool SSR_DeleteEnrollData(int machineNumber, string enrollNumber, int backupNumber)
        {
            // The backupNumber argument is ignored, so this always removes the whole user; in the
            // SDK it chooses what is deleted, such as one finger, the password or the whole user.
            return Change(t => t.Users.RemoveAll(x => x.EnrollNumber == enrollNumber) > 0 || Fail(ErrNotFound));
        }

        public bool SSR_DelUserTmpExt(int machineNumber, string enrollNumber, int fingerIndex)
        {
            return Change(t => (t.Users.FirstOrDefault(x => x.EnrollNumber == enrollNumber)?.Fingers.Remove(fingerIndex) ?? false) || Fail(ErrNotFound));
        }

        public bool GetFirmwareVersion(int machineNumber, ref string version)
        {
            string firmware = null;
            bool ok = Use(t => (firmware = t.Firmware) != null);
            version = firmware;
            return ok;
        }

        public bool GetSerialNumber(int machineNumber, out string serialNumber)
        {
            string serial = null;
            bool ok = Use(t => (serial = t.SerialNumber) != null);
            serialNumber = serial;
            return ok;
        }

        /// <summary>
        /// Status 1 admins, 2 users, 3 fingerprints, 4 passwords, 5 operation logs, 6 attendance
        /// records, 21 faces.
        /// </summary>
        public bool GetDeviceStatus(int machineNumber, int status, ref int value)
        {
            int count = 0;
            bool ok = Use(t =>
            {
                switch (status)
                {
                    case 1: count = t.Users.Count(u => u.Privilege > 0); return true;
                    case 2: count = t.Users.Count; return true;
                    case 3: count = t.Users.Sum(u => u.Fingers.Count); return true;
                    case 4: count = t.Users.Count(u => !string.IsNullOrEmpty(u.Password)); return true;
                    case 5: count = t.OperationLogCount; return true;
                    case 6: count = t.Records.Count; return true;
                    case 21: count = t.Users.Count(u => u.Face != null); return true;
                    default: return Fail(ErrNotFound);
                }
            });
            value = count;
            return ok;
        }

        /// <summary>
        /// Copies a file held by the terminal (a user photo "&lt;enroll&gt;.jpg") to filePath.
        /// </summary>
        public bool DownloadFile(int machineNumber, string fileName, string filePath)
        {
            return Use(t =>
            {
                if (!t.Photos.TryGetValue(fileName, out string photo))
                    return Fail(ErrNotFound);
                File.WriteAllBytes(filePath, Convert.FromBase64String(photo));
                return true;
            });
        }

        public bool GetDeviceTime(int machineNumber, ref int year, ref int month, ref int day, ref int hour, ref int minute, ref int second)
        {
            DateTime time = default;
            bool ok = Use(t => { time = DateTime.Now.AddSeconds(t.ClockOffsetSeconds); return true; });
            year = time.Year; month = time.Month; day = time.Day; hour = time.Hour; minute = time.Minute; second = time.Second;
            return ok;
        }

        /// <summary>
        /// Sets the terminal's clock to the PC's time.
        /// </summary>
        public bool SetDeviceTime(int machineNumber)
        {
            return Change(t => { t.ClockOffsetSeconds = 0; return true; });
        }

        public bool SetDeviceTime2(int machineNumber, int year, int month, int day, int hour, int minute, int second)
        {
            return Change(t => { t.ClockOffsetSeconds = (new DateTime(year, month, day, hour, minute, second) - DateTime.Now).TotalSeconds; return true; });
        }

        public bool PowerOffDevice(int machineNumber)
        {
            // This only drops the connection and leaves the terminal file as it is, unlike the
            // SDK, which turns the terminal off.
            return Use(t => { Disconnect(); return true; });
        }

        public bool RestartDevice(int machineNumber)
        {
            // This only drops the connection and leaves the terminal file as it is, unlike the
            // SDK, which restarts the terminal.
            return Use(t => { Disconnect(); return true; });
        }

        public bool EnableDevice(int machineNumber, bool enabled)
        {
            return Change(t => { t.Enabled = enabled; t.DisabledUntil = null; return true; });
        }

        public bool DisableDeviceWithTimeOut(int machineNumber, int timeOutSec)
        {
            return Change(t => { t.Enabled = false; t.DisabledUntil = DateTime.Now.AddSeconds(timeOutSec); return true; });
        }

        public bool ClearGLog(int machineNumber)
        {
            return Change(t => { t.Records.Clear(); return true; });
        }

        /// <summary>
        /// dataFlag 1 attendance records, 2 fingerprints, 4 operation logs, 5 users.
        /// </summary>
        public bool ClearData(int machineNumber, int dataFlag)
        {
            return Change(t =>
            {
                switch (dataFlag)
                {
                    case 1: t.Records.Clear(); return true;
                    case 2: t.Users.ForEach(u => u.Fingers.Clear()); return true;
                    case 4: t.OperationLogCount = 0; return true;
                    case 5: t.Users.Clear(); return true;
                    default: return Fail(ErrNotFound);
                }
            });
        }

        /// <summary>
        /// Makes every administrator a normal user.
        /// </summary>
        public bool ClearAdministrators(int machineNumber)
        {
            return Change(t => { t.Users.ForEach(u => u.Privilege = 0); return true; });
        }

        /// <summary>
        /// A punch at the terminal: stores the record and, when events are registered, raises
        /// OnAttTransactionEx. A disabled terminal takes no punch.
        /// </summary>
        public bool AddAttendanceRecord(string enrollNumber, int verifyMode, int inOutMode, DateTime time, int workCode)
        {
            bool ok = Change(t =>
            {
                if (!t.Enabled && (t.DisabledUntil == null || t.DisabledUntil > DateTime.Now))
                    return Fail(ErrNotFound);
                t.Records.Add(new TerminalRecord { EnrollNumber = enrollNumber, VerifyMode = verifyMode, InOutMode = inOutMode, Time = time, WorkCode = workCode });
                return true;
            });
            if (ok && _eventsRegistered)
                OnAttTransactionEx?.Invoke(enrollNumber, 0, inOutMode, verifyMode, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, workCode);
            return ok;
        }

        private Terminal Load() => JsonConvert.DeserializeObject<Terminal>(File.ReadAllText(_file));

        private bool Use(Func<Terminal, bool> action) => _file == null ? Fail(ErrNotConnected) : action(Load()) && Ok();

        private bool Change(Func<Terminal, bool> action)
        {
            return Use(t =>
            {
                if (!action(t))
                    return false;
                t.OperationLogCount++;
                File.WriteAllText(_file, JsonConvert.SerializeObject(t, Formatting.Indented));
                return true;
            });
        }

        private bool ReadUser(TerminalUser u, out string enrollNumber, out string name, out string password, out int privilege, out bool enabled)
        {
            enrollNumber = u?.EnrollNumber;
            name = u?.Name;
            password = u?.Password;
            privilege = u?.Privilege ?? 0;
            enabled = u?.Enabled ?? false;
            _cardNumber = u?.Card ?? "";
            return u != null && Ok();
        }

        private static TerminalUser FindOrAddUser(Terminal t, string enrollNumber)
        {
            TerminalUser u = t.Users.FirstOrDefault(x => x.EnrollNumber == enrollNumber);
            if (u == null)
                t.Users.Add(u = new TerminalUser { EnrollNumber = enrollNumber, Enabled = true });
            return u;
        }

        private bool WithUser(Terminal t, string enrollNumber, Action<TerminalUser> action)
        {
            TerminalUser u = t.Users.FirstOrDefault(x => x.EnrollNumber == enrollNumber);
            if (u == null)
                return Fail(ErrNotFound);
            action(u);
            return true;
        }

        private bool Ok()
        {
            _lastError = 1;
            return true;
        }

        private bool Fail(int errorCode)
        {
            _lastError = errorCode;
            return false;
        }
    }

    internal class Terminal
    {
        public int CommKey { get; set; }
        public string SerialNumber { get; set; } = "";
        public string Firmware { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public DateTime? DisabledUntil { get; set; }
        public double ClockOffsetSeconds { get; set; }
        public int OperationLogCount { get; set; }
        public List<TerminalUser> Users { get; set; } = new List<TerminalUser>();
        public List<TerminalRecord> Records { get; set; } = new List<TerminalRecord>();
        public Dictionary<string, string> Photos { get; set; } = new Dictionary<string, string>();
    }

    internal class TerminalUser
    {
        public string EnrollNumber { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public int Privilege { get; set; }
        public bool Enabled { get; set; }
        public string Card { get; set; } = "";
        public Dictionary<int, TerminalTemplate> Fingers { get; set; } = new Dictionary<int, TerminalTemplate>();
        public string Face { get; set; }
    }

    internal class TerminalTemplate
    {
        public int Flag { get; set; }
        public string Data { get; set; }
    }

    internal class TerminalRecord
    {
        public string EnrollNumber { get; set; }
        public int VerifyMode { get; set; }
        public int InOutMode { get; set; }
        public DateTime Time { get; set; }
        public int WorkCode { get; set; }
    }
}
