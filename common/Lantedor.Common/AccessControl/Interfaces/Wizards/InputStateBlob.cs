// Written from its callers in 039 (the manual unit enrolment dialog and the access-control unit wizard): the unit
// the enrolment starts from (one a discovery found), handed in as the wizard's input state.
using System;
using System.Net;

namespace Lantedor.AccessControl.Interfaces.Wizards
{
    public class InputStateBlob
    {
        /// <summary>The Access Manager role to enrol the unit on; empty when none was chosen.</summary>
        public Guid AccessManager { get; set; }

        /// <summary>The unit's extension type (its unit type byte); 0 when unknown.</summary>
        public byte ExtensionType { get; set; }

        public IPAddress UnitIPAddress { get; set; }
    }
}
