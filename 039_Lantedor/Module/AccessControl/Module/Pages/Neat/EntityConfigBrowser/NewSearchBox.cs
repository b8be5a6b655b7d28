// Written from its caller, the entity configuration browser's view (which places it and reads nothing of it): the box
// a search of the browser's entities is typed in, in its plainest form.
using System.Windows.Controls;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
    public class NewSearchBox : TextBox
    {
    }
}
