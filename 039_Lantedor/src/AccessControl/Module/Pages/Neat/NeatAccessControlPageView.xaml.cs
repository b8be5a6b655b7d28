using System;
using System.Windows.Controls;

using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.AccessControl.Module.Pages.Neat
{
    /// <summary>
    /// View hosting the unit, door and cardholder pages.
    /// </summary>
    public partial class NeatAccessControlPageView : UserControl, IDisposable
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NeatAccessControlPageView"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="page">The owning page.</param>
        public NeatAccessControlPageView(IWorkspace workspace, NeatAccessControlPage page)
        {
            // Both arguments are checked before InitializeComponent, so no child page is created
            // for invalid input.
            if (workspace == null)
                throw new ArgumentNullException("workspace");

            if (page == null)
                throw new ArgumentNullException("page");

            InitializeComponent();

            // Each hosted page needs the workspace before it can load its entities.
            m_unitPage.Initialize(workspace);
            m_doorPage.Initialize(workspace);
            m_cardholderPage.Initialize(workspace);

            // Paired with the removal in the finalizer. Dispose does not suppress finalization, so
            // the finalizer is where the profiler entry is removed.
            MemoryProfiler.AddInstance(this);
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~NeatAccessControlPageView()
        {
            // False keeps the finalizer from touching the child pages, which are managed objects.
            Dispose(false);
            MemoryProfiler.RemoveInstance(this);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the hosted pages.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each page is nulled so that a repeated Dispose is a no-op.
                if (m_unitPage != null)
                {
                    m_unitPage.Dispose();
                    m_unitPage = null;
                }

                if (m_doorPage != null)
                {
                    m_doorPage.Dispose();
                    m_doorPage = null;
                }

                if (m_cardholderPage != null)
                {
                    m_cardholderPage.Dispose();
                    m_cardholderPage = null;
                }
            }
        }

        #endregion
    }
}
