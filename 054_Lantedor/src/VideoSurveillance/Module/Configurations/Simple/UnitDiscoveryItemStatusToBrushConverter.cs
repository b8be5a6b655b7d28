namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Media;

	using Lantedor.Windows.Data.Converters;

	internal sealed class UnitDiscoveryItemStatusToBrushConverter : OneWayValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            // Null or any non-status value falls back to the themed foreground brush.
            if (!(value is DiscoveredUnitItemStatus))
			{
				return Application.Current.FindResource("ForegroundBrush") as Brush;
			}

            DiscoveredUnitItemStatus discoveredUnitItemStatus = (DiscoveredUnitItemStatus)value;

            // Manual must be checked before the error test below, because IsInError also counts
            // Manual; otherwise Manual would show in crimson.
            if (discoveredUnitItemStatus == DiscoveredUnitItemStatus.Manual)
            {
                return Application.Current.FindResource("ForegroundBrush") as Brush;
            }

            // This test runs before IsAdded, and IsInError includes AlreadyAdded, so AlreadyAdded
            // shows in crimson. Only Added reaches the green branch.
            if (discoveredUnitItemStatus == DiscoveredUnitItemStatus.Offline || discoveredUnitItemStatus.IsInError())
            {
                return Brushes.Crimson;
            }

            if (discoveredUnitItemStatus.IsAdded())
            {
                return Brushes.LimeGreen;
            }

			return Application.Current.FindResource("ForegroundBrush") as Brush;
		}
	}
}
