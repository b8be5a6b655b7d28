/*
 * Combines several bound values into one boolean that is true only when every value is a boolean
 * true; a null, non-boolean or false entry gives false, and an empty array gives true.
 */
using System;
using System.Globalization;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
	/// <summary>
	/// Converter of multi value (boolean and)
	/// </summary>
	public class BooleanAndConverter : OneWayMultiValueConverter
	{
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			foreach (object value in values)
			{
				if (value is bool == false)
					return false;

				if ((bool)value == false)
					return false;
			}

			return true;
		}
	}
}
