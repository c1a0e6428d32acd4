using NimbleDeviceIntegration.Service.Models;
using System.Threading.Tasks;

namespace NimbleDeviceIntegration.Service
{
    public class SecurityService
    {
        /// <summary>
        /// Set by ApiCommunicationService.Login when a login succeeds.
        /// </summary>
        public static SelfServiceLoginSuccessModel LoginSuccessModel { get; set; }

        /// <summary>
        /// True when the server's login answer is a success; throws with the server's message
        /// otherwise.
        /// </summary>
        public async Task<bool> Login(LoginModel model)
        {
            return await new ApiCommunicationService().Login(model).ConfigureAwait(false);
        }

        public static bool HasFormPermission()
        {
            return !string.IsNullOrEmpty(LoginSuccessModel?.Token);
        }
    }
}
