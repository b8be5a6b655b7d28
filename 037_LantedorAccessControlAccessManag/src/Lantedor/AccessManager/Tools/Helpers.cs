using System;

namespace Lantedor.AccessManager.Tools
{
	internal static class Helpers
	{
		/// <summary>
		/// Dispose an object if it is set, then clear the reference.
		/// </summary>
		/// <param name="place">Place to free</param>
		/// <remarks>Swallows exceptions from Dispose()</remarks>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "SA1615:Element return value should be documented", Justification = "Missing code analysis: SA1615")]
		public static void DisposeAndClear<T>(ref T place)
			where T : System.IDisposable
		{
			// A null reference is left as is; Dispose is never called on it.
			if (place != null)
			{
				try
				{
					place.Dispose();
				}
				catch (Exception)
				{
					// purposefully swallow exception from Dispose
				}

				// Cleared even when Dispose threw, so a second call never disposes the same object
				// twice.
				place = default(T);
			}
		}

		/// <summary>
		/// Return this result or throw a StrongTyping exception.
		/// </summary>
		/// <param name="r">result to test</param>
		/// <returns>r typed as T if it is the right type or null</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "SA1615:Element return value should be documented", Justification = "Escaping")]
		public static T CastOrCrash<T>(object r)
			where T : class
		{
			// Null passes through unchanged; only a non-null value of another type throws.
			if (r == null)
			{
				return null;
			}

			if (r is T result)
			{
				return result;
			}

			// if returned but of the wrong type - 'crash'
			throw new System.Data.StrongTypingException($"Object is not of the right type (requested: {typeof(T).Name}, actual: {r.GetType().Name})");
		}
	}
}
