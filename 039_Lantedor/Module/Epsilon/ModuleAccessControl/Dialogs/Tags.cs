// Written from its callers (the return card dialog and the Wiegand field editor): the strings they read by name (TLanguage.GetString(string)).
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    internal static class Tags
    {
        public const string ActivateCredential = "ActivateCredential";
        public const string Anonymous = "Anonymous";
        public const string CardExchangeOperationFailure = "CardExchangeOperationFailure";
        public const string CardExchangeOperationSuccess = "CardExchangeOperationSuccess";
        public const string DifferentCardholder = "DifferentCardholder";
        public const string Ok = "Ok";
        public const string RetrievedCredentialNotInDatabase = "RetrievedCredentialNotInDatabase";
        public const string SpecifyValidMask = "SpecifyValidMask";
        public const string TheValueIsNotRestrainedToNumbers = "TheValueIsNotRestrainedToNumbers";
    }
}
