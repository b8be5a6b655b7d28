using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>
    /// The Access Manager's view of the access-control entities a unit serves: the cardholders and
    /// credentials whose rights reach a unit's doors, read when its card database is built.
    /// </summary>
    public interface IAccessControlDataModel
    {
        /// <summary>The credentials allowed through any door of the unit: card number and facility code.</summary>
        IList<UnitCredential> GetCredentials(Guid unitGuid);
    }
}
