namespace Lantedor.VideoSurveillance.Module.Granting
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.VideoSurveillance.Windows.Controls;

    /// <summary>
    /// Interaction logic for GrantVideoPermissionDetailsDlg.xaml
    /// </summary>
    public partial class GrantVideoPermissionDetailsDlg : WorkspaceWindow
    {
        /// <summary>
        /// Gets or sets the data about the permission granting progress.
        /// </summary>
        public PermissionGrantingData PermissionGrantingData
        {
            get { return (PermissionGrantingData)GetValue(PermissionGrantingDataProperty); }
            set { SetValue(PermissionGrantingDataProperty, value); }
        }

        /// <summary>
        /// The <see cref="PermissionGrantingDataProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PermissionGrantingDataProperty =
            DependencyProperty.Register(nameof(PermissionGrantingData), typeof(PermissionGrantingData), typeof(GrantVideoPermissionDetailsDlg), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="GrantVideoPermissionDetailsDlg"/> class.
        /// </summary>
        public GrantVideoPermissionDetailsDlg()
        {
            InitializeComponent();
        }

        #region Event Handlers
        /// <summary>
        /// Called when the button Cancel All is clicked.
        /// </summary>
        private void OnButtonCancelAllClicked(object sender, RoutedEventArgs e)
        {
            // PermissionGrantingData is only set by Initialize, so clicking before Initialize
            // throws a NullReferenceException here.
            this.PermissionGrantingData.Cancel();
        }

        /// <summary>
        /// Called when the button Cancel is clicked.
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            // The list view allows extended selection, so several items may be cancelled at once;
            // an empty selection passes an empty list.
            var grantList = new List<GrantingDetailsItem>();
            foreach (object item in m_lvItems.SelectedItems)
            {
                // A selected object that is not a GrantingDetailsItem is added as null.
                grantList.Add(item as GrantingDetailsItem);
            }

            this.PermissionGrantingData.Cancel(grantList);
        }

        /// <summary>
        /// Called when the button Close is clicked.
        /// </summary>
        private void OnButtonCloseClicked(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been shown with ShowDialog; Close
            // alone would leave the result unset.
            this.DialogResult = true;
            this.Close();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes this instance with the specified workspace and permission.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="permissionGrantingData">The data about the permission granting progress.</param>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, PermissionGrantingData permissionGrantingData)
        {
            base.Initialize(workspace);

            this.InitializeConverters();

            // Assigned after the converters are initialized so bindings that react to this
            // property already find them set up.
            this.PermissionGrantingData = permissionGrantingData;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes the converters.
        /// </summary>
        private void InitializeConverters()
        {
            // Runs after base.Initialize so this.Workspace is set; converters missing from
            // Resources are skipped rather than failing.
            var entityToIconConverter = this.Resources["EntityToIconConverter"] as EntityToIconConverter;
            entityToIconConverter?.Initialize(this.Workspace);

            var entityToNameConverter = this.Resources["EntityToNameConverter"] as EntityToNameConverter;
            entityToNameConverter?.Initialize(this.Workspace);

            var timeConverter = this.Resources["VideoTimeToStringConverter"] as VideoTimeToStringConverter;
            if (timeConverter != null)
            {
                // The converter resolves the time zone through this service; it is set here
                // because XAML resources are created before the workspace is known.
                timeConverter.TimeZoneService = this.Workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService>();
            }
        }
        #endregion
    }
}
