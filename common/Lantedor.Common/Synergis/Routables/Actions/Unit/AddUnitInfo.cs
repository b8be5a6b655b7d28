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

        public string Manufacturer { get; set; }
        public string Product { get; set; }
    }
}
