using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Converters
{
	/// <summary>
	/// Provides a converter from Boolean to BitmapImage
	/// </summary>
	[ValueConversion(typeof(bool), typeof(System.Windows.Media.Imaging.BitmapImage))]
	public sealed class DoorOpenedToImageConverter : FieldConverter
	{
		/// <summary>
		/// Images and texts are static but reassigned by every constructor call, so all instances
		/// share the last loaded values.
		/// </summary>
		private static ImageSource s_imageDoor;
		private static ImageSource s_imageDoorClosed;

		private static string s_doorOpened;
		private static string s_doorClosed;

		/// <summary>
		/// Each new instance reloads the images and localized strings into the shared static
		/// fields.
		/// </summary>
		public DoorOpenedToImageConverter()
		{
			s_imageDoor = ImageProvider.GetImageSource(Images.SmallImage.DoorOpened);
			s_imageDoorClosed = ImageProvider.GetImageSource(Images.SmallImage.DoorClosed);

			s_doorOpened = TLanguage.GetString(4110);
			s_doorClosed = TLanguage.GetString(4111);
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="typeTarget">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		public override object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
		{
			// Only bool values are converted; true means open, anything that is not a bool gives
			// null.
			if (value is bool)
			{
				return (bool)value ? s_imageDoor : s_imageDoorClosed;
			}

			return null;
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter: an image cannot be turned back into a door state.
			throw new NotImplementedException();
		}

		/// <summary>
		/// Converts a value to a string when printing.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="row">The row containing the field value being converted.</param>
		/// <param name="settings">Settings related to the conversion</param>
		public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
		{
			if (value is bool)
			{
				// Printing uses the localized open or closed text in place of the image.
				return (bool)value ? s_doorOpened : s_doorClosed;
			}

			return null;
		}
	}
}
