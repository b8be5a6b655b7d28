// Written from its caller (KmlLayer): the popup content naming a KML placemark; its plainest working form.

namespace Lantedor.Mapping.Controls
{
    public class MarkerIdentityCtl : System.Windows.Controls.UserControl
    {
    }
}
