using System;
using System.Net;
using Lantedor.IntrusionDetection.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Windows.Controls
{
    /// <summary>Where an intrusion unit (or a range of them) is reached: what the manual add dialog and the enrolment options hold.</summary>
    public interface IUnitEndPointSettings
    {
        CommunicationCapabilities CommunicationCapabilities { get; set; }
        CommunicationType CommunicationType { get; set; }
        IPAddress FromIpAddress { get; set; }
        /// <summary>The last byte of the range's last address (its other bytes are the first address's).</summary>
        int ToIpAddressLastDigit { get; set; }
        bool IsIpRangeEnabled { get; set; }
        bool IsIPv6Enabled { get; set; }
        int FromCommandPort { get; set; }
        int ToCommandPort { get; set; }
        bool IsPortRangeEnabled { get; set; }
        int SelectedComPort { get; set; }
    }
}
