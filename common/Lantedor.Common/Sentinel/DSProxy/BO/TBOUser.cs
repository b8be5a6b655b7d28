// Written from its callers in 049 (the search presenter reads the logged-on user's search preferences)
// and 042 (the intrusion kit's entity manager wraps users).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of a user: the part the client reads from the user's own settings.</summary>
    public abstract class TBOUser : TBOEntity
    {
        private readonly SearchParameters m_searchOptions = new SearchParameters();

        /// <summary>The user's search preferences (match mode and page size).</summary>
        public virtual SearchParameters SearchOptions
        {
            get { return m_searchOptions; }
        }

        public abstract string FirstName { get; set; }
        public abstract string LastName { get; set; }

        /// <summary>The user groups the user is a member of.</summary>
        public abstract ICollection<Guid> UserGroups { get; }

        public abstract bool IsAdministrator { get; }
    }
}
