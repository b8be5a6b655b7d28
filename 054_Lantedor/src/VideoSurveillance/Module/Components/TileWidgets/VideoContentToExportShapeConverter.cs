/*
 * Returns the export geometry from ShapeProvider for every input; unlike the image and tooltip
 * converters it ignores the value, so null or content that is not a video file also gets the
 * export shape.
 */
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.DataModel.DataModelOperations;
using Lantedor.VideoSurveillance.Interfaces;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    [ValueConversion(typeof(IVideoFileContent), typeof(Geometry))]
    internal sealed class VideoContentToExportShapeConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ShapeProvider.GetGeometry(Images.Shape.Export);
        }
    }
}
