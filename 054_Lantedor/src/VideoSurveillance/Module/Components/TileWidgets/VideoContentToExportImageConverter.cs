/*
 * Picks an image from the bound content: video file content gets the video export image, and
 * anything else, including null, gets the stop image. Both come from ImageProvider, so the bound
 * image switches whenever the content changes between file content and any other content.
 */
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.DataModel.DataModelOperations;
using Lantedor.VideoSurveillance.Interfaces;
using Lantedor.VideoSurveillance.Resources.Images;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    [ValueConversion(typeof(IVideoFileContent), typeof(ImageSource))]
    internal sealed class VideoContentToExportImageConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IVideoFileContent)
            {
                return ImageProvider.GetImageSource(SmallImage.VideoExport);
            }

            return ImageProvider.GetImageSource(Images.SmallImage.Stop);
        }
    }
}
