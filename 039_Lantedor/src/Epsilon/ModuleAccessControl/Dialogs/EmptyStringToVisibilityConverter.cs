/*
 * Converts a bound value to Collapsed only when it is the empty string. Null and non-string values
 * give Visible, and converting back throws.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Collapses the target when the bound string is empty.
	/// </summary>
	internal sealed class EmptyStringToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
		{
			// The as-cast yields null for non-strings, so those skip the collapse branch.
			string text = value as string;
			if (text != null && string.IsNullOrEmpty(text))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type typeTarget, object parameter, CultureInfo culture)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
