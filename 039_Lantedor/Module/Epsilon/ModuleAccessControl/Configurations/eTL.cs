// Resource numbers of the strings the credential property page shows, known by name. The numbers behind the
// names are not in the checkout: only the names the code uses are declared, and no text is written.
namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    internal enum eTL
    {
        ADCredentialOverrideWarning,
        ActivationDateIsNowOrInPast,
        ActivationDateMustBeLessThanExpirationDate,
        Common,
        Error,
        ID_CardInformation,
        Ok,
        UiCardholder,
        Warning,
    }
}
