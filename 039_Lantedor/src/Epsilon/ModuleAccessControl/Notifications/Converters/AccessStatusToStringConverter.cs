/*
 * Turns an AccessStatus into a fixed English label, for example Lost into "Lost". Input that isn't
 * an AccessStatus and unlisted statuses give an empty string. ConvertBack returns UnsetValue, so
 * the converter serves only one-way bindings.
 */
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Converters
{
	internal class AccessStatusToStringConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// An empty string is what the binding shows for null or any unmatched value.
			string retVal = string.Empty;

			if (value is AccessStatus)
			{
				AccessStatus input = (AccessStatus)value;

				switch (input)
				{
					case AccessStatus.Active:
						retVal = "Active";
						break;
					case AccessStatus.Inactive:
						retVal = "Inactive";
						break;
					case AccessStatus.Lost:
						retVal = "Lost";
						break;
					case AccessStatus.Stolen:
						retVal = "Stolen";
						break;
					case AccessStatus.Requested:
						retVal = "Requested";
						break;
					case AccessStatus.Expired:
						retVal = "Expired";
						break;
				}
			}

			return retVal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
