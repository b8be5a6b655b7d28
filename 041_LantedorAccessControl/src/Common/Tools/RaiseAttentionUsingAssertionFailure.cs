using System;
using System.Diagnostics;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Common.Tools
{
	public class RaiseAttentionUsingAssertionFailure : IAttentionRaiser
	{
		public void Raise(object context, string message)
		{
#if DEBUG
			string fullMessage;
			if (context is Exception exception)
				fullMessage = message + ". Context: " + exception.GetType().FullName;
			else if (context != null)
				fullMessage = message + ". Context: " + context;
			else
				fullMessage = message;

			Debug.Assert(false, fullMessage);
#endif
		}
	}
}
