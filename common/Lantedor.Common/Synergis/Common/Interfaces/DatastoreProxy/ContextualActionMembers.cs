// Members of the directory interfaces that 049's contextual actions and entity browser menu call, written from
// those callers.
using System;

namespace Lantedor.Synergis.Common
{
    public static partial class Guids
    {
        /// <summary>The hidden partition of Security Center Compact that holds the entities secured from non-administrators.</summary>
        public static readonly Guid SCCompactRestrictedPartition = new Guid("d8015197-3577-436d-9e9a-509a6e5bf9dc");
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>True when the logged-on user is an administrator; false while no user is logged on.</summary>
        bool IsAdministrator { get; }
    }

    public partial interface IEntityManager
    {
        /// <summary>Writes the pending entity changes to the Directory; false when the update failed.</summary>
        bool UpdateDS();
    }
}
