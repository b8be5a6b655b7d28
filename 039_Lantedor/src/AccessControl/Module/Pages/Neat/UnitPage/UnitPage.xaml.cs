/*
 * Shows the unit list and its counts. TotalEntityCount, OfflineEntityCount and LoadingEntities are
 * bound from the embedded browser's presenter, while NewEntityCount is counted from the unit
 * enrollment service's discovered units. Initialize must be called once after construction. It
 * sets the browser up for units, gets the enrollment service from the workspace services,
 * subscribes to DiscoveredUnitsChanged and computes the first new-unit count. When loading
 * finishes, the total is animated up from zero. Dispose releases the browser and unsubscribes from
 * the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Lantedor.Diagnostics;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;
using Lantedor.Workspace.Commands;

using Resources = Lantedor.Sentinel.Resources.TLanguage;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.AccessControl.Module.Pages.Neat.UnitPage
{
    /// <summary>
    /// Unit Page
    /// </summary>
    public partial class UnitPage : UserControl, IDisposable, INeatPage
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="TotalEntityCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalEntityCountProperty =
            DependencyProperty.Register("TotalEntityCount", typeof(int), typeof(UnitPage), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="NewEntityCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NewEntityCountProperty =
            DependencyProperty.Register("NewEntityCount", typeof(int), typeof(UnitPage), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="OfflineEntityCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OfflineEntityCountProperty =
            DependencyProperty.Register("OfflineEntityCount", typeof(int), typeof(UnitPage), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="LoadingEntities"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LoadingEntitiesProperty =
            DependencyProperty.Register("LoadingEntities", typeof(bool), typeof(UnitPage), new PropertyMetadata(true, OnLoadingEntitiesPropertyCanged));

        #endregion

        #region Fields

        /// <summary>
        /// This stays null if the workspace provides no such service; every use below checks for
        /// null first.
        /// </summary>
        IUnitEnrollmentService m_unitEnrollmentService;

        #endregion

        #region Properties

        /// <summary>
        /// Accent color brush
        /// </summary>
        public Brush AccentColorBrush => Brushes.DodgerBlue;

        /// <summary>
        /// TotalEntityCount
        /// </summary>
        public int TotalEntityCount
        {
            get { return (int)GetValue(TotalEntityCountProperty); }
            // The binding from the presenter sets this value. The count animation overrides it
            // only while it runs.
            set { SetValue(TotalEntityCountProperty, value); }
        }

        /// <summary>
        /// NewEntityCount
        /// </summary>
        public int NewEntityCount
        {
            // This is not bound; only RefreshNewEntityCount writes it.
            get { return (int)GetValue(NewEntityCountProperty); }
            set { SetValue(NewEntityCountProperty, value); }
        }

        /// <summary>
        /// OfflineEntityCount
        /// </summary>
        public int OfflineEntityCount
        {
            get { return (int)GetValue(OfflineEntityCountProperty); }
            set { SetValue(OfflineEntityCountProperty, value); }
        }

        /// <summary>
        /// LoadingEntities
        /// </summary>
        public bool LoadingEntities
        {
            // It defaults to true, so the change callback runs once the bound presenter value
            // becomes false.
            get { return (bool)GetValue(LoadingEntitiesProperty); }
            set { SetValue(LoadingEntitiesProperty, value); }
        }

        /// <summary>
        /// Header
        /// </summary>
        public string Header
        {
            // The header text is looked up from the language resources on every read.
            get { return Lantedor.Sentinel.Resources.TLanguage.GetString(5118); }
        }

        /// <summary>
        /// Datastore proxy
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Workspace
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Unit Page
        /// </summary>
        public UnitPage()
        {
            // InitializeComponent must run first, so that m_entityConfigBrowser exists as the
            // binding source.
            InitializeComponent();

            Binding tempBinding;

            // TotalEntityCount
            tempBinding = new Binding();
            tempBinding.Source = m_entityConfigBrowser;
            // The path goes through the browser's Presenter, which the browser creates in its own
            // constructor, so the path can resolve right away.
            tempBinding.Path = new PropertyPath("Presenter.TotalEntityCount");
            SetBinding(TotalEntityCountProperty, tempBinding);

            // OfflineEntityCount
            tempBinding = new Binding();
            tempBinding.Source = m_entityConfigBrowser;
            tempBinding.Path = new PropertyPath("Presenter.OfflineEntityCount");
            SetBinding(OfflineEntityCountProperty, tempBinding);

            // LoadingEntities
            tempBinding = new Binding();
            tempBinding.Source = m_entityConfigBrowser;
            tempBinding.Path = new PropertyPath("Presenter.LoadingEntities");
            // A change in this bound value drives the count animation in OnLoadingEntitiesChanged.
            SetBinding(LoadingEntitiesProperty, tempBinding);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Both steps allow a second call. The browser field is set to null, and unsubscribing
            // skips a null service.
            if (m_entityConfigBrowser != null)
            {
                m_entityConfigBrowser.Dispose();
                m_entityConfigBrowser = null;
            }

            UnsubscribeUnitEnrollmentService();
            m_unitEnrollmentService = null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// OnLoadingEntitiesPropertyCanged
        /// </summary>
        static void OnLoadingEntitiesPropertyCanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This static dependency-property callback forwards the change to the page instance
            // whose value changed.
            var unitPage = d as UnitPage;
            if (unitPage != null)
            {
                unitPage.OnLoadingEntitiesChanged();
            }
        }

        /// <summary>
        /// OnLoadingEntitiesChanged
        /// </summary>
        void OnLoadingEntitiesChanged()
        {
            // The animation starts only when loading ends; a change back to true starts nothing.
            if (!LoadingEntities)
            {
                // Counts from 0 up to the current total in one second, for example 0 to 250 units.
                // With FillBehavior.Stop, the animated value is removed when the animation ends,
                // and the property shows its bound value again.
                var countAnimation = new Int32Animation(0, TotalEntityCount, new Duration(TimeSpan.FromSeconds(1)), FillBehavior.Stop);
                // The target is this page itself, so the storyboard needs no name scope to find
                // it.
                Storyboard.SetTarget(countAnimation, this);
                Storyboard.SetTargetProperty(countAnimation, new PropertyPath(TotalEntityCountProperty));
                var storyBoard = new Storyboard {Children = {countAnimation}};
                storyBoard.Begin();
            }
        }

        /// <summary>
        /// OnUnitEnrollmentServiceDiscoveredUnitsChanged
        /// </summary>
        void OnUnitEnrollmentServiceDiscoveredUnitsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A dependency property must be set on its owning thread, so the recount is queued to
            // this page's dispatcher whatever thread raised the event.
            Dispatcher.BeginInvoke(new Action(RefreshNewEntityCount));
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // The workspace must be non-null, and it must also implement
            // Lantedor.Workspace.IWorkspace, or the cast below throws.
            Workspace = workspace;
            Proxy = Workspace.Proxy;
            // The browser is fixed to units here, which chooses its columns and the presenter's
            // entity type.
            m_entityConfigBrowser.Initialize(workspace, EntityType.Unit);

            // The cast requires Workspace to implement Lantedor.Workspace.IWorkspace. Later null
            // checks let the page work without this service.
            m_unitEnrollmentService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IUnitEnrollmentService>();
            // The handler is attached before the first count, so changes made after this point
            // also trigger a recount.
            SubscribeUnitEnrollmentService();
            // Sets the initial count; until then NewEntityCount keeps its default of 0.
            RefreshNewEntityCount();
        }

        /// <summary>
        /// SubscribeUnitEnrollmentService
        /// </summary>
        void SubscribeUnitEnrollmentService()
        {
            if (m_unitEnrollmentService != null)
            {
                m_unitEnrollmentService.DiscoveredUnitsChanged += OnUnitEnrollmentServiceDiscoveredUnitsChanged;
            }
        }

        /// <summary>
        /// UnsubscribeUnitEnrollmentService
        /// </summary>
        void UnsubscribeUnitEnrollmentService()
        {
            if (m_unitEnrollmentService != null)
            {
                // Removing the same handler method detaches the subscription made in
                // SubscribeUnitEnrollmentService.
                m_unitEnrollmentService.DiscoveredUnitsChanged -= OnUnitEnrollmentServiceDiscoveredUnitsChanged;
            }
        }

        /// <summary>
        /// RefreshNewEntityCount
        /// </summary>
        void RefreshNewEntityCount()
        {
            // The count stays 0 when there is no enrollment service.
            int newUnitCount = 0;

            if (m_unitEnrollmentService != null)
            {
                // Get a copy to avoid an 'Operation is not valid due to the current state of the object.'
                var units = new List<DiscoveredUnit>(m_unitEnrollmentService.DiscoveredUnits);
                // The loop reads the copy, not the service's live collection.
                foreach (DiscoveredUnit unit in units)
                {
                    // Only units whose UnitType is New are counted; for example, three discovered
                    // units with two marked New give 2.
                    if (unit.UnitType == UnitType.New)
                    {
                        newUnitCount++;
                    }
                }
            }

            // The count is assigned once after the loop, so bound views see a single update per
            // refresh.
            NewEntityCount = newUnitCount;
        }

        #endregion
    }
}
