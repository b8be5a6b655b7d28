using System;
using System.Globalization;
using System.Windows;

using Lantedor.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
  /// <summary>
  /// Converter that converts the actual height to a margin
  /// </summary>
  internal sealed class TileCommandMenuActualHeightToMarginConverter : OneWayValueConverter
  {
    /// <summary>
    /// Convert the height to a Thickness to apply as a margin
    /// </summary>
    /// <param name="value">The height</param>
    /// <param name="targetType">The target type</param>
    /// <param name="parameter">The parameter</param>
    /// <param name="culture">The culture</param>
    /// <returns>The thickness to apply on the control</returns>
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Any non-double value, including null or a boxed int, falls through to a zero margin.
      if (value is double)
      {
        double height = (double)value;
        // Zero or negative heights mean the menu has no measured size yet, so no offset is
        // applied.
        if (height > 0)
        {
          // Pushes content below the menu plus a 4 unit gap; a height of 20 gives a top margin of
          // 24.
          return new Thickness(0, height + 4, 0, 0);
        }
      }

      return new Thickness(0, 0, 0, 0);
    }
  }
}
