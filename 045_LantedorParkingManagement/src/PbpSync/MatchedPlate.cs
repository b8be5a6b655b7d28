/*
 * Serializable data contract for a plate matched to a permit. It holds the permit id, plate number
 * and plate state, plus effective and expiry dates that are nullable, so either may be absent.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.ParkingManagement.PbpSync
{
    [DataContract(Name = "MatchedPlate", Namespace = "http://schemas.datacontract.org/2004/07/Lantedor.Plugins.MobilePBP.Service.Data")]
    public class MatchedPlate
    {
        [DataMember]
        public DateTime? EffectiveDate { get; set; }

        [DataMember]
        public DateTime? ExpiryDate { get; set; }
        
        [DataMember]
        public string PermitId { get; set; }

        [DataMember]
        public string PlateNumber { get; set; }

        [DataMember]
        public string PlateState { get; set; }
    }
}
