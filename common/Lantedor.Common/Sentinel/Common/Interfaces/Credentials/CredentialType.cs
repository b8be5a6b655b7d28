namespace Lantedor.Sentinel.Common.Interfaces.Credentials
{
    /// <summary>How a credential is presented.</summary>
    public enum CredentialType
    {
        None,
        // A PIN: the credential type code 040's credential status report filters PIN credentials by.
        Keypad = 3,
        UndecodedWiegand,
        LicensePlate,
        // Named by 040 (the report tasks).
        Undefined,
        // Named by 039.
        Card,
        Password,
        Pin,
        Pin_UserName_Password,
        RandomPin,
        RequestToCard,
        Standard,
        Unknown,
        UserName_Password,
        VisitorPin,
        Wiegand,
        Yabadge,
        // Named by 039's cardholder creator (a badge printed on paper, which it does not print again as a card).
        PaperBadge,
        // Named by 039's badge browser (credentials with no badge to print) and credentials tab (a temporary card's
        // request is cancelled when it is taken off the cardholder): distinct members, the compiler's values.
        PriorityRecordLockout,
        ExtendDoorTime,
        TemporaryCard,
        // Named by 039's cardholder drill-down (a card template, whose credentials it does not list).
        CardTemplate,
    }
}
