/*
 * Client-facing response wrapper whose status is a lowercase string; the Is* properties derive
 * from that string, and the Set overloads fill every field and return the same instance so calls
 * can be chained.
 */
using NimbleDeviceIntegration.Service.Models;

using System;

namespace NimbleDeviceIntegration.Service
{
    /// <summary>
    /// Response for Client
    /// </summary>
    public class ClientResponse
    {
        public enum ResponseStatus { none = 0, error = 1, success = 2, warning = 3 }

		public string SUCCESS
		{
			get
			{
				return "success";
			}
		}
		public string ERROR
		{
			get
			{
				return "error";
			}
		}
		public string WARNING
		{
			get
			{
				return "warning";
			}
		}
		/// <summary>
		/// The comparisons are case-sensitive, so a StatusType of "Success" or null makes all three
		/// flags false.
		/// </summary>
		public bool IsWarning
		{
			get
			{
				return StatusType == WARNING;
			}
		}
		public bool IsError
		{
			get
			{
				return StatusType == ERROR;
			}
		}
		public bool IsSuccess
		{
			get
			{
				return StatusType == SUCCESS;
			}
		}
		public object Object { get; set; }
		/// <summary>
		/// HttpStatusCode.
		/// </summary>
		public int StatusCode { get; set; }
		public string Message { get; set; }
		public string StatusType { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// The defaults give statusType "success" and statusCode 0.
		/// </summary>
		public ClientResponse Set(string message = "", string statusType = "success", string title = "", object returnObject = null, int statusCode = 0)
		{
			Message = message;
			StatusCode = statusCode;
			StatusType = statusType;
			Title = title;
			Object = returnObject;
			return this;
		}

		public ClientResponse Set(ClientResponse response)
		{
			Message = response.Message;
			StatusCode = response.StatusCode;
			StatusType = response.StatusType;
			Title = response.Title;
			Object = response.Object;
			return this;
		}

		/// <summary>
		/// Status 1 maps to success and any other value to error, with the fixed title "Login
		/// Response" and the default status code 0.
		/// </summary>
		public ClientResponse Set(SelfServiceApiModel apiResponseModel)
		{
			return Set(apiResponseModel.Message, apiResponseModel.Status == 1 ? SUCCESS : ERROR, "Login Response", apiResponseModel.Data);
		}
	}

	class CommonEnums
	{
	}
}
