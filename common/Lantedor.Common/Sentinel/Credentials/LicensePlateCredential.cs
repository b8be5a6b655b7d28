using Lantedor.AccessControl.Credentials;

// Written from its callers (039's credential summary and licence plate entry): a licence plate credential.
namespace Lantedor.Sentinel.Credentials
{
    public class LicensePlateCredential : ICredential
    {
        public LicensePlateCredential(string plateId)
        {
            PlateId = plateId;
        }

        public string PlateId { get; private set; }

        /// <summary>A plate is known by its number.</summary>
        public string UniqueID => PlateId;

        public override string ToString()
        {
            return PlateId;
        }
    }
}
