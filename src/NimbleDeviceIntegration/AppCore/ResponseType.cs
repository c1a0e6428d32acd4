namespace NimbleDeviceIntegration.AppCore
{
    /// <summary>
    /// State of a JsonResponse.
    /// </summary>
    public enum ResponseType
    {
        Success,
        Warning,
        Error,
        Exception
    }
}
