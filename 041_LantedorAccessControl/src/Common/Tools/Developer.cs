/*
 * Sends debug-only formatted developer alerts, with an optional context object, to one shared
 * raiser that fails an assertion. The Conditional("DEBUG") methods vanish from callers compiled
 * without DEBUG, and their arguments are then never evaluated.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Lantedor.AccessControl.Common.Tools
{
	/// <summary>
	/// Tools to help developers.
	/// </summary>
	public class Developer
	{
		private static readonly IAttentionRaiser m_attentionRaiser = new RaiseAttentionUsingAssertionFailure();

		[Conditional("DEBUG")]
		public static void RaiseAttentionWithContext(object context, string format, params object[] parameters)
		{
			// Placeholders are filled from parameters. A placeholder index past the end of the
			// array makes String.Format throw FormatException.
			var message = String.Format(format, parameters);
			m_attentionRaiser.Raise(context, message);
		}

		[Conditional("DEBUG")]
		public static void RaiseAttention(string format, params object[] parameters)
		{
		}

		[Conditional("DEBUG")]
		public static void RaiseAttentionWithContextIfNot(bool condition, object context, string format, params object[] parameters)
		{
		}

		[Conditional("DEBUG")]
		public static void RaiseAttentionIfNot(bool condition, string format, params object[] parameters)
		{
		}

		private class And : IAttentionRaiser
		{
			private readonly IAttentionRaiser m_first;
			private readonly IAttentionRaiser m_second;

			public And(IAttentionRaiser first, IAttentionRaiser second)
			{
				m_first = first;
				m_second = second;
			}

			public void Raise(object context, string message)
			{
				// The two raisers run in order, so if the first throws, the second never sees the
				// message.
				m_first.Raise(context, message);
				m_second.Raise(context, message);
			}
		}
	}
}
