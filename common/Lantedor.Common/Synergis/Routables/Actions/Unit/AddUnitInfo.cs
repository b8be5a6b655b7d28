using System;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>What the client asks a role to enrol: one unit of an extension (driver).</summary>
    public class AddUnitInfo
    {
        public AddUnitInfo()
        {
        }

        public AddUnitInfo(Guid extension)
        {
            Extension = extension;
        }

        /// <summary>The extension (driver) that talks to the unit.</summary>
        public Guid Extension { get; set; }

        /// <summary>The server the unit is enrolled on.</summary>
        public Guid CurrentServer { get; set; }

        /// <summary>The type number of the extension (the Access Manager's enrolment names it so).</summary>
        public byte UnitType { get; set; }

        public string Manufacturer { get; set; }
        public string Product { get; set; }

        /// <summary>The unit's IP address as text, and its port (the add status, 039's enroller and 043's read them so).</summary>
        public string Address { get; set; }
        public int Port { get; set; }
    }
}
