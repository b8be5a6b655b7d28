// Written from 039's callers (the unit's peripherals page and drill-down, the device helper, the SMC output editor):
// the groups of interface module kinds those pages treat alike, and a kind's text. The kinds a Mercury unit's buses
// and serial interfaces are of are not named in the checkout (no member of AccessControlInterfaceType is one), so
// those groups hold no kind: the Mercury-only naming and settings are not reached by any module here.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public static class AccessControlInterfaceTypeHelper
    {
        /// <summary>The kinds of a Mercury unit's buses (named by their channel).</summary>
        public static readonly ReadOnlyCollection<AccessControlInterfaceType> MercuryBusInterfaceTypes =
            new ReadOnlyCollection<AccessControlInterfaceType>(new AccessControlInterfaceType[0]);

        /// <summary>The kinds of a Mercury unit's serial interfaces (their modules named by port and address).</summary>
        public static readonly ReadOnlyCollection<AccessControlInterfaceType> MercurySerialInterfaceTypes =
            new ReadOnlyCollection<AccessControlInterfaceType>(new AccessControlInterfaceType[0]);

        /// <summary>Every Mercury kind: the buses and the serial interfaces.</summary>
        public static readonly ReadOnlyCollection<AccessControlInterfaceType> MercuryInterfaceTypes =
            new ReadOnlyCollection<AccessControlInterfaceType>(MercuryBusInterfaceTypes.Concat(MercurySerialInterfaceTypes).ToList());

        /// <summary>The kind's text as a module's name shows it: its name, words joined by underscores spaced.</summary>
        public static string GetDescription(this AccessControlInterfaceType type)
        {
            return type.ToString().Replace('_', ' ');
        }
    }
}
