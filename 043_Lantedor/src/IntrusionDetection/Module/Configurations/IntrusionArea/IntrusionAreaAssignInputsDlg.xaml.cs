/*
 * Shows a dialog where the user picks an intrusion input from a list of device GUIDs that the
 * caller supplies. The constructor sets up the workspace and the XAML controls, then configures
 * the combo entity browser. The browser shows only intrusion devices of the input subtype, limited
 * to the supplied entities, with search turned off. The chosen input is exposed through the Input
 * dependency property, and the caller learns whether to read it from the dialog result that the OK
 * and Cancel handlers leave behind.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleIntrusionDetection.EntityBrowser.Providers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Controls;
using Lantedor.Sentinel.Common.DataSet.FilterQueryContainer;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Windows.Controls.EntityBrowser;
using Lantedor.Synergis.Common.DataSet.SpecializedField;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Devices.Controller.BadgeReaders.Events;

namespace Lantedor.IntrusionDetection.Module.Configurations.IntrusionArea
{
    /// <summary>
    /// Interaction logic for IntrusionAreaAssignInputsDlg.xaml
    /// </summary>
    public partial class IntrusionAreaAssignInputsDlg : WorkspaceWindow
    {
        /// <summary>
        /// Checked Intrusion Input
        /// </summary>
        public Guid Input
        {
            get { return (Guid)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register("Input", typeof(Guid), typeof(IntrusionAreaAssignInputsDlg), new PropertyMetadata(new Guid()));

        /// <summary>
        /// Initialize the Combo Box
        /// </summary>
        private void InitializeComboBrowser(List<Guid> entities)
        {
            this.m_inputsComboEntityBrowser.ViewType = typeof(EntityBrowserSpecificEntityFlatView);
            this.m_inputsComboEntityBrowser.Initialize(this.Workspace);
            // All three filter collections are emptied first, so any defaults on the browser are
            // dropped and only the intrusion input type added below stays selectable.
            this.m_inputsComboEntityBrowser.SelectableEntityTypes.Clear();
            this.m_inputsComboEntityBrowser.SelectableEntitySubTypes.Clear();
            ((ICollection<EntityType>)this.m_inputsComboEntityBrowser.EntityTypes).Clear();
            this.m_inputsComboEntityBrowser.SelectableEntityTypes.Add(EntityType.IntrusionDevice);
            this.m_inputsComboEntityBrowser.SelectableEntitySubTypes.Add((byte)DeviceType.IntrusionInput);
            // EntityTypes pairs each entity type with its allowed subtypes, so this entry limits
            // intrusion devices to the input subtype.
            this.m_inputsComboEntityBrowser.EntityTypes.Add(EntityType.IntrusionDevice, new byte[] { (byte)DeviceType.IntrusionInput });
            this.m_inputsComboEntityBrowser.IsSearchAllowed = false;
            
            // The provider is only limited to the given entities when it is the flat view; if the
            // cast yields null, the browser lists every matching input instead.
            EntityBrowserSpecificEntityFlatView provider = this.m_inputsComboEntityBrowser.Provider as EntityBrowserSpecificEntityFlatView;
            if (provider != null)
            {
                provider.IncludedEntities = entities;
            }
            // Refresh runs last so the list reflects the filters and included entities set above.
            this.m_inputsComboEntityBrowser.Refresh();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntrusionAreaAssignInputsDlg"/> class.
        /// </summary>
        /// <param name="workspace">The workspace requesting this dialog box</param>
        public IntrusionAreaAssignInputsDlg(IWorkspace workspace, List<Guid> entitiesToList)
        {
            // A null workspace throws before any window or control setup happens.
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }
            this.Initialize(workspace);
            this.InitializeComponent();
            // This call uses the browser control that InitializeComponent creates, so it has to
            // come after that call.
            InitializeComboBrowser(entitiesToList);
        }

        /// <summary>
        /// Sets the dialog result to false and closes the dialog
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so ShowDialog returns false to the caller.
            e.Handled = true;
            this.Close();
        }

        /// <summary>
        /// Set the dialog result to true and closes the dialog.
        /// </summary>
        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            // A true result tells the caller that the Input value is the user's confirmed choice.
            this.DialogResult = true;
            e.Handled = true;
            this.Close();
        }
    }
}
