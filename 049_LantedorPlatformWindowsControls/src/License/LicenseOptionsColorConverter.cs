namespace Lantedor.Platform.Windows.Controls.License
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Converts a <seealso cref="LicenseOption"/> to a foreground color.
    /// </summary>
    public class LicenseOptionsColorConverter : IMultiValueConverter
    {
        #region Fields
        /// <summary>
        /// Number of days before expiry at which a supported entry turns yellow.
        /// </summary>
        private const int AboutToExpire = 7;
        #endregion

        #region Implementation of IMultiValueConverter
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="values">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is read. Any other input returns null, which leaves the
            // binding's fallback in place.
            var licenseOption = values[0] as LicenseOption;
            if (licenseOption != null)
            {
                Label label = new Label();
                // The label exists only to resolve the "LabelNormal" style, so the fine case uses
                // the page's normal foreground.
                label.Style = (Style)label.FindResource("LabelNormal");

                Brush foreground = label.Foreground;
                // The checks run in priority order: unsupported, expired, at the limit or about to
                // expire, over the limit, then fine. An expired or near-expiry entry therefore
                // shows that state before an over-limit count.
                if (!licenseOption.IsSupported)
                {
                    // A MaximumCount of -1 means unlimited and is never over the limit. A null
                    // MaximumCount makes the lifted comparison false.
                    if ((licenseOption.CurrentUsageCount > licenseOption.MaximumCount) && (licenseOption.MaximumCount != -1))
                    {
                        foreground = Brushes.Red;
                    }
                    else
                    {
                        foreground = Brushes.Gray;
                    }
                }
                else if (licenseOption.ExpirationDate < DateTime.UtcNow)
                {
                    foreground = Brushes.Red;
                }
                else if (licenseOption.LicenseLimitReached || (licenseOption.ExpirationDate < DateTime.UtcNow.AddDays(AboutToExpire)))
                {
                    foreground = Brushes.Yellow;
                }
                else if ((licenseOption.CurrentUsageCount > licenseOption.MaximumCount) && (licenseOption.MaximumCount != -1))
                {
                    foreground = Brushes.Red;
                }
                else
                {
                    foreground = Brushes.LimeGreen;
                }

                return foreground;
            }

            return null;
        }

        /// <summary>
        /// This converter does not support Convert Back
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way converter; returning null means nothing is written back.
            return null;
        }
        #endregion
    }
}
