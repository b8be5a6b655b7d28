// Written from its callers in 054 (the initial configuration wizard's quality choices): an entry of a combo box.
namespace Lantedor.Windows.Data
{
    public class ComboItem
    {
    }
}
