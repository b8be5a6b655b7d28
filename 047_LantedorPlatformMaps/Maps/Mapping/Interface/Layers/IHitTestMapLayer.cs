// Written from its caller (GeographicMapCanvas): a layer that takes the mouse events of the map and
// finds what lies under a point.
using System.Windows;
using System.Windows.Input;

namespace Lantedor.Mapping.Interface.Layers
{
    public interface IHitTestMapLayer
    {
        bool EnableHitTest { get; }

        object HitTest(Point point);

        void RaisePreviewMouseDown(MouseButtonEventArgs e);

        void RaiseMouseDown(MouseButtonEventArgs e);
    }
}
