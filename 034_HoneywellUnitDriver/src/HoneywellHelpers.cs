/*
 * Builds a failure message for a response by joining the caller's error text with the exception's
 * message and, when present, its inner exception's message.
 */
using System.Text;

using UnitDriverBase;

namespace HoneywellUnitDriver
{
	public static class HoneywellHelpers
	{
		public static string BuildErrorString(ResponseMsg responseMsg, string error)
		{
			StringBuilder s = new StringBuilder();
			// An OK response, or a failed one without an exception, yields an empty string.
			if (!responseMsg.IsOk())
			{
				if (responseMsg.Exception != null)
				{
					s.Append(error);
					s.Append(" ");

					// The inner exception's message is added only when the outer message is
					// non-empty.
					if (!string.IsNullOrEmpty(responseMsg.Exception.Message))
					{
						s.Append(" Exception: ").Append(responseMsg.Exception.Message);
						if (responseMsg.Exception.InnerException != null && !string.IsNullOrEmpty(responseMsg.Exception.InnerException.Message))
						{
							s.Append(" InnerException: ").Append(responseMsg.Exception.InnerException.Message);
						}
					}
				}
			}
			return s.ToString();
		}
	}
}
