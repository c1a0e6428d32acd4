/*
 * Declares an empty interface; implementing it adds no members to a type.
 */
namespace NimbleDeviceIntegration.AppCore
{
    public interface IJsonResponse
    {
    }
}
