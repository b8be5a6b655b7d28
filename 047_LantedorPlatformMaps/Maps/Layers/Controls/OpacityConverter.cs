// Written from its caller (MapLayerSelectionCtl, which binds a tree item to its layer): a layer's
// opacity (0 to 1) as the tree's percentage and back.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Maps.Layers.Controls
{
    public sealed class OpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double ? (int)Math.Round((double)value * 100d) : 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int ? Math.Max(0, Math.Min(100, (int)value)) / 100d : 1d;
        }
    }
}
