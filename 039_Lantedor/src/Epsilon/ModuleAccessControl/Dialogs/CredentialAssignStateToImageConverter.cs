/*
 * A one-way WPF value converter that turns a credential assignment state into a small status icon.
 * Waiting maps to the awaiting icon, Assigned to the acknowledge icon, and None, any other state,
 * or a value of another type gives no image.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;

    public sealed class CredentialAssignStateToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern test also rejects null, so only a boxed CredentialAssignState is
            // unboxed.
            if (value is CredentialAssignState)
            {
                switch ((CredentialAssignState)value)
                {
                    case CredentialAssignState.None:
                        return null;
                    case CredentialAssignState.Waiting:
                        return ImageProvider.GetImageSource(Images.SmallImage.TbIconAwaiting);
                    case CredentialAssignState.Assigned:
                        return ImageProvider.GetImageSource(Images.SmallImage.AlarmInstructionsAlarmAcknowledgeOn);
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so the binding can only be one-way.
            throw new NotSupportedException();
        }
    }
}
