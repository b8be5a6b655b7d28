// Written from its callers (040's report tasks and their merge methods): the names of the columns that merge methods
// add to a report's results, each the name of the column it stands for.
namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// Each constant's value is spelled the same as its name, and callers use it as a column name
    /// in a report's results. Renaming a constant must keep its value, because columns are found by
    /// that string.
    /// </summary>
    public static class ExtendedDataColumnNames
    {
        public const string AccessPointGroupGuid = "AccessPointGroupGuid";
        public const string AccessPointGroupName = "AccessPointGroupName";
        public const string AccessPointGuid = "AccessPointGuid";
        public const string AccessPointName = "AccessPointName";
        public const string CardholderActivationDate = "CardholderActivationDate";
        public const string CardholderEmail = "CardholderEmail";
        public const string CardholderExpirationDate = "CardholderExpirationDate";
        public const string CardholderFirstName = "CardholderFirstName";
        public const string CardholderGuid = "CardholderGuid";
        public const string CardholderLastName = "CardholderLastName";
        public const string CardholderName = "CardholderName";
        public const string CredentialCode = "CredentialCode";
        public const string CredentialFormat = "CredentialFormat";
        public const string CredentialGuid = "CredentialGuid";
        /// <summary>
        /// The 2 suffix keeps these names apart from CredentialGuid and CredentialName, so both
        /// pairs can be columns of the same result.
        /// </summary>
        public const string CredentialGuid2 = "CredentialGuid2";
        public const string CredentialName = "CredentialName";
        public const string CredentialName2 = "CredentialName2";
        public const string DeviceName = "DeviceName";
        public const string EscortMandatory = "EscortMandatory";
        public const string EventName = "EventName";
        public const string GuestGuid = "GuestGuid";
        public const string GuestName = "GuestName";
        public const string OfflinePeriodType = "OfflinePeriodType";
        public const string UnitGuid = "UnitGuid";
        public const string UnitIpAddress = "UnitIpAddress";
        public const string UnitModel = "UnitModel";
        public const string UnitName = "UnitName";
        public const string UnitTimeZoneName = "UnitTimeZoneName";
        public const string VisitorCheckinDate = "VisitorCheckinDate";
        public const string VisitorEscort = "VisitorEscort";
    }
}
