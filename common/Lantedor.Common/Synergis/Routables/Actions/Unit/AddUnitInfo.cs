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
    }
}
