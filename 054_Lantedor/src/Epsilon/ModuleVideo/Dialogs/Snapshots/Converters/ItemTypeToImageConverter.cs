using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.SnapshotManagement;
using Lantedor.Sentinel.Resources;
using SentinelSmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;
using VideoSmallImage = Lantedor.VideoSurveillance.Resources.Images.SmallImage;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs.Snapshots.Converters
{
    /// <summary>
    /// Converter used to get a file type image from a snapshot object
    /// </summary>
    internal class ItemTypeToImageConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the System.Windows.Data.MultiBinding produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used. A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value. A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="F:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // File icon is the fallback for fewer than two bound values and for any item type not
            // matched below.
            Enum image = SentinelSmallImage.File16x16;
            if (values.Length >= 2)
            {
                // The casts throw if a binding supplies an unset value or another type, so the
                // first value must be the item type and the second a string or null.
                var itemType = (VaultItem.VaultItemType)values[0];
                var extension = (string)values[1];
                switch (itemType)
                {
                    case VaultItem.VaultItemType.Folder:
                        image = SentinelSmallImage.Folder16x16;
                        break;
                    case VaultItem.VaultItemType.Snapshot:
                        image = SentinelSmallImage.NewPicture16x16;
                        break;
                    case VaultItem.VaultItemType.Video:
                        // Only the exact lowercase "g64x" extension gets its own icon; any other
                        // video extension, including a null or empty one, falls back to the
                        // generic movie icon.
                        image = string.IsNullOrEmpty(extension) || extension != "g64x"
                            ? (Enum)VideoSmallImage.NewMovie16x16
                            : VideoSmallImage.G64File16x16;
                        break;
                }
            }

            // Every path reaches this call, so the binding always receives an image source and
            // never null.
            return ImageProvider.GetImageSource(image);
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way binding only; a two-way binding on this converter would throw.
            throw new NotImplementedException();
        }
    }
}
