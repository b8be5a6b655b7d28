// Written from its caller (GeographicMapCanvas): the canvas as UI automation sees it.
using System.Windows.Automation.Peers;

namespace Lantedor.Platform.Maps.Controls
{
    public class GeographicMapCanvasAutomationPeer : FrameworkElementAutomationPeer
    {
        public GeographicMapCanvasAutomationPeer(GeographicMapCanvas owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return nameof(GeographicMapCanvas);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }
    }
}
