// Written from its callers in 039 (the print badge action, the credential management page, the default badge printer):
// the workspace's badge printing, which the client application registers among the workspace's services.
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface IPrintService
    {
        /// <summary>Prints the badges of the entities given (credentials, or cardholders for all their credentials).</summary>
        void PrintBadge(IEnumerable<Guid> entities);

        /// <summary>Prints the credential's badge with the badge template given; false when nothing was printed.</summary>
        bool PrintBadge(Guid credential, Guid badge);
    }
}
