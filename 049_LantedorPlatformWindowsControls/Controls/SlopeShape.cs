// Written from its caller in 048 (the tile number's corner in TileCommandMenu.xaml): a right triangle that fills its
// box's top-left half.
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>The slope shape: a triangle from the top-left corner to the top-right and bottom-left corners.</summary>
    public class SlopeShape : Shape
    {
        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double height = double.IsNaN(Height) ? ActualHeight : Height;
                var figure = new PathFigure(new Point(0, 0), new PathSegment[]
                {
                    new LineSegment(new Point(width, 0), true),
                    new LineSegment(new Point(0, height), true),
                }, true);
                return new PathGeometry(new[] { figure });
            }
        }
    }
}
