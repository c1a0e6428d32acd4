namespace NimbleDeviceIntegration.Service.Models
{
    public class Device
    {
        public int DeviceId { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public int CommKey { get; set; }
        public string DeviceType { get; set; }
    }

    public class DeviceListModel
    {
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
    }

    /// <summary>
    /// One user with one template (BioType FingerPrint or Face), or with a card (BioType Card,
    /// TmpData holding the card number).
    /// </summary>
    public class UserInfoModel
    {
        public int EmployeeBioId { get; set; }
        public string BioType { get; set; }
        public bool Enabled { get; set; }
        public string EnrollNumber { get; set; }
        public int FingerIndex { get; set; }
        public int iFlag { get; set; }
        public int MachineNumber { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public int Privelage { get; set; }
        public int TempLength { get; set; }
        public string TmpData { get; set; }
    }

    /// <summary>
    /// One stored template of the user row EmployeeBioId.
    /// </summary>
    public class UserTemplateModel
    {
        public int EmployeeBioId { get; set; }
        public string BioType { get; set; }
        public int FingerIndex { get; set; }
        public int iFlag { get; set; }
        public string TmpData { get; set; }
    }
}
