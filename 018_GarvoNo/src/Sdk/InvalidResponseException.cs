/*
 * An exception that pairs its message with the raw response string behind it, kept in Response.
 */
using System;

namespace GarvoNo.Sdk
{
	public class InvalidResponseException : Exception
	{
		#region Properties
		public string Response { get; set; }
		#endregion

		public InvalidResponseException(string message, string rawValue) 
			: base(message)
		{
			Response = rawValue;
		}
	}
}
