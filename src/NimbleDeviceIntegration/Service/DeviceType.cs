/*
 * Enums with explicit integer values for device models and user access levels.
 */
namespace NimbleDeviceIntegration.Service
{
    /// <summary>
    /// Numbering starts at 1, so default(DeviceType), which is 0, matches no named member.
    /// </summary>
    public enum DeviceType
    {
        ZK_BlackAndWhite = 1,
        ZK_Colour = 2,
        ZK_IFace = 3,
        Realand_ZDC = 4,
        Realtime_T58 = 5,
        Realtime_T52_60 = 6,
        Realtime_T59 = 7,
        Timewatch = 8,
        Matrix = 9,
        NewFirmware = 10,
        NewFirmwareFace = 11
    }

    /// <summary>
    /// NormalUser is 0, so it is the default of an unset Privilege.
    /// </summary>
    public enum Privilege
    {
        NormalUser = 0,
        Registant = 1,
        Administrator = 2,
        SuperAdministrator = 3,
    }
}
