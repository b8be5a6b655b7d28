/*
 * Serializable data contract for a permit hit sent for validation. It holds the plate, the
 * permit's Guid as PlateContainer, optional shared plates and a flag to force a provider lookup;
 * PbpSyncConnection sets only the first two.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.ParkingManagement.PbpSync
{
    [DataContract(Name = "PermitHit", Namespace = "http://schemas.datacontract.org/2004/07/Lantedor.Plugins.MobilePBP.Service.Data")]
    public class PermitHit
    {
        [DataMember]
        public Plate Plate { get; set; }

        [DataMember]
        public Guid PlateContainer { get; set; }

        [DataMember]
        public ICollection<Plate> SharedPermitHitPlates { get; set; }

        [DataMember]
        public bool ForceProviderLookup { get; set; }
    }
}
