// Written from its caller (047's smart-click): a page that shows a map.
using Lantedor.Epsilon.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IMappingPage
    {
        CanvasMode CanvasMode { get; }
    }
}
