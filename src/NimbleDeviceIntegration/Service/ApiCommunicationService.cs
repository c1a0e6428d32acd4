/*
 * Sends attendance-device data (raw logs, users, user photos) to a web API and reads device
 * settings, device lists and user data back from it. Each call makes its own HttpClient with the
 * timeout from the shared config model, builds the URL with PrepareApiUrl, sends JSON, multipart
 * content or a plain GET, reads the body as text and turns it into a ClientResponse through
 * DeserilizeApiResponse. Push methods hand that response back as is. Read methods unwrap its
 * Object into typed models and throw an Exception carrying the server message when the call does
 * not succeed. Login parses with a separate model and stores the login result and token in static
 * state that other code reads.
 */
using Nimble.Modules.Attendance.Models;
using Newtonsoft.Json;
using NimbleDeviceIntegration.Service;
using NimbleDeviceIntegration.Service.Models;
using NimbleDeviceIntegration.Service.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NimbleDeviceIntegration.Service
{
    public class ApiCommunicationService
    {
        /// <summary>
        /// Shared helper that builds API URLs, JSON bodies and file parts for every request in this
        /// class.
        /// </summary>
        private readonly BaseApiConsumeHelper _apiHelper;
        /// <summary>
        /// One ClientResponse reused for the early "no file" returns and by Login; the methods that
        /// declare a local _response hide this field and leave it untouched.
        /// </summary>
        private readonly ClientResponse _response;

        public ApiCommunicationService()
        {
            _apiHelper = new BaseApiConsumeHelper();
            _response = new ClientResponse();
        }

        /// <summary>
        /// Plain log pushes go through the overload below with isRealTimeLog set to false.
        /// </summary>
        public async Task<ClientResponse> PushLogsToServer(ICollection<DeviceRawLog> model, int DeviceID)
        {
            return await PushLogsToServer(model, DeviceID, false);
        }

        public async Task<ClientResponse> PushLogsToServer(ICollection<DeviceRawLog> model, int DeviceID, bool isRealTimeLog)
        {
            using var httpClient = new HttpClient();
            // The bool is written in .NET form, so DeviceID 5 with a real-time batch gives
            // "&DeviceID=5&isRealTimeLog=True".
            string apiUrl = _apiHelper.PrepareApiUrl("LogDownload", "&DeviceID=" + DeviceID + $"&isRealTimeLog={isRealTimeLog}");

            // The timeout is given in minutes in the config, so a value of 2 lets a request run
            // for two minutes before HttpClient cancels it; that cancellation and any network
            // error are not caught here and reach the caller.
            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.PostAsync(apiUrl, _apiHelper.GetStringContent(model)).ConfigureAwait(false);
            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The HTTP status code is never read; success or failure comes only from the JSON in
            // the body.
            return DeserilizeApiResponse(apiResponse);
        }

        public async Task<ClientResponse> PushUsersToServer(ICollection<UserInfoModel> lstFingerPrintTemplates, int DeviceID)
        {
            using var httpClient = new HttpClient();
            string apiUrl = _apiHelper.PrepareApiUrl("PushUsersToServer", "&DeviceID=" + DeviceID);

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.PostAsync(apiUrl, _apiHelper.GetStringContent(lstFingerPrintTemplates)).ConfigureAwait(false);
            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return DeserilizeApiResponse(apiResponse);
        }

        /// <summary>
        /// Uploads JPEG photos from the local photo folder, one file part per photo, and returns an
        /// error response without calling the API when nothing matches.
        /// </summary>
        public async Task<ClientResponse> PushUserPhotoToServer(ICollection<int> enrollIDs, int DeviceID)
        {
            DirectoryInfo Directory = new DirectoryInfo(DIACommonHelper.GetUserPhotoPath());
            // The count includes subfolders, so a folder holding only subfolders passes this check;
            // the list of photos to send is checked as well below.
            if (Directory.GetFiles().Length + Directory.GetDirectories().Length == 0)
            {
                return _response.Set("No file found for upload", _response.ERROR, "", null);
            }

            // A null enrollIDs sends every .jpg file; otherwise a file is kept only when its name
            // without ".jpg" equals an ID as text, so IDs {7, 12} with files 7.jpg, 12.jpg and
            // 30.jpg send 7.jpg and 12.jpg.
            List<FileInfo> uploadFileList = Directory.GetFiles("*.jpg").Where(wh => enrollIDs == null || enrollIDs.Select(s => s.ToString()).Contains(wh.Name.Replace(@".jpg", ""))).ToList();
            if (uploadFileList.Count == 0)
            {
                return _response.Set("No file found for upload", _response.ERROR, "", null);
            }

            using var content = new MultipartFormDataContent();
            foreach (FileInfo NextFile in uploadFileList)
            {
                // The path is joined by plain string concatenation, so the photo path must already
                // end with a directory separator for the file to be found.
                string fileName = Directory?.ToString() + NextFile.Name;
                content.Add(_apiHelper.CreateFileContent(new System.IO.FileStream(fileName, FileMode.Open), NextFile.Name, "image/jpeg"));
            }
            using var httpClient = new HttpClient();
            string apiUrl = _apiHelper.PrepareApiUrl("PushUserPhotoToServer", "&DeviceID=" + DeviceID);

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.PostAsync(apiUrl, content).ConfigureAwait(false);
            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return DeserilizeApiResponse(apiResponse);
        }

        /// <summary>
        /// Gives the caller either a formatted timestamp or the fixed text "noRecord" when the call
        /// fails or returns no object.
        /// </summary>
        public async Task<string> GetLatestDeviceRawLogDate(int DeviceID)
        {
            using var httpClient = new HttpClient();
            string apiUrl = _apiHelper.PrepareApiUrl("GetLatestDeviceRawLogDate", "&DeviceID=" + DeviceID);

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.GetAsync(apiUrl).ConfigureAwait(false);
            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var _response = DeserilizeApiResponse(apiResponse);
            if (_response.IsSuccess && _response.Object != null)
            {
                // The format is applied only when Object is IFormattable, as a DateTime is; any
                // other object comes back as its ToString text.
                return $"{_response.Object:yyyy-MM-dd HH:mm:ss}";
            }
            else
            {
                return "noRecord";
            }
        }

        public async Task<Models.Device> GetDeviceInfo(int DeviceID)
        {
            using var httpClient = new HttpClient();
            string apiUrl = _apiHelper.PrepareApiUrl("GetDeviceInfo", "&DeviceID=" + DeviceID);

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.GetAsync(apiUrl).ConfigureAwait(false);

            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var _response = DeserilizeApiResponse(apiResponse);
            if (_response.IsSuccess && _response.Object != null)
            {
                // Object is turned back into text with ToString and parsed again as the target
                // model, so it must print as JSON for this to work.
                return JsonConvert.DeserializeObject<Models.Device>(_response.Object.ToString());
            }
            else
            {
                throw new Exception(_response.Message);
            }
        }

        public async Task<ICollection<DeviceListModel>> GetDeviceList()
        {
            using var httpClient = new HttpClient();
            // The device list is chosen by the MAC address stored in the shared config, not by a
            // device ID.
            string apiUrl = _apiHelper.PrepareApiUrl("GetDeviceList", "&ClientMac=" + BaseApiConsumeHelper.AppConfigModel.ClientMacAddress);

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.GetAsync(apiUrl).ConfigureAwait(false);

            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var _response = DeserilizeApiResponse(apiResponse);
            if (_response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<List<DeviceListModel>>(_response.Object.ToString());
            }
            else
            {
                throw new Exception(_response.Message);
            }
        }

        public async Task<ICollection<UserInfoModel>> GetDeviceUserListFromDb(int? DeviceID, int? AttendanceCode, string BioType = "", bool IsIncludeTempData = false)
        {
            // Missing filters become fixed values: DeviceID null becomes 0 and AttendanceCode null
            // becomes -1, so the default call sends
            // "&DeviceID=0&AttendanceCode=-1&BioType=&IsIncludeTempData=False".
            string apiUrl = _apiHelper.PrepareApiUrl("GetDeviceUserListFromDb", string.Format(@"&DeviceID={0}&AttendanceCode={1}&BioType={2}&IsIncludeTempData={3}", DeviceID.GetValueOrDefault(), AttendanceCode ?? -1, BioType, IsIncludeTempData));
            var _response = await SendHttpClientGetRequest(apiUrl).ConfigureAwait(false);
            if (_response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<List<UserInfoModel>>(_response.Object.ToString());
            }
            else
            {
                throw new Exception(_response.Message);
            }
        }

        public async Task<ICollection<UserTemplateModel>> GetDeviceUserTemplateOnlyListFromDbByBioID(List<int> BioIdList)
        {
            using var httpClient = new HttpClient();
            // The bio IDs go in the JSON body rather than the query, so the extra query text is
            // empty.
            string apiUrl = _apiHelper.PrepareApiUrl("GetDeviceUserTemplateOnlyListByBioID", "");

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.PostAsync(apiUrl, _apiHelper.GetStringContent(BioIdList)).ConfigureAwait(false);

            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var _response = DeserilizeApiResponse(apiResponse);
            if (_response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<List<UserTemplateModel>>(_response.Object.ToString());
            }
            else
            {
                throw new Exception(_response.Message);
            }
        }

        /// <summary>
        /// Returns true only on success; every failed login is reported by throwing an Exception.
        /// </summary>
        public async Task<bool> Login(LoginModel model)
        {
            using var httpClient = new HttpClient();
            string apiUrl = _apiHelper.PrepareApiUrl("ApiLogin", "");

            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.PostAsync(apiUrl, _apiHelper.GetStringContent(model)).ConfigureAwait(false);
            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The reply is parsed with the self-service model and then mapped into a
            // ClientResponse through Set before it is checked.
            ClientResponse _responseModel = _response.Set(DeserilizeSelfServiceApiResponse(apiResponse));
            if (_responseModel.IsSuccess && _response.Object != null)
            {
                // The login result is kept in static state and its token is copied into the shared
                // config model, so both outlive this call.
                SecurityService.LoginSuccessModel = JsonConvert.DeserializeObject<SelfServiceLoginSuccessModel>(_response.Object.ToString());
                BaseApiConsumeHelper.AppConfigModel.LatestAccessToken = SecurityService.LoginSuccessModel.Token;
                return true;
            }
            else
            {
                throw new Exception(_response.Message);
            }
        }

        /// <summary>
        /// Shared GET helper with the same timeout and parsing steps as the other calls;
        /// GetDeviceUserListFromDb uses it, while the other GET methods repeat these steps inline.
        /// </summary>
        public async Task<ClientResponse> SendHttpClientGetRequest(string apiUrl)
        {
            using var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromMinutes((double)BaseApiConsumeHelper.AppConfigModel.ApiRequestTimeOutMinute);
            using var response = await httpClient.GetAsync(apiUrl).ConfigureAwait(false);

            var apiResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return DeserilizeApiResponse(apiResponse);
        }

        public ClientResponse DeserilizeApiResponse(string apiResponse)
        {
            try
            {
                // DeserializeObject gives null for an empty body or the JSON literal null, so the
                // throw sends that case into the catch below as well.
                return JsonConvert.DeserializeObject<ClientResponse>(apiResponse) ?? throw new JsonSerializationException("Empty response.");
            }
            catch (Exception)
            {
                // A body that is not valid JSON, such as an HTML error page, or an empty or null body
                // becomes an "error" response whose message is the raw body, so callers never see a
                // parse exception or a null response.
                return new ClientResponse().Set(apiResponse, "error", "Api Response", null);
            }
        }

        /// <summary>
        /// Parser used only by Login, for replies in the self-service shape rather than
        /// ClientResponse.
        /// </summary>
        public SelfServiceApiModel DeserilizeSelfServiceApiResponse(string apiResponse)
        {
            try
            {
                // As in DeserilizeApiResponse, a null result is turned into an exception so that
                // the catch handles it the same way as a body that fails to parse.
                return JsonConvert.DeserializeObject<SelfServiceApiModel>(apiResponse) ?? throw new JsonSerializationException("Empty response.");
            }
            catch (Exception)
            {
                // Any body that fails to parse, or is empty or null, is reported as NetworkError,
                // with the raw text kept as the message.
                return new SelfServiceApiModel()
                {
                    Message = apiResponse,
                    Status = SelfServiceApiModel.ApiResponseStatusEnum.NetworkError
                };
            }
        }
    }
}
