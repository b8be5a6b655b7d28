/*
 * Event data that pairs a gateway's identity with the boards discovered on it; both are stored as
 * given and are read-only after construction.
 */
using System;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows
{
    /// <summary>A gateway whose interface boards were found.</summary>
    public class DiscoverGatewayEventArgs : EventArgs
    {
        public DiscoverGatewayEventArgs(DiscoverInterfaces discoverInterfaces, GatewayInfo gatewayInfo)
        {
            DiscoverInterfaces = discoverInterfaces;
            GatewayInfo = gatewayInfo;
        }

        public DiscoverInterfaces DiscoverInterfaces { get; private set; }

        public GatewayInfo GatewayInfo { get; private set; }
    }
}
