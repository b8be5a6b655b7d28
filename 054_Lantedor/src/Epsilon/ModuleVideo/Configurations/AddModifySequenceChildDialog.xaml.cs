using System;
using System.Windows;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Interaction logic for AddModifySequenceChildDialog.xaml
    /// </summary>
    public partial class AddModifySequenceChildDialog : WorkspaceWindow
    {
        /// <summary>
        /// Identifies the <see cref = "DwellTime" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty DwellTimeProperty = DependencyProperty.Register("DwellTime", typeof(int), typeof(AddModifySequenceChildDialog), new PropertyMetadata(3));

        /// <summary>
        /// Identifies the <see cref = "Command" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(PatternPresetCommand), typeof(AddModifySequenceChildDialog), new PropertyMetadata(PatternPresetCommand.GoPresetNumber));

        /// <summary>
        /// Identifies the <see cref = "CommandNumber" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandNumberProperty = DependencyProperty.Register("CommandNumber", typeof(int), typeof(AddModifySequenceChildDialog), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref = "Auxiliary" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AuxiliaryProperty = DependencyProperty.Register("Auxiliary", typeof(AuxiliaryCommand), typeof(AddModifySequenceChildDialog), new PropertyMetadata(AuxiliaryCommand.Off));

        /// <summary>
        /// Identifies the <see cref = "AuxiliaryNumber" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AuxiliaryNumberProperty = DependencyProperty.Register("AuxiliaryNumber", typeof(int), typeof(AddModifySequenceChildDialog), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref = "IsPtzCamera" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPtzCameraProperty = DependencyProperty.Register("IsPtzCamera", typeof(bool), typeof(AddModifySequenceChildDialog), new PropertyMetadata(false));

        /// <summary>
        /// A Keyboard shortcut to save the dialog.
        /// </summary>
        public static RoutedCommand Save = new RoutedCommand("Save", typeof(AddModifySequenceChildDialog));

        /// <summary>
        /// Gets or sets the dwell time.
        /// </summary>
        /// <value>The dwell time.</value>
        public int DwellTime
        {
            get => (int)GetValue(DwellTimeProperty);
            set => SetValue(DwellTimeProperty, value);
        }

        /// <summary>
        /// Gets or sets the command type.
        /// </summary>
        /// <value>The command type.</value>
        public PatternPresetCommand Command
        {
            get => (PatternPresetCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the command number.
        /// </summary>
        /// <value>The command number.</value>
        public int CommandNumber
        {
            get => (int)GetValue(CommandNumberProperty);
            set => SetValue(CommandNumberProperty, value);
        }

        /// <summary>
        /// Gets or sets the auxiliary command type.
        /// </summary>
        /// <value>The auxiliary command type.</value>
        public AuxiliaryCommand Auxiliary
        {
            get => (AuxiliaryCommand)GetValue(AuxiliaryProperty);
            set => SetValue(AuxiliaryProperty, value);
        }

        /// <summary>
        /// Gets or sets the auxiliary command number.
        /// </summary>
        /// <value>The auxiliary command number.</value>
        public int AuxiliaryNumber
        {
            get => (int)GetValue(AuxiliaryNumberProperty);
            set => SetValue(AuxiliaryNumberProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a PTZ camera type.
        /// </summary>
        /// <value><c>true</c> if this instance is a PTZ camera type; otherwise, <c>false</c>.</value>
        public bool IsPtzCamera
        {
            get => (bool)GetValue(IsPtzCameraProperty);
            set => SetValue(IsPtzCameraProperty, value);
        }

        /// <summary>
        /// Gets or sets the sequence child data.
        /// </summary>
        /// <value>The sequence child data.</value>
        public ISequenceChild SequenceChildData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref = "AddModifySequenceChildDialog" /> class.
        /// </summary>
        public AddModifySequenceChildDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name = "disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The entity browser is disposed only on the managed path; the base class then
            // releases its own resources.
            if (disposing)
            {
                m_comboEntityBrowser.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the browser selection changed.
        /// </summary>
        /// <param name = "sender">The sender.</param>
        /// <param name = "e">The <see cref = "EventArgs" /> instance containing the event data.</param>
        private void OnBrowserSelectionChanged(object sender, EventArgs e)
        {
            // Cleared first so a deselected or unresolved camera never keeps the PTZ flag of the
            // previous selection.
            IsPtzCamera = false;
            var camGuid = m_comboEntityBrowser.SelectedEntity;
            if (camGuid != Guid.Empty)
            {
                // The entity manager may return null for a GUID it cannot resolve; the PTZ flag
                // then stays false.
                IBOCamera selectedEntity = Proxy.EntityManager.GetEntity<IBOCamera>(camGuid);
                if (selectedEntity != null)
                {
                    IsPtzCamera = selectedEntity.IsPtz;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the m_buttonCancel control.
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The <see cref = "RoutedEventArgs" /> instance containing the event data.</param>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller that SequenceChildData was not set by this dialog.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Handles the CanExecute of the OnCommandSave control.
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The <see cref = "CanExecuteRoutedEventArgs" /> instance containing the event data.</param>
        private void OnCommandSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before the window is loaded the browser may not be ready, so CanExecute keeps its
            // default of false until then.
            if (IsLoaded)
            {
                // Save is enabled only once a camera is chosen; an empty GUID means no selection.
                e.CanExecute = m_comboEntityBrowser.SelectedEntity != Guid.Empty;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the OnCommandSave control.
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The <see cref = "ExecutedRoutedEventArgs" /> instance containing the event data.</param>
        private void OnCommandSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A new SequenceChild is built on every save, even when editing, so the caller
            // receives a fresh object rather than a change to the one passed in.
            SequenceChildData = new SequenceChild(m_comboEntityBrowser.SelectedEntity, DwellTime, Command, Auxiliary, CommandNumber, AuxiliaryNumber);
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name = "workspace">The workspace.</param>
        /// <param name="child">The sequence child to edit.</param>
        public void Initialize(IWorkspace workspace, ISequenceChild child)
        {
            base.Initialize(workspace);

            // The browser must be initialized with the workspace before its view type and entity
            // filters are set and it is refreshed.
            m_comboEntityBrowser.Initialize(workspace);
            m_comboEntityBrowser.ViewType = typeof(EntityBrowserLogicalView);
            m_comboEntityBrowser.EntityTypes.Clear();
            // The first call registers cameras with an empty byte array; the second, after the
            // type is made selectable, registers cameras again with a byte list whose values are
            // not explained here.
            m_comboEntityBrowser.EntityTypes.Add(EntityType.Camera, Array.Empty<byte>());
            m_comboEntityBrowser.SelectableEntityTypes.Add(EntityType.Camera);
            m_comboEntityBrowser.EntityTypes.Add(EntityType.Camera, new byte[] { 0, 1, 2, 3, 6 });
            // Refresh runs after the filters are in place so the list shows only cameras.
            m_comboEntityBrowser.Refresh();

            if (child != null)
            {
                // Selecting the entity raises the selection handler, which recomputes IsPtzCamera
                // for the edited camera.
                m_comboEntityBrowser.SelectEntity(child.Entity);

                // Without an existing child these keep their registered defaults: a dwell of 3,
                // GoPresetNumber, auxiliary Off and zero for both numbers.
                DwellTime = child.Dwell;
                Command = child.Command;
                Auxiliary = child.Auxiliary;
                CommandNumber = child.CommandNumber;
                AuxiliaryNumber = child.AuxiliaryNumber;
            }
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public override void Initialize(IWorkspace workspace)
        {
            // Opening for a new child: no entity is preselected and every field keeps its default.
            Initialize(workspace, null);
        }
    }
}
