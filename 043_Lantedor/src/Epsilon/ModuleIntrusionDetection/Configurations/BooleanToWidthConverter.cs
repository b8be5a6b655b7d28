/*
 * Turns a boolean into a width: the integer parameter when the value is true, otherwise 0, and
 * also 0 when the value isn't a bool or the parameter isn't a boxed int.
 */
using System;
using System.Globalization;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
	/// <summary>
	/// Converter of boolean to width value
	/// </summary>
	public class BooleanToWidthConverter : OneWayValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is bool == false || parameter is int == false)
				return 0;

			return (bool)value ? (int)parameter : 0;
		}
	}
}
