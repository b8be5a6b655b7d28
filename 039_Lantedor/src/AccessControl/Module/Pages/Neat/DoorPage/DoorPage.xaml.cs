using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lantedor.AccessControl.Module.Properties;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;

namespace Lantedor.AccessControl.Module.Pages.Neat.DoorPage
{
    /// <summary>
    /// Interaction logic for DoorPage.xaml
    /// </summary>
    public partial class DoorPage : UserControl, IDisposable, INeatPage
    {
        public static readonly DependencyProperty TotalEntityCountProperty =
            DependencyProperty.Register(nameof(TotalEntityCount), typeof(int), typeof(DoorPage), new PropertyMetadata(0));

        public static readonly DependencyProperty NewEntityCountProperty =
            DependencyProperty.Register(nameof(NewEntityCount), typeof(int), typeof(DoorPage), new PropertyMetadata(0));

        public static readonly DependencyProperty OfflineEntityCountProperty =
            DependencyProperty.Register(nameof(OfflineEntityCount), typeof(int), typeof(DoorPage), new PropertyMetadata(0));

        public static readonly DependencyProperty LoadingEntitiesProperty =
            DependencyProperty.Register(nameof(LoadingEntities), typeof(bool), typeof(DoorPage), new PropertyMetadata(
                true, new PropertyChangedCallback(OnLoadingEntitiesPropertyCanged)));

        public Brush AccentColorBrush => Brushes.DarkOrange;

        /// <summary>
        /// Gets the number of entity being shown in the configuration browser of the page.
        /// </summary>
        public int TotalEntityCount
        {
            get { return (int)GetValue(TotalEntityCountProperty); }
            set { SetValue(TotalEntityCountProperty, value); }
        }

        /// <summary>
        /// Gets the number of new entity being shown in the configuration browser of the page.
        /// </summary>
        public int NewEntityCount
        {
            get { return (int)GetValue(NewEntityCountProperty); }
            set { SetValue(NewEntityCountProperty, value); }
        }

        /// <summary>
        /// Gets the number of offline entity being shown in the configuration browser of the page.
        /// </summary>
        public int OfflineEntityCount
        {
            get { return (int)GetValue(OfflineEntityCountProperty); }
            set { SetValue(OfflineEntityCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the page is currently retrieving its entities.
        /// </summary>
        public bool LoadingEntities
        {
            get { return (bool)GetValue(LoadingEntitiesProperty); }
            set { SetValue(LoadingEntitiesProperty, value); }
        }

        public string Header => TLanguage.GetString(143 /*Doors*/);

        /// <summary>
        /// Gets the proxy of the datastore.
        /// </summary>
        public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace where the page is hosted.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorPage"/> class.
        /// </summary>
        public DoorPage()
        {
            InitializeComponent();

            // The path goes through Presenter, so the binding also re-resolves when the browser
            // reports a change to Presenter, not only to the count itself.
            SetBinding(TotalEntityCountProperty, new Binding
            {
                Source = m_entityConfigBrowser,
                Path = new PropertyPath(nameof(m_entityConfigBrowser.Presenter) + "." + nameof(m_entityConfigBrowser.Presenter.TotalEntityCount))
            });

            SetBinding(OfflineEntityCountProperty, new Binding
            {
                Source = m_entityConfigBrowser,
                Path = new PropertyPath(nameof(m_entityConfigBrowser.Presenter) + "." + nameof(m_entityConfigBrowser.Presenter.OfflineEntityCount))
            });

            // LoadingEntities defaults to true, so the presenter's first false raises the change
            // that starts the count animation.
            SetBinding(LoadingEntitiesProperty, new Binding
            {
                Source = m_entityConfigBrowser,
                Path = new PropertyPath(nameof(m_entityConfigBrowser.Presenter) + "." + nameof(m_entityConfigBrowser.Presenter.LoadingEntities))
            });
        }

        /// <summary>
        /// The browser is disposed once; nulling the field makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_entityConfigBrowser != null)
            {
                m_entityConfigBrowser.Dispose();
                m_entityConfigBrowser = null;
            }
        }

        /// <summary>
        /// Property-changed callbacks must be static, so this forwards to the page instance.
        /// </summary>
        private static void OnLoadingEntitiesPropertyCanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoorPage page)
            {
                page.OnLoadingEntitiesChanged();
            }
        }

        /// <summary>
        /// Handler when the <see cref="LoadingEntities"/> property change.
        /// Displaying the number of entities to give a feeling of loading progress.
        /// </summary>
        private void OnLoadingEntitiesChanged()
        {
            // When loading ends, the total counts up from 0. Example: 250 doors run 0 to 250 over
            // one second. FillBehavior.Stop drops the animated value at the end, so the property
            // shows the bound total again, including any change made during the animation.
            if (!LoadingEntities)
            {
                var animation = new Int32Animation(0, TotalEntityCount, new Duration(TimeSpan.FromSeconds(1.0)), FillBehavior.Stop);
                Storyboard.SetTarget(animation, this);
                Storyboard.SetTargetProperty(animation, new PropertyPath(TotalEntityCountProperty));

                var storyboard = new Storyboard();
                storyboard.Children.Add(animation);
                storyboard.Begin();
            }
        }

        /// <summary>
        /// Initializes the page with the given workspace
        /// </summary>
        /// <param name="workspace">The workspace the page will be displayed on.</param>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            // workspace is dereferenced immediately, so it must not be null.
            Proxy = Workspace.Proxy;

            // Only the entity type given here makes this browser list doors rather than
            // cardholders.
            m_entityConfigBrowser.Initialize(workspace, Synergis.Common.Enumerations.EntityType.DoorType);
        }
    }
}
