// The views of the configuration pages, written from their caller in 049 (ConfigurationPage.CreateView and Dispose).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// The view of a configuration page: an optional top pane naming the page above the tab page that shows
    /// the page's displayed entity.
    /// </summary>
    public abstract class ConfigurationPageViewBase : UserControl
    {
        public static readonly DependencyProperty ShowTopPaneProperty =
            DependencyProperty.Register("ShowTopPane", typeof(bool), typeof(ConfigurationPageViewBase), new PropertyMetadata(true, OnPropertyShowTopPaneChanged));

        private readonly ContentControl m_topPane = new ContentControl();

        private readonly ContentControl m_tabPageHost = new ContentControl();

        protected ConfigurationPageViewBase()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            Grid.SetRow(m_topPane, 0);
            Grid.SetRow(m_tabPageHost, 1);
            grid.Children.Add(m_topPane);
            grid.Children.Add(m_tabPageHost);
            Content = grid;
        }

        /// <summary>Gets or sets whether the top pane is shown.</summary>
        public bool ShowTopPane
        {
            get { return (bool)GetValue(ShowTopPaneProperty); }
            set { SetValue(ShowTopPaneProperty, value); }
        }

        /// <summary>Binds the view to the page: the top pane shows the page's name, the host its current tab page.</summary>
        public void Initialize(IWorkspace workspace, ConfigurationPage page)
        {
            m_topPane.SetBinding(ContentControl.ContentProperty, new Binding("Name") { Source = page, Mode = BindingMode.OneWay });
            m_tabPageHost.SetBinding(ContentControl.ContentProperty, new Binding(ConfigurationPage.CurrentTabPageProperty.Name) { Source = page, Mode = BindingMode.OneWay });
            UpdateTopPane();
        }

        /// <summary>Unbinds the view from its page.</summary>
        protected internal virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingOperations.ClearAllBindings(m_topPane);
                BindingOperations.ClearAllBindings(m_tabPageHost);
                m_topPane.Content = null;
                m_tabPageHost.Content = null;
            }
        }

        private void UpdateTopPane()
        {
            m_topPane.Visibility = ShowTopPane ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnPropertyShowTopPaneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as ConfigurationPageViewBase;
            if (view != null)
            {
                view.UpdateTopPane();
            }
        }
    }

    /// <summary>The view of a configuration page in the full edition.</summary>
    public class ConfigurationPageView : ConfigurationPageViewBase
    {
    }

    /// <summary>The view of a configuration page in the compact edition (Security Center Compact).</summary>
    public class SimpleConfigurationPageView : ConfigurationPageViewBase
    {
    }
}
