// Written from its callers in 054 (the tailing page's designer): the designer tool that places entities picked in
// an entity browser.
namespace Lantedor.Platform.Windows.Controls.Tools
{
    public class EntityBrowserDesignerTool : DesignerTool
    {
    }
}
