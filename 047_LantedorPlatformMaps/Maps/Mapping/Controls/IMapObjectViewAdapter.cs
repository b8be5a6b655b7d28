// Written from its caller (GeographicMapCanvas): what a layer's hit test finds under the mouse, which
// takes the mouse events of the map.
using System.Windows.Input;

namespace Lantedor.Mapping.Controls
{
    public interface IMapObjectViewAdapter
    {
        void RaisePreviewMouseDown(MouseButtonEventArgs e);

        void RaiseMouseDown(MouseButtonEventArgs e);

        void RaiseMouseEnter(MouseEventArgs e);

        void RaiseMouseLeave(MouseEventArgs e);

        void RaiseMouseMove(MouseEventArgs e);
    }
}
