// Written from its subclasses in 054 (the Config Tool tabs' views, XAML roots of cfg:ConfigurationSubPageView).
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>The view of a Config Tool tab: it follows the presenter it is given.</summary>
    public class ConfigurationSubPageView : UserControl, IConfigurationSubPageView, IDisposable
    {
        private ConfigurationSubPagePresenter m_presenter;

        public ConfigurationSubPagePresenter Presenter => m_presenter;

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace => m_presenter?.Workspace;

        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => m_presenter?.Proxy;

        public void SetPresenter(ConfigurationSubPagePresenter presenter)
        {
            if (m_presenter != null)
                UnsubscribePresenter();
            m_presenter = presenter;
            DataContext = presenter;
            if (m_presenter != null)
            {
                SubscribePresenter();
                Initialize();
            }
        }

        /// <summary>Called once the view has its presenter.</summary>
        protected virtual void Initialize()
        {
        }

        protected virtual void SubscribePresenter()
        {
        }

        protected virtual void UnsubscribePresenter()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && m_presenter != null)
                UnsubscribePresenter();
        }

        /// <summary>
        /// Hands the view its presenter as it is created (039's peripherals page does so in CreateView); the presenter's
        /// own hand-over that follows hands it over again (the view subscribes to it once).
        /// </summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ConfigurationSubPagePresenter presenter)
        {
            if (!ReferenceEquals(m_presenter, presenter))
                SetPresenter(presenter);
        }
    }

    /// <summary>A tab view whose presenter is of one type.</summary>
    public class ConfigurationSubPageView<TPresenter> : ConfigurationSubPageView where TPresenter : ConfigurationSubPagePresenter
    {
        public new TPresenter Presenter => (TPresenter)base.Presenter;
    }
}
