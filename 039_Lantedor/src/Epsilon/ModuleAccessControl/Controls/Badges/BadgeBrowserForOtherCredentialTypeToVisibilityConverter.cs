/*
 * Maps a bound value to a WPF Visibility, used one way only. A CredentialModel whose type is
 * PriorityRecordLockout or ExtendDoorTime collapses, and every other value, including null or a
 * non-credential object, stays visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Badges
{
    public class BadgeBrowserForOtherCredentialTypeToVisibilityConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CredentialModel)
            {
                CredentialModel credentialModel = (CredentialModel) value;

                // Only these two credential types collapse; any other type falls through to
                // Visible.
                if (credentialModel.CredentialType == CredentialType.PriorityRecordLockout
                 || credentialModel.CredentialType == CredentialType.ExtendDoorTime)
                {
                    return Visibility.Collapsed;
                }
            }

			return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting from Visibility back to a value throws, so bindings using this converter
            // must be one-way.
            throw new NotSupportedException();
        }
	}
}
