/*
 * Chooses a small icon for each transfer group type shown in archive transfer lists.
 */
using System;
using System.Globalization;
using Lantedor.Windows.Data.Converters;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class TransferTypeToIconConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TransferGroupType)
            {
                switch ((TransferGroupType)value)
                {
                    // Both offload types share the Collect icon, and the in-progress export uses
                    // the MediaFileAudio image.
                    case TransferGroupType.VideoOffload:
                    case TransferGroupType.ExportVideoOffload:
                        return ImageProvider.GetImageSource(Images.SmallImage.Collect);
                    case TransferGroupType.ExportVideo:
                        return ImageProvider.GetImageSource(Images.SmallImage.Export);
                    case TransferGroupType.ExportVideoInProgress:
                        return ImageProvider.GetImageSource(Images.SmallImage.MediaFileAudio);

                }
            }
            // Any value that is not a TransferGroupType, or a type with no case above, yields
            // null.
            return null;
        }
    }
}
