// The resource ids the add cardholder wizard reads texts by (TLanguage.GetString((int)Language.X)); the numbers and
// texts are not in the checkout: these are distinct ids, and TLanguage answers "#" and the id for each.
namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Cardholder
{
    internal enum Language
    {
        CardholderCredentialDefaultTag = -2100,
        IdAccessControlAddHolder = -2099,
        IdAccessControlAutomaticAddEntity = -2098,
        IdAccessControlAutomaticCredentialDescription = -2097,
        IdAccessControlAutomaticCredentials = -2096,
        IdAccessControlCardholderCredentialNameTemplate = -2095,
        IdCardholderDefaultName = -2094,
        IdCommonError = -2093,
        IdCommonTaskFailed = -2092,
        IdEntityCredential = -2091,
        IdEntityCredentialSingular = -2090,
        IdEntityFirstName = -2089,
        IdEntityLastName = -2088,
        IdEntityName = -2087,
        IdGeneralInformation = -2086,
        IdGeneralOptionalInformation = -2085,
        IdHighAvailabilityHomePartition = -2084,
        IdTypeTitle = -2083,
    }
}
