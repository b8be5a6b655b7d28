using System;
using System.Windows;
using System.Windows.Media;
using Shape = Lantedor.Sentinel.Common.Enumerations.Images.Shape;

namespace Lantedor.Platform.Resources
{
    /// <summary>
    /// Draws the platform's vector shapes (Images.Shape) in a colour, for compact menus. A shape's outline is the
    /// Geometry resource keyed by its name ("Application", ...) in the application's resources. Written from its
    /// callers in 049 (ContextualAction's menu item).
    /// </summary>
    public static class ShapeProvider
    {
        /// <summary>
        /// The shape drawn with the brush in a square of <paramref name="size"/> pixels, or null for None, for a
        /// shape without a geometry resource, or when there is no brush.
        /// </summary>
        public static ImageSource GetImageSource(Shape shape, int size, Brush brush)
        {
            if (shape == Shape.None)
            {
                return null;
            }

            return GetImageSource(GetGeometry(shape), size, brush);
        }

        /// <summary>The shape's outline: the Geometry resource keyed by its name, or null (None, no such resource).</summary>
        public static Geometry GetGeometry(Shape shape)
        {
            if (shape == Shape.None || Application.Current == null)
            {
                return null;
            }

            return Application.Current.TryFindResource(shape.ToString()) as Geometry;
        }

        /// <summary>The outline drawn with the brush in a square of <paramref name="size"/> pixels, or null without one.</summary>
        public static ImageSource GetImageSource(Geometry geometry, int size, Brush brush)
        {
            if (size <= 0 || brush == null)
            {
                return null;
            }

            if (geometry == null || geometry.Bounds.IsEmpty || geometry.Bounds.Width <= 0 || geometry.Bounds.Height <= 0)
            {
                return null;
            }

            // The outline is scaled uniformly into the square and centred in it.
            Rect bounds = geometry.Bounds;
            double scale = Math.Min(size / bounds.Width, size / bounds.Height);
            var transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform(-bounds.X, -bounds.Y));
            transform.Children.Add(new ScaleTransform(scale, scale));
            transform.Children.Add(new TranslateTransform((size - bounds.Width * scale) / 2, (size - bounds.Height * scale) / 2));
            Geometry placed = geometry.Clone();
            placed.Transform = transform;

            var drawing = new DrawingGroup();
            // A transparent square keeps the image at its full size whatever the outline covers.
            drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, size, size))));
            drawing.Children.Add(new GeometryDrawing(brush, null, placed));

            var image = new DrawingImage(drawing);
            if (image.CanFreeze)
            {
                image.Freeze();
            }

            return image;
        }
    }
}
