// The client's string resources by name: 040's IO configuration report and filter alias this class
// (`using Strings = ...`) and read none of its strings yet, so it holds none.
namespace Lantedor.Synergis.Windows.Resources
{
    public static class Strings
    {
    }
}
