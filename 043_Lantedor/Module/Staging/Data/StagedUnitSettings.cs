// Written from its callers in 043's staging page (StagingViewModel exports and imports these as XML, and copies a
// staged unit through them).
using System;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Module.Staging.Data
{
    /// <summary>A staged intrusion unit as it is saved: plain values only, so that XmlSerializer writes and reads it.</summary>
    public class StagedUnitSettings
    {
        public string StagingName { get; set; }

        public string UnitName { get; set; }

        public bool DefaultPanelName { get; set; }

        public bool CreateUnconnected { get; set; }

        /// <summary>The manufacturer's name, as the enrolment lists it.</summary>
        public string Manufacturer { get; set; }

        /// <summary>The id of the unit extension the product belongs to.</summary>
        public Guid Extension { get; set; }

        public string ProductName { get; set; }

        public CommunicationType CommunicationType { get; set; }

        /// <summary>The first (or only) IP address, as text; null when none is set.</summary>
        public string FromIpAddress { get; set; }

        public int ToIpAddressLastDigit { get; set; }

        public bool IsIpRangeEnabled { get; set; }

        public bool IsIPv6Enabled { get; set; }

        public int FromCommandPort { get; set; }

        public int ToCommandPort { get; set; }

        public bool IsPortRangeEnabled { get; set; }

        public int SelectedComPort { get; set; }

        /// <summary>The extension's manual-add settings.</summary>
        public XElement EnrollmentSettings { get; set; }

        /// <summary>The extension's staging settings.</summary>
        public XElement StagingSettings { get; set; }
    }
}
