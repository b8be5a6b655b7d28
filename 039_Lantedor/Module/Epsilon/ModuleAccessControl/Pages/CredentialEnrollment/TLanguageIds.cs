// Written from its callers (the credential enrolment page and its entries): the strings they read by name (TLanguage.GetString(string)).
namespace Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment
{
    internal static class TLanguageIds
    {
        public const string CredentialEntryAlreadyUsed = "CredentialEntryAlreadyUsed";
        public const string ErrorCantCreateCredentials = "ErrorCantCreateCredentials";
        public const string OK = "OK";
    }
}
