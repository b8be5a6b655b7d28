/*
 * Maps an entity Guid to that entity's small image, looked up through the workspace Proxy, for
 * display in archive transfer views.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class EntityGuidToImageConverter : WorkspaceConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            ImageSource imageSource = null;
            if (value is Guid)
            {
                imageSource = EntityImage.GetSmallImage(Proxy, (Guid)value);
            }
            // Reached both when the value is not a Guid and when the lookup returns no image, so
            // the binding falls back to the generic camera icon instead of receiving null.
            if (imageSource == null)
            {
                imageSource = ImageProvider.GetImageSource(Images.SmallImage.VideoGenericCamera);
            }
            return imageSource;
        }
    }
}
