// Written from its callers in 045 (the module settings of the LPR role's configuration).
using System;
using Lantedor.LicensePlateManagement.BusinessObjects.Role;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem
{
    [Serializable]
    public class XmlModulesSettings
    {
        public ParkingManagementSettings ParkingManagement { get; set; } = new ParkingManagementSettings();
    }
}
