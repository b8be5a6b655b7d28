// Written from its implementer in 049 (EntityBrowserLoggedOnUsersView).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.EntityBrowser
{
    /// <summary>
    /// Finds the users signed in through running applications of some types, with the user
    /// groups above them.
    /// </summary>
    public interface ILoggedOnUsersExtractor
    {
        /// <summary>Gets or sets the application types whose signed-in users are found.</summary>
        List<ApplicationType> ApplicationTypes { get; set; }

        /// <summary>Gets the signed-in users and the user groups above them.</summary>
        List<Guid> LoggedOnEntities { get; }

        /// <summary>Keeps, of the given entities, those that are signed in or above a signed-in user.</summary>
        List<Guid> FilterOutEntities(List<Guid> entitiesToAdd);
    }
}
