// The base of a module's options under the name 054 gives it in full: it is the options base of
// Lantedor.Windows.Data.Options.
namespace Lantedor.Synergis.Windows.Data.Options
{
    public abstract class OptionsExtensionBase : Lantedor.Windows.Data.Options.OptionsExtensionBase
    {
    }
}
