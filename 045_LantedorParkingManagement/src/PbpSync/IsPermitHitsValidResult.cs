/*
 * Serializable data contract for one entry of a permit-hits validation reply. It holds a
 * PermitHit, its LastChanceLookupResult and a collection of MatchedPlate entries, and all three
 * are optional data members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.ParkingManagement.PbpSync
{
    [DataContract(Name = "IsPermitHitsValidResult", Namespace = "http://schemas.datacontract.org/2004/07/Lantedor.Plugins.MobilePBP.Service.Data")]
    public class IsPermitHitsValidResult
    {
        [DataMember]
        public LastChanceLookupResult LastChanceLookupResult { get; set; }

        [DataMember]
        public ICollection<MatchedPlate> MatchedPlates { get; set; }

        [DataMember]
        public PermitHit PermitHit { get; set; }
    }
}
