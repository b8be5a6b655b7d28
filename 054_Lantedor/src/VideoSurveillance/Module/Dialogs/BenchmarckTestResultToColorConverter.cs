/*
 * Maps a boolean benchmark outcome to a brush for binding: true gives green and false gives red.
 * Any non-bool value, null included, gives white, and converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.VideoSurveillance.Module.Dialogs
{
	internal sealed class BenchmarckTestResultToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(value is bool))
			{
				return new SolidColorBrush(Colors.White);
			}
			return new SolidColorBrush((!(bool)value) ? Colors.Red : Colors.Green);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
