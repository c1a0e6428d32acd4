/*
 * Login data: LoginModel is posted to ApiLogin, the answer is parsed into SelfServiceApiModel, and
 * the token read into SelfServiceLoginSuccessModel is copied to AppConfigModel.LatestAccessToken.
 */
namespace NimbleDeviceIntegration.Service.Models
{
    public class LoginModel
    {
        public string User { get; set; }
        public string Pass { get; set; }
        public string MobileIdentity { get; set; }
    }

    /// <summary>
    /// Answer of the self-service login API. Status 1 is a success.
    /// </summary>
    public class SelfServiceApiModel
    {
        public static class ApiResponseStatusEnum
        {
            /// <summary>
            /// Status given when the answer body is empty or not JSON; Message then holds the raw
            /// text.
            /// </summary>
            public const int NetworkError = -1;
        }

        public string Message { get; set; }
        public int Status { get; set; }
        public object Data { get; set; }
    }

    public class SelfServiceLoginSuccessModel
    {
        public string Token { get; set; }
    }

    /// <summary>
    /// Settings read once from the app's App.config.
    /// </summary>
    public class AppConfigModel
    {
        public string ApiBaseUrl { get; set; }
        /// <summary>
        /// Each HttpClient timeout reads this as minutes, so 0.5 gives 30 seconds.
        /// </summary>
        public decimal ApiRequestTimeOutMinute { get; set; }
        public string ClientMacAddress { get; set; }
        public string LatestAccessToken { get; set; }
        public string DefaultLoginUser { get; set; }
        public string DefaultLoginPwd { get; set; }
    }
}
