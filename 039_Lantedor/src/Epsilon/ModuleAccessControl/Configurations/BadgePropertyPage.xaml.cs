using System;

using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    #region BadgePropertyPage
    /// <summary>
    /// Interaction logic for BadgePropertyPage.xaml
    /// </summary>
    public partial class BadgePropertyPage : ConfigurationSubPageView<BadgePropertyPagePresenter>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BadgePropertyPage class.
        /// </summary>
        public BadgePropertyPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(Boolean disposing)
        {
            // Only the designer's dirty-change handler is detached here; the presenter handlers
            // are detached through the UnsubscribePresenter override.
            if (disposing)
            {
                UnsubscribeDesigner();
            }
            base.Dispose(disposing);
        }
        
        void OnBadgeDesignerModified(object sender, EventArgs e)
        {
            // Any change of the designer's dirty state is reported as a configuration change, so
            // the page can offer save or reset.
            Presenter.ConfigChanged();
        }

        void OnPresenterEntityChanged(object sender, EventArgs e)
        {
            RefreshBadgeDesigner();
        }

        void OnPresenterRefreshRequested(object sender, EventArgs e)
        {
            // Refresh and reset both reload the template from the bound badge, discarding unsaved
            // designer edits.
            m_badgeDesigner.Load();
        }

        void OnPresenterResetRequested(object sender, EventArgs e)
        {
            m_badgeDesigner.Load();
        }

        void OnPresenterSaveRequested(object sender, EventArgs e)
        {
            // The designer writes its own template on the presenter's save request; this page does
            // not copy the template into the entity.
            m_badgeDesigner.Save();
        }

        /// <summary>
        /// Refreshes the badge designer with current template
        /// </summary>
        /// <remarks>if the entity is null, the current badge template will not be reloaded</remarks>
        public void RefreshBadgeDesigner()
        {
            // With no entity the designer keeps its previous badge and template instead of being
            // cleared.
            if (Presenter.Entity != null)
            {
                // An entity that is not an IBOBadge sets the designer's badge to null before the
                // load.
                m_badgeDesigner.Badge = Presenter.Entity as IBOBadge;
                m_badgeDesigner.Load();
            }
        }

        ///<summary>
        ///Initializes this instance.
        ///</summary>
        protected override void Initialize()
        {
            base.Initialize();
            // The designer needs the workspace before its dirty event is hooked, so initialization
            // comes first.
            m_badgeDesigner.Initialize(Workspace);
            SubscribeDesigner();
        }

        /// <summary>
        /// Sets the read only.
        /// </summary>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        internal void SetReadOnly(bool isReadOnly)
        {
            this.m_badgeDesigner.IsEditable = !isReadOnly;
        }

        private void SubscribeDesigner()
        {
            m_badgeDesigner.IsDirtyChanged += OnBadgeDesignerModified;
        }

        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            Presenter.EntityChanged += OnPresenterEntityChanged;
            Presenter.ResetRequested += OnPresenterResetRequested;
            Presenter.SaveRequested += OnPresenterSaveRequested;
            Presenter.RefreshRequested += OnPresenterRefreshRequested;
        }

        private void UnsubscribeDesigner()
        {
            m_badgeDesigner.IsDirtyChanged -= OnBadgeDesignerModified;
        }

        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            Presenter.EntityChanged -= OnPresenterEntityChanged;
            Presenter.ResetRequested -= OnPresenterResetRequested;
            Presenter.SaveRequested -= OnPresenterSaveRequested;
            Presenter.RefreshRequested -= OnPresenterRefreshRequested;
        }

        #endregion
    }
    #endregion
}
