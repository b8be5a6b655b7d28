// The resource ids 039's SMC output and reader editors read their titles by (TLanguage); the numbers and texts are
// not in the checkout: names only, the compiler's values.
namespace Lantedor.Epsilon.Conventions
{
    public enum Enumerations
    {
        LID_DeviceConfigurationEditorDialogTitleCreate,
    }
}
