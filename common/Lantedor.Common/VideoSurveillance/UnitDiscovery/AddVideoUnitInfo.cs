// Written from its callers in 054 (the video unit enroller sends one per unit to add, and keeps a copy in the
// unit's status; the camera list edits its credentials).
using System;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.VideoSurveillance.UnitDiscovery
{
    /// <summary>What the client asks an archiver to enrol: one video unit, where it is reached and how to log on.</summary>
    public class AddVideoUnitInfo : AddUnitInfo
    {
        public AddVideoUnitInfo()
        {
        }

        /// <summary>A copy of the other unit's values.</summary>
        public AddVideoUnitInfo(AddVideoUnitInfo other)
            : base(other.Extension)
        {
            CurrentServer = other.CurrentServer;
            UnitType = other.UnitType;
            Manufacturer = other.Manufacturer;
            Product = other.Product;
            Address = other.Address;
            Port = other.Port;
            SecureHttpPort = other.SecureHttpPort;
            DiscoveryPort = other.DiscoveryPort;
            UserName = other.UserName;
            Password = other.Password;
            UseDefaultCredentials = other.UseDefaultCredentials;
            UseSsl = other.UseSsl;
            XmlConfiguration = other.XmlConfiguration;
        }

        /// <summary>The extension (driver) of the unit: <see cref="AddUnitInfo.Extension"/>.</summary>
        public Guid ExtensionId
        {
            get { return Extension; }
            set { Extension = value; }
        }

        /// <summary>The unit's maker: <see cref="AddUnitInfo.Manufacturer"/>.</summary>
        public string ManufacturerName
        {
            get { return Manufacturer; }
            set { Manufacturer = value; }
        }

        /// <summary>The unit's address (an IP address or a host name).</summary>
        public string Address { get; set; }

        /// <summary>The command port.</summary>
        public int Port { get; set; }

        public int SecureHttpPort { get; set; }

        /// <summary>The discovery port; 0 when the unit has none.</summary>
        public int DiscoveryPort { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public bool UseSsl { get; set; }

        /// <summary>The extension's own settings of the unit (its XML).</summary>
        public string XmlConfiguration { get; set; }
    }
}
