using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Interaction logic for DeviceConnectionCtl.xaml
    /// </summary>
    public partial class DeviceConnectionCtl : UserControl, IDisposable
    {
        /// <summary>
        /// Using DependencyProperty as the backing store for AccessManagerId.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty AccessManagerIdProperty = DependencyProperty.Register("AccessManagerId", typeof(Guid), typeof(DeviceConnectionCtl), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Using DependencyProperty as the backing store for DeviceConnection.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty DeviceConnectionProperty = DependencyProperty.Register("DeviceConnection", typeof(DeviceConnection), typeof(DeviceConnectionCtl), new PropertyMetadata(null));

        /// <summary>
        /// Using DependencyProperty as the backing store for PreferredInterfaceModule.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PreferredInterfaceModuleProperty = DependencyProperty.Register("PreferredInterfaceModule", typeof(Guid), typeof(DeviceConnectionCtl), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Using DependencyProperty as the backing store for PreferredUnit.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PreferredUnitProperty = DependencyProperty.Register("PreferredUnit", typeof(Guid), typeof(DeviceConnectionCtl), new PropertyMetadata(Guid.Empty));

        private readonly DeviceConnectionItemsCtl m_itemsContainer;

        /// <summary>
        /// Gets or sets the access manager id.
        /// </summary>
        public Guid AccessManagerId
        {
            get => (Guid)GetValue(AccessManagerIdProperty);
            set => SetValue(AccessManagerIdProperty, value);
        }

        /// <summary>
        /// Gets or sets the device connection.
        /// </summary>
        public DeviceConnection DeviceConnection
        {
            get => (DeviceConnection)GetValue(DeviceConnectionProperty);
            set => SetValue(DeviceConnectionProperty, value);
        }

        /// <summary>
        /// Gets or sets the preferred interface module id.
        /// </summary>
        public Guid PreferredInterfaceModule
        {
            get => (Guid)GetValue(PreferredInterfaceModuleProperty);
            set => SetValue(PreferredInterfaceModuleProperty, value);
        }

        /// <summary>
        /// Gets or sets the preferred unit id.
        /// </summary>
        public Guid PreferredUnit
        {
            get => (Guid)GetValue(PreferredUnitProperty);
            set => SetValue(PreferredUnitProperty, value);
        }

        /// <summary>
        /// Occurs when [remove].
        /// </summary>
        public event EventHandler Remove;

        /// <summary>
        /// Occurs when [selection changed].
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnectionCtl" /> class.
        /// </summary>
        /// <param name="itemsContainer">The items container.</param>
        public DeviceConnectionCtl(DeviceConnectionItemsCtl itemsContainer)
        {
            // Handlers are attached after InitializeComponent because m_ceBrowser does not exist
            // before it runs.
            InitializeComponent();

            m_itemsContainer = itemsContainer;
            DataContextChanged += OnDataContextChanged;
            m_ceBrowser.SelectedDeviceChanged += OnSelectedDeviceChanged;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // m_ceBrowser doubles as the disposed flag: it is nulled below, so repeated calls
                // do nothing.
                if (m_ceBrowser != null)
                {
                    DataContextChanged -= OnDataContextChanged;
                    m_ceBrowser.SelectedDeviceChanged -= OnSelectedDeviceChanged;
                    m_ceBrowser.Dispose();
                    m_ceBrowser = null;
                    // Clearing both events drops any subscribers, so a disposed row can no longer
                    // raise Remove or SelectionChanged.
                    Remove = SelectionChanged = null;
                }
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The row does not remove itself; it only raises Remove for the owner to act on.
        /// </summary>
        private void OnButtonRemoveClick(object sender, RoutedEventArgs e)
        {
            Remove?.Invoke(this, e);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context that is not a DeviceConnection is ignored, and the previous
            // DeviceConnection stays bound.
            if (DataContext is DeviceConnection connection)
            {
                connection.Control = this;
                // The container is told about the item only once the row has a DeviceConnection as
                // its data context; each later change of data context to a connection reports it
                // again.
                m_itemsContainer.OnItemInserted(connection);
                DeviceConnection = connection;
            }
        }

        private void OnSelectedDeviceChanged(object sender, EventArgs e)
        {
            try
            {
                // The handler is detached while subscribers run, so a change they make to the
                // combo does not re-enter this method; finally always reattaches it, even if a
                // subscriber throws.
                m_ceBrowser.SelectedDeviceChanged -= OnSelectedDeviceChanged;

                var selectionChanged = SelectionChanged;
                // Nothing is raised when no one subscribes or when the sender is not the device
                // combo.
                if (sender is UnitInterfaceModuleDeviceCombo control && selectionChanged != null)
                {
                    // Picking the device the row started with passes null arguments, telling
                    // subscribers the row is back to its unchanged state rather than newly edited.
                    if (DeviceConnection.InitialSelection == control.SelectedDevice)
                    {
                        e = null; // revert selection to virgin
                    }

                    selectionChanged(sender, e);
                }
            }
            finally
            {
                m_ceBrowser.SelectedDeviceChanged += OnSelectedDeviceChanged;
            }
        }
    }
}
