/*
 * Builds and prints a badge for one credential through a single off-screen badge designer, sending
 * it either through a print dialog or straight to a print queue. The designer is created lazily on
 * the first print and then reused, so `Initialize` must supply the workspace before any print.
 * Both `BeginPrint` overloads do the whole print on the calling thread before returning. Apart
 * from a null argument, any failure is handed to the returned result rather than thrown.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Services
{
    using System;
    using System.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using Lantedor.AccessControl.Interfaces.Services;
    using Lantedor.AccessControl.Windows.Controls.Credentials;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Windows.Controls.SurfaceEditor.Badge;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Services;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

    public sealed class BadgeService : IBadgeService
    {
        /// <summary>
        /// Set only by `Initialize`; the designer reads it once, when it is first created.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Created on the first print and reused for every later print until `Dispose` releases it.
        /// </summary>
        private BadgeDesigner m_badgeDesigner;

        public BadgeService()
        {
        }
    
        /// <summary>
        /// The explicit cast throws `InvalidCastException` if the workspace is not the Epsilon
        /// workspace type.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            this.m_workspace = (IWorkspace)workspace;
        }

        /// <summary>
        /// The print has finished, or failed, by the time the result is returned, so callers
        /// receive an already-completed result.
        /// </summary>
        public IAsyncResult BeginPrint(Guid badge, Guid credential, PrintDialog printDialog, AsyncCallback callback, object state)
        {
            if (printDialog == null)
            {
                throw new ArgumentNullException("printDialog");
            }
            var result = new AsyncResult(callback, state);

            try
            {
                this.InternalPrint(badge, credential, null, printDialog);
                result.Complete(null);
            }
            catch (Exception ex)
            {
                // Exceptions from loading or printing are passed to the result instead of leaving
                // `BeginPrint`; only the null check above throws to the caller.
                result.Complete(ex);
            }

            return result;
        }

        /// <summary>
        /// Same flow as the dialog overload, but the queue is passed on and the dialog parameter
        /// keeps its null default.
        /// </summary>
        public IAsyncResult BeginPrint(Guid badge, Guid credential, PrintQueue printQueue, AsyncCallback callback, object state)
        {
            if (printQueue == null)
            {
                throw new ArgumentNullException("printQueue");
            }
            var result = new AsyncResult(callback, state);

            try
            {
                this.InternalPrint(badge, credential, printQueue);
                result.Complete(null);
            }
            catch (Exception ex)
            {
                result.Complete(ex);
            }

            return result;
        }

        public void EndPrint(IAsyncResult ar)
        {
        }

        /// <summary>
        /// Because the designer is built only once, a workspace set after the first print never
        /// reaches it.
        /// </summary>
        private void EnsureBadgeDesignerCreated()
        {
            if (this.m_badgeDesigner == null)
            {
                this.m_badgeDesigner = new BadgeDesigner();

                this.m_badgeDesigner.Height = 300;
                this.m_badgeDesigner.Width = 420;
                this.m_badgeDesigner.Initialize(this.m_workspace);
            }
        }

        /// <summary>
        /// Exactly one of `printQueue` and `printDialog` is non-null, depending on which
        /// `BeginPrint` overload called this. The badge entity and a freshly initialized credential
        /// model are loaded into the shared designer before printing.
        /// </summary>
        private void InternalPrint(Guid badgeId, Guid credentialId, PrintQueue printQueue, PrintDialog printDialog = null)
        {
            this.EnsureBadgeDesignerCreated();

            var badge = this.m_workspace.Proxy.EntityManager.GetEntity<IBOBadge>(badgeId);
            var credentialModel = new CredentialModel(m_workspace);
            credentialModel.Initialize(credentialId);
            this.m_badgeDesigner.Credential = credentialModel;
            this.m_badgeDesigner.SetCardholderAndCredential(credentialModel);
            this.m_badgeDesigner.Badge = badge;
            this.m_badgeDesigner.Load();

            // Lays the designer out at the same 420 x 300 size it was given on creation, at origin
            // (0, 0), so the content has a layout to print.
            this.m_badgeDesigner.Arrange(new Rect(new Size(420, 300)));
            this.m_badgeDesigner.InvalidateArrange();
            this.m_badgeDesigner.Print(printDialog, printQueue);
        }

        /// <summary>
        /// Clearing the field lets a later print create a new designer through
        /// `EnsureBadgeDesignerCreated`.
        /// </summary>
        public void Dispose()
        {
            if (this.m_badgeDesigner != null)
            {
                this.m_badgeDesigner.Dispose();
                this.m_badgeDesigner = null;
            }
        }
    }
}
