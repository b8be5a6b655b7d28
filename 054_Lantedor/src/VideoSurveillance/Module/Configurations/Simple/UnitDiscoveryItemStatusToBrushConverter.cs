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

            // Manual, a unit waiting to be added by hand, shows in the themed foreground brush.
            if (discoveredUnitItemStatus == DiscoveredUnitItemStatus.Manual)
            {
                return Application.Current.FindResource("ForegroundBrush") as Brush;
            }

            // Offline and the error statuses show in crimson; Added and AlreadyAdded in green.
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
