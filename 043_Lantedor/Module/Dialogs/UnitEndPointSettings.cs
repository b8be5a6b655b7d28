/*
 * Mutable settings holder with no logic: a communication type and capabilities, a FromIpAddress
 * with a ToIpAddressLastDigit, a command port range, a COM port and flags for the ranges and IPv6.
 * Nothing checks that the fields are consistent.
 */
using System;
using System.Net;
using Lantedor.IntrusionDetection.Windows.Controls;
using Lantedor.IntrusionDetection.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Module.Dialogs
{
    /// <summary>Plain end-point settings (of a staged unit, of the enrolment defaults).</summary>
    public class UnitEndPointSettings : IUnitEndPointSettings
    {
        public CommunicationCapabilities CommunicationCapabilities { get; set; }
        public CommunicationType CommunicationType { get; set; }
        public IPAddress FromIpAddress { get; set; }
        public int ToIpAddressLastDigit { get; set; }
        public bool IsIpRangeEnabled { get; set; }
        public bool IsIPv6Enabled { get; set; }
        public int FromCommandPort { get; set; }
        public int ToCommandPort { get; set; }
        public bool IsPortRangeEnabled { get; set; }
        public int SelectedComPort { get; set; }
    }
}
