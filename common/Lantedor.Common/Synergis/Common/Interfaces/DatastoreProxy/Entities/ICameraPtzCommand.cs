// Written from its callers in 039 (the cameras attached to a door's or an elevator floor's access points): a camera
// and the PTZ preset it goes to.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ICameraPtzCommand
    {
        Guid Camera { get; }

        /// <summary>The preset the camera goes to; -1 for none.</summary>
        int Preset { get; set; }
    }
}
