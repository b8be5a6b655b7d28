// Written from its callers in 054 (the video unit enroller's manual add dialog; its XAML and code-behind are not in
// the checkout: this plainest form keeps the unit the enroller asks to add, and adds nothing by itself).
using System;
using System.Net;

namespace Lantedor.VideoSurveillance.Module.UnitEnrollment
{
    public partial class ManualAddUnitDialog : System.Windows.Window
    {
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }
        public VideoUnitEnroller Enroller { get; private set; }

        public string ManufacturerName { get; private set; }
        public IPAddress IpAddress { get; private set; }
        public int DiscoveryPort { get; private set; }
        public int CommandPort { get; private set; }
        public Guid Role { get; private set; }
        public Guid Area { get; private set; }

        /// <summary>True when the fields show the maker's specific settings of the unit.</summary>
        public bool ShowsSpecificUnitConfig { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, VideoUnitEnroller enroller)
        {
            Workspace = workspace;
            Enroller = enroller;
        }

        /// <summary>The unit to add: its maker, address, ports, the archiver role that gets it and its area.</summary>
        public void Initialize(string manufacturerName, IPAddress ipAddress, int discoveryPort, int commandPort, Guid role, Guid area)
        {
            ManufacturerName = manufacturerName;
            IpAddress = ipAddress;
            DiscoveryPort = discoveryPort;
            CommandPort = commandPort;
            Role = role;
            Area = area;
        }

        public void PopulateFields(bool forceSpecificUnitConfig)
        {
            ShowsSpecificUnitConfig = forceSpecificUnitConfig;
        }
    }
}
