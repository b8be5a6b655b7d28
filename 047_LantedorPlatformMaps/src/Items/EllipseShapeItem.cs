/*
 * Ellipse-shaped map item. Both constructors hand the base a new WPF Ellipse, with or without a
 * stored MOEllipse, and new map objects are created as MOEllipse.
 */
namespace Lantedor.Platform.Maps.Items
{
    using System.Windows.Shapes;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.MapObjects;

    public class EllipseShapeItem : ShapeItem
    {
        public override bool ShowNotificationOnMouseOver
        {
            get
            {
                // Always shows its notification on mouse-over.
                return true;
            }
        }
        public override System.Guid Type
        {
            get { return EntityTypeId.Ellipse; }
        }

        public EllipseShapeItem() : base(null, new Ellipse()) { }

        public EllipseShapeItem(MOEllipse ellipse) : base(ellipse, new Ellipse()) { }

        protected override IMapObject CreateMapObject()
        {
            return new MOEllipse();
        }
    }
}
