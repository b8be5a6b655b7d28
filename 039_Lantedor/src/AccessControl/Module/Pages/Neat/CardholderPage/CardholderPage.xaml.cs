using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;

namespace Lantedor.AccessControl.Module.Pages.Neat.CardholderPage
{
    /// <summary>
    /// Interaction logic for CardholderPage.xaml
    /// </summary>
    public partial class CardholderPage : UserControl, IDisposable, INeatPage
    {
        public static readonly DependencyProperty TotalEntityCountProperty =
            DependencyProperty.Register(nameof(TotalEntityCount), typeof(int), typeof(CardholderPage), new PropertyMetadata(0));

        public static readonly DependencyProperty NewEntityCountProperty =
            DependencyProperty.Register(nameof(NewEntityCount), typeof(int), typeof(CardholderPage), new PropertyMetadata(0));

        public static readonly DependencyProperty OfflineEntityCountProperty =
            DependencyProperty.Register(nameof(OfflineEntityCount), typeof(int), typeof(CardholderPage), new PropertyMetadata(0));

        public static readonly DependencyProperty LoadingEntitiesProperty =
            DependencyProperty.Register(nameof(LoadingEntities), typeof(bool), typeof(CardholderPage), new PropertyMetadata(true, OnLoadingEntitiesPropertyCanged));

        public Brush AccentColorBrush => Brushes.Green;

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

        public string Header => TLanguage.GetString(146 /*Cardholders*/);

        /// <summary>
        /// Gets the proxy of the datastore.
        /// </summary>
        public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace where the page is hosted.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderPage"/> class.
        /// </summary>
        public CardholderPage()
        {
            InitializeComponent();

            // Bound through Presenter, so the total also follows a change of the browser's
            // Presenter, not only of its count.
            SetBinding(TotalEntityCountProperty, new Binding
            {
                Source = m_entityConfigBrowser,
                Path = new PropertyPath(nameof(m_entityConfigBrowser.Presenter) + "." + nameof(m_entityConfigBrowser.Presenter.TotalEntityCount))
            });

            // LoadingEntities starts as true, so the presenter's first false is a real change and
            // starts the count animation.
            SetBinding(LoadingEntitiesProperty, new Binding
            {
                Source = m_entityConfigBrowser,
                Path = new PropertyPath(nameof(m_entityConfigBrowser.Presenter) + "." + nameof(m_entityConfigBrowser.Presenter.LoadingEntities))
            });
        }

        /// <summary>
        /// The browser is disposed once; the nulled field turns later calls into no-ops.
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
        /// Dependency property callbacks are static; this hands the change to the page instance.
        /// </summary>
        private static void OnLoadingEntitiesPropertyCanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CardholderPage page)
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
            // When loading completes, the shown total animates from 0 up to the loaded count.
            // Example: 1200 cardholders count 0 to 1200 over one second. FillBehavior.Stop then
            // removes the animation, so the bound value shows through again.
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
        /// Initializes the page with the specifield workspace
        /// </summary>
        /// <param name="workspace">The workspace the page will be displayed on.</param>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            // workspace must not be null, since its Proxy is read right away.
            Proxy = Workspace.Proxy;

            // The entity type passed here is what makes this browser list cardholders.
            m_entityConfigBrowser.Initialize(workspace, Synergis.Common.Enumerations.EntityType.CardholderType);
        }
    }
}
