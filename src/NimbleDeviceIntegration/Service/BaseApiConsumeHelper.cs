/*
 * Turns App.config settings into pieces of web API requests: one shared static settings object
 * filled from appSettings, action URLs that carry the latest access token, JSON string bodies and
 * multipart file parts. The settings object is public and static, so any code that sets
 * LatestAccessToken on it changes the token that every later PrepareApiUrl call appends.
 */
using Newtonsoft.Json;
using NimbleDeviceIntegration.Service.Models;
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace NimbleDeviceIntegration.Service
{
    /// <summary>
    /// Builds the web API's URLs and request bodies from the settings in App.config.
    /// </summary>
    public class BaseApiConsumeHelper
    {
        /// <summary>
        /// Filled once, when the class is first used. Convert.ToDecimal turns a missing timeout
        /// setting (null) into 0, but a non-numeric value throws during type initialization.
        /// </summary>
        public static AppConfigModel AppConfigModel = new AppConfigModel
        {
            ApiBaseUrl = ConfigurationManager.AppSettings["ApiBaseUrl"],
            ApiRequestTimeOutMinute = Convert.ToDecimal(ConfigurationManager.AppSettings["ApiRequestTimeOutMinute"]),
            ClientMacAddress = ConfigurationManager.AppSettings["ClientMacAddress"],
            DefaultLoginUser = ConfigurationManager.AppSettings["DefaultLoginUser"],
            DefaultLoginPwd = ConfigurationManager.AppSettings["DefaultLoginPwd"]
        };

        /// <summary>
        /// The action's URL with the latest access token; extraQuery starts with "&amp;".
        /// </summary>
        public string PrepareApiUrl(string action, string extraQuery)
        {
            // TrimEnd keeps a base URL with a trailing slash from giving a double slash. Example:
            // base ".../api/", action "Users" and extraQuery "&Id=5" give
            // ".../api/Users?AccessToken=<escaped token>&Id=5". A null token gives an empty
            // AccessToken value, and extraQuery is appended unescaped.
            return $"{AppConfigModel.ApiBaseUrl.TrimEnd('/')}/{action}?AccessToken={Uri.EscapeDataString(AppConfigModel.LatestAccessToken ?? "")}{extraQuery}";
        }

        public StringContent GetStringContent(object model)
        {
            return new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
        }

        public StreamContent CreateFileContent(Stream stream, string fileName, string contentType)
        {
            var fileContent = new StreamContent(stream);
            // The quotes are part of the values set here, so the header carries name="files" and
            // filename="<fileName>".
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"files\"",
                FileName = "\"" + fileName + "\""
            };
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            return fileContent;
        }
    }
}
