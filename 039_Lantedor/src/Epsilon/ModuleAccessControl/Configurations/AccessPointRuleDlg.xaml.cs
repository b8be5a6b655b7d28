/*
 * Modal dialog that lets the user pick a cardholder or cardholder group and a schedule for an
 * AccessRuleItem, either creating a new item or editing one passed in. Initialize must be called
 * after construction. It stores the workspace and configures both entity combos. When a rule is
 * given, it also preloads that rule's selections and may lock the dialog read-only. Each change to
 * SelectedCardholder or SelectedSchedule reruns Validate, which sets IsValid. Saving writes the
 * selections into the item, raises EntityCreated for a new item or EntityModified for an existing
 * one, then closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Lantedor.Themes;
using Lantedor.Windows.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Epsilon.ModuleAccessControl.Properties;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using static Lantedor.Synergis.Common.Guids;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Interaction logic for AccessPointRuleDlg.xaml
    /// </summary>
    public partial class AccessPointRuleDlg : ModalPopup
    {
        #region Events Declaration

        /// <summary>
        /// Occurs when the entity is created.
        /// </summary>
        public event EventHandler<EventArgs<AccessRuleItem>> EntityCreated;

        /// <summary>
        /// Occurs when the entity is modified.
        /// </summary>
        public event EventHandler<EventArgs<AccessRuleItem>> EntityModified;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Action text
        /// </summary>
        public static readonly DependencyProperty ActionTextProperty =
            DependencyProperty.Register("ActionText", typeof(string), typeof(AccessPointRuleDlg),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Is valid
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(AccessPointRuleDlg),
                new PropertyMetadata(false));

        /// <summary>
        /// Selected cardholder
        /// </summary>
        public static readonly DependencyProperty SelectedCardholderProperty =
            DependencyProperty.Register("SelectedCardholder", typeof(Guid), typeof(AccessPointRuleDlg),
                new PropertyMetadata(Guid.Empty, OnSelectionPropertyChanged));

        public string ActionText
        {
            get { return (string)GetValue(ActionTextProperty); }
            set { SetValue(ActionTextProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public Guid SelectedCardholder
        {
            get { return (Guid)GetValue(SelectedCardholderProperty); }
            set { SetValue(SelectedCardholderProperty, value); }
        }

        /// <summary>
        /// Selected schedule
        /// </summary>
        public static readonly DependencyProperty SelectedScheduleProperty =
            DependencyProperty.Register("SelectedSchedule", typeof(Guid), typeof(AccessPointRuleDlg),
                new PropertyMetadata(Guid.Empty, OnSelectionPropertyChanged));

        public Guid SelectedSchedule
        {
            get { return (Guid)GetValue(SelectedScheduleProperty); }
            set { SetValue(SelectedScheduleProperty, value); }
        }

        #endregion

        /// <summary>
        /// Item being edited. It is null in add mode until Save creates one.
        /// </summary>
        private AccessRuleItem m_rule;
        /// <summary>
        /// Set by Initialize. Save needs it and its Proxy to look up the selected cardholder
        /// entity.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessPointRuleDlg"/> class.
        /// </summary>
        public AccessPointRuleDlg()
        {
            InitializeComponent();
            // Label for add mode. Initialize replaces it when an existing rule is passed.
            ActionText = TLanguage.GetString(1447); // Add
        }

        /// <summary>
        /// Shared change callback for both selection properties, so picking either value
        /// revalidates the dialog.
        /// </summary>
        private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as AccessPointRuleDlg;
            if (ctl != null)
            {
                ctl.OnSelectionChanged();
            }
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnButtonSaveClick(object sender, RoutedEventArgs e)
        {
            // Recomputes IsValid from the current selections and read-only state before saving. An
            // invalid state leaves the dialog open.
            Validate();

            if (!IsValid)
            {
                return;
            }

            // Without a workspace or proxy, nothing is written and no event fires, but the dialog
            // still closes.
            if ((m_workspace != null) && (m_workspace.Proxy != null))
            {
                // The created flag decides which event is raised below: EntityCreated for a fresh
                // item, EntityModified when Initialize supplied one.
                var created = false;
                if (m_rule == null)
                {
                    m_rule = new AccessRuleItem();
                    created = true;
                }

                // Resolves the selected Guid to an entity so both its Guid and its display name
                // can be copied. If the lookup returns null, the item's cardholder fields keep
                // their previous values.
                var cardholder = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(SelectedCardholder);
                if (cardholder != null)
                {
                    m_rule.Cardholder = cardholder.EntityGuid;
                    m_rule.CardholderName = cardholder.Name;
                }

                // The schedule is copied as the raw Guid, with no entity lookup.
                m_rule.Schedule = SelectedSchedule;

                if (created)
                {
                    if (EntityCreated != null)
                    {
                        EntityCreated(this, new EventArgs<AccessRuleItem>(m_rule));
                    }
                }
                else
                {
                    if (EntityModified != null)
                    {
                        EntityModified(this, new EventArgs<AccessRuleItem>(m_rule));
                    }
                }
            }

            Close();
        }

        private void OnSelectionChanged()
        {
            Validate();
        }

        public void Initialize(IWorkspace workspace, AccessRuleItem rule)
        {
            base.Initialize(workspace);
            m_workspace = workspace;
            InitializeBrowsers();

            m_rule = rule;

            if (m_rule != null)
            {
                ActionText = TLanguage.GetString(2258); //Modify
                // These setters fire OnSelectionPropertyChanged, so validation runs before the
                // read-only check below.
                SelectedCardholder = m_rule.Cardholder;
                SelectedSchedule = m_rule.Schedule;

                if (workspace != null)
                {
                    if (workspace.Proxy != null)
                    {
                        // Users without Modify access on this rule get a read-only dialog.
                        // Validate then always reports it invalid, so Save does nothing.
                        if (!workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Modify, rule.EntityGuid))
                        {
                            ControlBehavior.SetIsReadOnly(this, true);
                        }
                    }
                }
            }

            // This final validation covers add mode, where no selection setter ran. It also picks
            // up the read-only flag set just above.
            Validate();
        }

        private void InitializeBrowsers()
        {
            InitializeCardholderBrowser();
            InitializeScheduleBrowser();
        }

        private void InitializeCardholderBrowser()
        {
            // Clearing the type lists before adding makes them hold exactly these types, whatever
            // they held before. Both cardholders and cardholder groups are listed and selectable.
            // Refresh runs last so the browser loads with the final settings.
            m_cboCardholder.Initialize(m_workspace);
            m_cboCardholder.ClearFilter();

            m_cboCardholder.EntityTypes.Clear();
            m_cboCardholder.SelectableEntityTypes.Clear();

            m_cboCardholder.EntityTypes.Add(EntityType.Cardholder);
            m_cboCardholder.EntityTypes.Add(EntityType.CardholderGroup);

            m_cboCardholder.SelectableEntityTypes.Add(EntityType.Cardholder);
            m_cboCardholder.SelectableEntityTypes.Add(EntityType.CardholderGroup);
            m_cboCardholder.AutoDetermineMode();
            m_cboCardholder.CanConfigure = true;
            m_cboCardholder.Refresh();
        }

        private void InitializeScheduleBrowser()
        {
            // Same setup as the cardholder browser, restricted to Schedule entities.
            m_cboSchedule.Initialize(m_workspace);
            m_cboSchedule.ClearFilter();

            m_cboSchedule.EntityTypes.Clear();
            m_cboSchedule.SelectableEntityTypes.Clear();

            m_cboSchedule.EntityTypes.Add(EntityType.Schedule);
            m_cboSchedule.SelectableEntityTypes.Add(EntityType.Schedule);
            m_cboSchedule.AutoDetermineMode();
            m_cboSchedule.CanConfigure = true;
            m_cboSchedule.Refresh();
        }

        private void Validate()
        {
            // Example: a cardholder chosen but SelectedSchedule still Guid.Empty gives false. Both
            // chosen on an editable dialog gives true.
            IsValid = (SelectedCardholder != Guid.Empty) && (SelectedSchedule != Guid.Empty)
                      && !ControlBehavior.GetIsReadOnly(this);
        }

    }
}
