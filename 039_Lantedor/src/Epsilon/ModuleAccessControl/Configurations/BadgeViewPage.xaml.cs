#region Using Directives

using System;

using Lantedor.Epsilon.ModuleAccessControl.Controls.Badges;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Windows.Data.Diagnostics;

#endregion Using Directives

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Badge View Page
    /// </summary>
    public partial class BadgeViewPage
    {
        #region Constructors

        /// <summary>
        /// Badge View Page constructor
        /// </summary>
        public BadgeViewPage()
        {
            InitializeComponent();
        }

        #endregion
        #region Protected Methods

        #region Dispose
        /// <summary>
        /// Performs additional custom processes when releasing unmanaged resources ready for garbage collection.
        /// </summary>
        /// <param name="disposing">Specifies whether this method is called from the managed <see cref="M:IDispose.Dispose" /> method or from the finalizer, and <c>false</c> if this method is called from the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // The selector is disposed only when called from Dispose, not from the finalizer, and
            // it is set to null so the null checks in the handlers below skip it afterwards.
            if (disposing && this.m_badgeTemplateSelector != null)
            {
                this.m_badgeTemplateSelector.Dispose();
                this.m_badgeTemplateSelector = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Event handler called when the Badge in the badge template selector has changed.
        /// </summary>
        /// <param name="sender">Badge template selector</param>
        /// <param name="e">Event args</param>
        private void OnBadgeTemplateSelectorSelectedBadgeChanged(object sender, EventArgs e)
        {
            try
            {
                // Errors from processing a badge change are traced rather than allowed to escape
                // the event handler.
                this.Presenter.ProcessSelectedBadgeChanged();
            }
            catch (Exception ex)
            {
                ApplicationDiagnostic.Trace("Error occured while loading badge", ex);
            }
        }

        /// <summary>
        /// Event handler called when the presenter wants to refresh the badge control.
        /// </summary>
        /// <param name="sender">The presenter</param>
        /// <param name="e">Event arguments</param>
        private void OnPresenterRefreshBadge(object sender, EventArgs e)
        {
            // Refreshes while the presenter is inactive are skipped, so they do not reload the
            // selector.
            if (this.Presenter != null && this.Presenter.IsActive && this.m_badgeTemplateSelector != null)
            {
                this.m_badgeTemplateSelector.SetCardholderAndCredential(this.Presenter.EntityGuid);
            }
        }

        /// <summary>
        /// Initializes the view
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (this.m_badgeTemplateSelector != null)
            {
                this.m_badgeTemplateSelector.Initialize(this.Workspace);
            }
        }

        /// <summary>
        /// Subscribe to some events of the presenter.
        /// </summary>
        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            if (this.Presenter != null)
            {
                // The base call comes first and the handler is attached afterwards, so the view
                // reacts to RefreshBadge only while it is subscribed.
                this.Presenter.RefreshBadge += this.OnPresenterRefreshBadge;
            }
        }

        /// <summary>
        /// Unsubscribe from some events of the Presenter.
        /// </summary>
        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            if (this.Presenter != null)
            {
                this.Presenter.RefreshBadge -= this.OnPresenterRefreshBadge;
            }
        }
        #endregion Private Methods
    }
}
