// Written from its implementer in 039 (BadgeService): prints a credential's badge with a badge template, on the printer
// a print dialog chose or on a print queue. A workspace service, so the module registers its badge service.
using System;
using System.Printing;
using System.Windows.Controls;

namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface IBadgeService : Lantedor.Workspace.Services.IService, IDisposable
    {
        IAsyncResult BeginPrint(Guid badge, Guid credential, PrintDialog printDialog, AsyncCallback callback, object state);

        IAsyncResult BeginPrint(Guid badge, Guid credential, PrintQueue printQueue, AsyncCallback callback, object state);

        void EndPrint(IAsyncResult ar);
    }
}
