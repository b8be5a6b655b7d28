/*
 * Serializable data contract for a license plate: a plate number paired with its region or state
 * name.
 */
using System.Runtime.Serialization;

namespace Lantedor.ParkingManagement.PbpSync
{
    [DataContract(Name = "Plate", Namespace = "http://schemas.datacontract.org/2004/07/Lantedor.Plugins.MobilePBP.Service.Data")]
    public class Plate
    {
        [DataMember]
        public string PlateNumber { get; set; }

        [DataMember]
        public string RegionName { get; set; }
    }
}
