// Written from its caller (GeographicMapCanvas): the dialog of a map's advanced settings; its plainest working form.

namespace Lantedor.Platform.Maps.Controls
{
    public class AdvancedMapSettingsDlg : System.Windows.Window
    {
    }
}
