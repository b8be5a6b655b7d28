// Written from its caller in 054 (the PTZ coordinates dialog draws its controls' outline with it from the control's
// width and height, as the first item): the outline of an item of a path bar, a box whose right side points to the
// next item and whose left side, unless it is the first item, takes in the previous one's point.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    public sealed class IsFirstToSegmentConverter : IMultiValueConverter
    {
        /// <summary>The segments from the top left corner for [is first, width, height]; null for other values.</summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3 || !(values[0] is bool) || !(values[1] is double) || !(values[2] is double))
                return null;

            bool isFirst = (bool)values[0];
            double width = (double)values[1], height = (double)values[2];
            double point = height / 4;
            var segments = new PathSegmentCollection
            {
                new LineSegment(new Point(Math.Max(0, width - point), 0), true),
                new LineSegment(new Point(width, height / 2), true),
                new LineSegment(new Point(Math.Max(0, width - point), height), true),
                new LineSegment(new Point(0, height), true),
            };
            if (!isFirst)
                segments.Add(new LineSegment(new Point(point, height / 2), true));
            segments.Add(new LineSegment(new Point(0, 0), true));
            return segments;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
