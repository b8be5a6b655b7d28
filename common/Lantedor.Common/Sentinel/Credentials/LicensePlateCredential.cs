using Lantedor.AccessControl.Credentials;

// Written from its callers (039's manual credential entry and credential summary): a licence plate used as a
// credential (read by a plate reader).
namespace Lantedor.Sentinel.Credentials
{
    public class LicensePlateCredential : ICredential
    {
        public LicensePlateCredential(string plateId)
        {
            PlateId = plateId ?? string.Empty;
        }

        public string PlateId { get; private set; }

        /// <summary>A plate is known by its text.</summary>
        public string UniqueID => PlateId;

        public override string ToString()
        {
            return PlateId;
        }

        public Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType => Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.LicensePlate;
    }
}
