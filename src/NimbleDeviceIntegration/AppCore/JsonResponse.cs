/*
 * Builds API response envelopes that carry a success flag, a response type, an HTTP-style status
 * code, a message, a data payload and errors. Each factory method returns a new instance and never
 * changes the one it is called on.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace NimbleDeviceIntegration.AppCore
{
    public class JsonResponse: IJsonResponse
    {
        /// <summary>
        /// Contains no await, so the task it returns has already completed; apart from that it
        /// matches JsonResult.
        /// </summary>
        public async Task<JsonResponse> JsonResultAsync(bool success, ResponseType type, string msg, object data, int statusCode = 200, object Errors=null)
        {
            return new JsonResponse
            {
                Success = success,
                ResponseType = type,
                Message = msg,
                Data = data,
                StatusCode = statusCode,
                Errors = Errors
            };

        }

        public JsonResponse JsonResult(bool success, ResponseType type, string msg, object data, int statusCode = 200, object Errors = null)
        {
            return new JsonResponse
            {
                Success = success,
                ResponseType = type,
                Message = msg,
                Data = data,
                StatusCode = statusCode,
                Errors = Errors
            };

        }

        /// <summary>
        /// Always marks the response as failed with ResponseType.Exception, and the status code
        /// defaults to 500 where the other factories default to 200.
        /// </summary>
        public JsonResponse JsonExceptionResult( string msg, object data = null, int statusCode = 500, object errors = null)
        {
            return new JsonResponse
            {
                Success = false,
                ResponseType = ResponseType.Exception,
                Message = msg,
                Data = data,
                StatusCode = statusCode,
                Errors = errors
            };
        }

        public bool Success { get; set; }

        [Description("Status code representing states of response")]
        public ResponseType ResponseType { get; set; }
        /// <summary>
        /// The factory methods set this to 200 unless a caller passes another value.
        /// </summary>
        [Description("Status code representing states of response [HttpStatusCode] return to API.")]
        public int StatusCode { get; set; }
        [Description("Response message")]
        public string Message { get; set; }
        [Description("Container of responsed data")]
        public object Data { get; set; }
        public object Errors { get; set; }
        
    }
}
