/*
 * Converts a message and an assignment state into a visibility. The result is Visible only when
 * the first value is null or an empty string and the second value is
 * CredentialAssignState.Waiting. Too few values, unexpected types, any non-empty text or any other
 * state give Collapsed.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Shows the target only when there is no message and the assignment is waiting.
	/// </summary>
	internal sealed class DiscoveryStateToVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length < 2)
			{
				return Visibility.Collapsed;
			}
			// A null first value passes this check, and the string test below then treats it as
			// empty.
			if ((values[0] != null && !(values[0] is string)) || !(values[1] is CredentialAssignState))
			{
				return Visibility.Collapsed;
			}
			if (!string.IsNullOrEmpty((string)values[0]))
			{
				return Visibility.Collapsed;
			}
			if ((CredentialAssignState)values[1] != CredentialAssignState.Waiting)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		/// <summary>
		/// The conversion works one way only.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
