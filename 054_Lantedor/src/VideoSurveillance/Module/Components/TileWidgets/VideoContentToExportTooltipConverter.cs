/*
 * Picks a localized tooltip from the bound content: video file content gets the export text, and
 * anything else, including null, gets the stop text. It makes the same file-or-not test as the
 * export image converter, so tooltip and image change together when they bind the same value.
 */
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.DataModel.DataModelOperations;
using Lantedor.VideoSurveillance.Interfaces;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    [ValueConversion(typeof(IVideoFileContent), typeof(string))]
    internal sealed class VideoContentToExportTooltipConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IVideoFileContent)
            {
                return TLanguage.GetString(3717);   // Resources.ExportVideo
            }

            return TLanguage.GetString(1470);   // Resources.Stop
        }
    }
}
