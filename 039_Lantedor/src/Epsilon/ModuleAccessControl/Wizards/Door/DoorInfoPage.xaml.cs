/*
 * Wizard page for adding a door: it collects the two door side labels and lets the user pick an
 * access control unit and one of its interface modules. At construction the page resolves an
 * access manager id from a query for HIDVertX external systems, then sets up both combo entity
 * browsers to list entities under the AccessManager role. When the chosen unit changes, the page
 * re-resolves the access manager, clears the interface module, prefetches the unit's modules and
 * devices, and rebuilds the interface module tree with an exclusion list. Each combo browser
 * refresh can expand the access manager node and then the unit node. Text edits and selection
 * changes report the page identifier to the state machine, and IsStateValid checks the side labels
 * and sets the warning flags shown on the page.
 */
using Lantedor.Concurrency;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.EntityConfiguration.EntityManager;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Door
{
    public partial class DoorInfoPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        /// <summary>
        /// Null when the state machine passed to the constructor is not an
        /// AddEntityWizardStateMachine, so every notification below checks it before calling
        /// StateChanged.
        /// </summary>
        private readonly AddEntityWizardStateMachine m_oWSM;

        #region Dependency properties

        public static readonly DependencyProperty AccessManagerIdProperty = DependencyProperty.Register(
            "AccessManagerId",
            typeof(Guid),
            typeof(DoorInfoPage),
            new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Defaults to the localized text of the TID_IN token; the omega side defaults to the
        /// TID_OUT token.
        /// </summary>
        public static readonly DependencyProperty AlphaDoorSideProperty = DependencyProperty.Register(
            "AlphaDoorSide",
            typeof(string),
            typeof(DoorInfoPage),
            new PropertyMetadata(TLanguage.GetString((int)Sentinel.Resources.Tokens.TID.TID_IN)));

        /// <summary>
        /// Set by IsStateValid when either side label is blank after trimming.
        /// </summary>
        public static readonly DependencyProperty DoorNameEmptyWarningVisibleProperty = DependencyProperty.Register(
            "DoorNameEmptyWarningVisible",
            typeof(bool),
            typeof(DoorInfoPage),
            new PropertyMetadata(false));

        /// <summary>
        /// Set by IsStateValid when both side labels are filled but match when case is ignored.
        /// </summary>
        public static readonly DependencyProperty DoorNameWarningVisibleProperty = DependencyProperty.Register(
            "DoorNameWarningVisible",
            typeof(bool),
            typeof(DoorInfoPage),
            new PropertyMetadata(false));

        public static readonly DependencyProperty OmegaDoorSideProperty = DependencyProperty.Register(
            "OmegaDoorSide",
            typeof(string),
            typeof(DoorInfoPage),
            new PropertyMetadata(TLanguage.GetString((int)Sentinel.Resources.Tokens.TID.TID_OUT)));

        public static readonly DependencyProperty UnitGuidProperty = DependencyProperty.Register(
            "UnitGuid",
            typeof(Guid),
            typeof(DoorInfoPage),
            new PropertyMetadata(Guid.Empty));

        public static readonly DependencyProperty UnitNameProperty = DependencyProperty.Register(
            "UnitName",
            typeof(string),
            typeof(DoorInfoPage),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty InterfaceModuleGuidProperty = DependencyProperty.Register(
            "InterfaceModuleGuid",
            typeof(Guid),
            typeof(DoorInfoPage),
            new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Starts false and is set only in OnPreferredUnitChanged, from the newly chosen unit.
        /// </summary>
        public static readonly DependencyProperty InterfaceModuleComboBoxEnabledProperty = DependencyProperty.Register(
           "InterfaceModuleComboBoxEnabled",
           typeof(bool),
           typeof(DoorInfoPage),
           new PropertyMetadata(false));
        #endregion

        #region public properties
        public Guid AccessManagerId
        {
            get { return (Guid)GetValue(AccessManagerIdProperty); }
            set { SetValue(AccessManagerIdProperty, value); }
        }

        public string AlphaDoorSide
        {
            get { return (string)GetValue(AlphaDoorSideProperty); }
            set { SetValue(AlphaDoorSideProperty, value); }
        }

        public bool DoorNameEmptyWarningVisible
        {
            get { return (bool)GetValue(DoorNameEmptyWarningVisibleProperty); }
            set { SetValue(DoorNameEmptyWarningVisibleProperty, value); }
        }

        public bool DoorNameWarningVisible
        {
            get { return (bool)GetValue(DoorNameWarningVisibleProperty); }
            set { SetValue(DoorNameWarningVisibleProperty, value); }
        }

        /// <summary>
        /// Reading this property has side effects: every read rewrites both warning flags.
        /// </summary>
        public override bool IsStateValid
        {
            get
            {
                // Reads the text boxes directly, not the AlphaDoorSide and OmegaDoorSide
                // properties, and trims them, so a label made only of spaces counts as empty.
                string alphaSideText = m_doorSideAlphaTextBox.Text.Trim();
                string omegaSideText = m_doorSideOmegaTextBox.Text.Trim();

                bool retVal = !string.IsNullOrEmpty(alphaSideText);
                retVal = retVal && !string.IsNullOrEmpty(omegaSideText);

                DoorNameEmptyWarningVisible = !retVal;
                // Clears the duplicate warning first so that only the empty warning shows while a
                // label is blank.
                DoorNameWarningVisible = false;

                if (!retVal)
                    return false;

                // The comparison ignores case, so "In " and "in" trim to "In" and "in", compare
                // equal, show the duplicate warning and make the page invalid.
                retVal = retVal && (string.Compare(alphaSideText, omegaSideText, true) != 0);
                DoorNameWarningVisible = !retVal;

                return retVal;
            }
        }

        public string OmegaDoorSide
        {
            get { return (string)GetValue(OmegaDoorSideProperty); }
            set { SetValue(OmegaDoorSideProperty, value); }
        }

        public override string StepTitle
        {
            get
            {
                return TLanguage.GetString((int)Sentinel.Resources.Tokens.TID.TID_AccessPoint_Info);
            }
        }

        public Guid UnitGuid
        {
            get { return (Guid)GetValue(UnitGuidProperty); }
            set { SetValue(UnitGuidProperty, value); }
        }

        public Guid InterfaceModuleGuid
        {
            get { return (Guid)GetValue(InterfaceModuleGuidProperty); }
            set { SetValue(InterfaceModuleGuidProperty, value); }
        }

        public bool InterfaceModuleComboBoxEnabled
        {
            get { return (bool)GetValue(InterfaceModuleComboBoxEnabledProperty); }
            set { SetValue(InterfaceModuleComboBoxEnabledProperty, value); }
        }

        public string UnitName
        {
            get { return (string)GetValue(UnitNameProperty); }
            set { SetValue(UnitNameProperty, value); }
        }
        #endregion

        #region CTORs

        /// <summary>
        /// Initializes a new instance of the DoorInfoPage class.
        /// </summary>
        /// <param name="wizardStateMachine">The state machine.</param>
        /// <param name="backPage">The back page delegate.</param>
        /// <param name="nextPage">The next page delegate.</param>
        public DoorInfoPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();

            // Access manager first, because RefreshInterfaceModule and ExpandSelectedEntity read
            // AccessManagerId; if UnitGuid is still empty here and several HIDVertX systems exist,
            // the id stays empty.
            m_oWSM = wizardStateMachine as AddEntityWizardStateMachine;

            InitializeAccessManagerId();
            InitializeAccessControlUnitCB();
            InitializeInterfaces();
        }

        /// <summary>
        /// The unit browser lists and allows selecting only AccessControlUnit entities, limited to
        /// the AccessManager role when a provider exists, and is refreshed at once.
        /// </summary>
        private void InitializeAccessControlUnitCB()
        {
            m_unitComboEntityBrowser.Initialize(Workspace);
            m_unitComboEntityBrowser.SelectableEntityTypes.Clear();
            m_unitComboEntityBrowser.EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.AccessControlUnit, new byte[0]);
            m_unitComboEntityBrowser.SelectableEntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.AccessControlUnit);
            EntityBrowserProvider provider = m_unitComboEntityBrowser.Provider;
            if (provider != null)
            {
                provider.RoleTypes.Clear();
                provider.RoleTypes.Add(RoleGuids.AccessManager);
            }
            m_unitComboEntityBrowser.Refresh();
        }

        /// <summary>
        /// Units are added as displayable types so that interface modules appear under their unit,
        /// but only interface modules can be selected. This browser is not refreshed here;
        /// RefreshInterfaceModule does that once a unit is chosen.
        /// </summary>
        private void InitializeInterfaces()
        {
            m_interfaceModuleComboEntityBrowser.Initialize(Workspace);
            m_interfaceModuleComboEntityBrowser.SelectableEntityTypes.Clear();
            m_interfaceModuleComboEntityBrowser.EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.AccessControlUnit, new byte[0]);
            m_interfaceModuleComboEntityBrowser.EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.InterfaceModule, new byte[0]);
            m_interfaceModuleComboEntityBrowser.SelectableEntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.InterfaceModule);

            EntityBrowserProvider provider = m_interfaceModuleComboEntityBrowser.Provider;

            if (provider != null)
            {
                provider.RoleTypes.Clear();
                provider.RoleTypes.Add(RoleGuids.AccessManager);
            }
        }

        /// <summary>
        /// Rebuilds the interface module tree so that only the chosen unit's branch is shown. With
        /// no unit, nothing is excluded.
        /// </summary>
        private void RefreshInterfaceModule()
        {
            var excludedEntities = new List<Guid>();

            if (UnitGuid != Guid.Empty)
            {
                var role = Proxy.EntityManager.GetEntity<IBORole>(AccessManagerId);
                if (role != null)
                    excludedEntities = new List<Guid>(role.NetworkChildren.Except(new List<Guid>() { UnitGuid }));

                var roleGuids = Proxy.EntityManager.GetEntityList(EntityType.Role);

                // Keeps the current access manager out of the next step so that its own node stays
                // visible.
                if (roleGuids.Contains(AccessManagerId))
                    roleGuids.Remove(AccessManagerId);

                foreach (var guid in roleGuids)
                {
                    var accessManager = Proxy.EntityManager.GetEntity<IBORole>(guid);
                    // Every other role of the AccessManager type is excluded, which hides units
                    // under other managers.
                    if (accessManager != null && accessManager.RoleType == RoleGuids.AccessManager)
                        excludedEntities.Add(guid);
                }
            }
            m_interfaceModuleComboEntityBrowser.ExcludedEntities = excludedEntities;

            // Passes the current selection to the refresh; after a unit change it has just been
            // reset to Guid.Empty.
            m_interfaceModuleComboEntityBrowser.Refresh(InterfaceModuleGuid);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Runs only when the browser has no selection. It expands the access manager node
        /// asynchronously and then, in the interface module browser only, expands the chosen unit's
        /// nodes.
        /// </summary>
        private void ExpandSelectedEntity(ComboEntityBrowser comboEntityBrowser)
        {
            if (comboEntityBrowser.SelectedEntity != Guid.Empty)
                return;

            Action accessManagerExpandedCallback = new Action(() =>
            {
                // In the unit browser, only the access manager node is expanded.
                if (UnitGuid != Guid.Empty && comboEntityBrowser.Equals(m_interfaceModuleComboEntityBrowser))
                {
                    var unitInfo = comboEntityBrowser.GetItem(UnitGuid);

                    if (unitInfo != null && unitInfo.Count >= 1)
                    {
                        foreach (var item in unitInfo)
                        {
                            item.BeginExpand();
                        }
                    }
                }
            });

            if (AccessManagerId != Guid.Empty)
            {
                var Data = comboEntityBrowser.GetItem(AccessManagerId);

                // Expansion happens only when exactly one item matches the access manager id.
                if (Data != null && Data.Count == 1)
                {
                    BrowserItem accessMangerInfo = Data[0];

                    // The completion callback may run off the UI thread, so the action is
                    // marshalled through the Dispatcher when needed.
                    Callflow.BeginExecuteNow(accessMangerInfo.ExpandAsync(), (asyncResult) =>
                    {
                        Action action = () =>
                        {
                            if (accessMangerInfo.IsExpanded)
                            {
                                //The expaned state of access manager is set to true, we can now trigger the expending of the necessary components
                                accessManagerExpandedCallback.Invoke();
                            }
                        };
                        if (!Dispatcher.CheckAccess())
                            Dispatcher.BeginInvoke(action);
                        else
                            action.Invoke();
                    });
                }
            }
        }

        /// <summary>
        /// Takes the single HIDVertX external system as the access manager. With more than one, it
        /// uses the network parent of the selected unit. With none, a failed query, or no unit or
        /// unknown unit, it gets Guid.Empty. AccessManagerId is overwritten in every case.
        /// </summary>
        private void InitializeAccessManagerId()
        {
            Guid accessManagerGuid = Guid.Empty;

            ExternalSystemPageQuery query = new ExternalSystemPageQuery { ExternalSystemTypes = new List<ExternalSystemType> { ExternalSystemType.HIDVertX } };
            List<Guid> entities = new List<Guid>();
            SystemError error = null;
            int num = 0;
            if (Proxy.EntityManager.EntityQuery(query, ref entities, ref error, ref num))
            {
                if (entities.Count == 1)
                {
                    accessManagerGuid = entities[0];
                }
                else if (entities.Count > 1)
                {
                    if (UnitGuid != Guid.Empty)
                    {
                        var acu = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(UnitGuid);
                        if (acu != null)
                        {
                            accessManagerGuid = acu.NetworkParent;
                        }
                    }
                }
            }

            AccessManagerId = accessManagerGuid;
        }

        /// <summary>
        /// After a browser refresh, tries to expand the tree toward the current access manager and
        /// unit.
        /// </summary>
        private void OnComboEntityBrowserRefreshed(object sender, EventArgs e)
        {
            ExpandSelectedEntity((ComboEntityBrowser)sender);
        }

        /// <summary>
        /// Each edit of either side box reports the page identifier to the state machine.
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_oWSM != null)
                m_oWSM.StateChanged(Identifier);
        }

        /// <summary>
        /// The order matters: the access manager id is recomputed before RefreshInterfaceModule
        /// reads it, and the old module selection is cleared so that a module from the previous
        /// unit is not carried over.
        /// </summary>
        private void OnPreferredUnitChanged(object sender, EventArgs e)
        {
            InitializeAccessManagerId();
            InterfaceModuleGuid = Guid.Empty;
            var boNewAcu = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(UnitGuid);
#pragma warning disable CS0436 // Type conflicts with imported type
            // The unit's interface modules and devices are prefetched before the interface module
            // browser is rebuilt.
            if (boNewAcu != null)
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, boNewAcu.InterfaceModules.Concat(boNewAcu.Devices).ToList());
#pragma warning restore CS0436 // Type conflicts with imported type
            RefreshInterfaceModule();
            // With no resolvable unit, the interface module combo box is disabled.
            if (boNewAcu != null)
                InterfaceModuleComboBoxEnabled = IsInterfaceModuleComboBoxEnabled(boNewAcu);
            else
                InterfaceModuleComboBoxEnabled = false;

            if (m_oWSM != null)
                m_oWSM.StateChanged(this.Identifier);

        }

        /// <summary>
        /// Returns true only for a unit that has at least one interface module and whose type is
        /// one of the four listed; every other type, and a unit with no modules, gives false.
        /// </summary>
        private static bool IsInterfaceModuleComboBoxEnabled(IBOAccessControlUnit boAccessControlUnit)
        {
            if (boAccessControlUnit == null)
                return false;
            if (boAccessControlUnit.InterfaceModules.Count != 0)
            {
#pragma warning disable CS0436 // Type conflicts with imported type
                switch (boAccessControlUnit.AccessControlUnitType)
                {
                    case Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType.HIDVertX:
                    case Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType.Synergis:
                    case Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType.HIDEdgeEher400:
                    case Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType.HIDEdgeEher600:
                        return true;
                    default:
                        return false;
                }
#pragma warning restore CS0436 // Type conflicts with imported type

            }
            return false;
        }

        /// <summary>
        /// Choosing an interface module only notifies the state machine; it does not affect
        /// IsStateValid.
        /// </summary>
        private void OnPreferredInterfaceModuleChanged(object sender, EventArgs e)
        {
            if (m_oWSM != null)
                m_oWSM.StateChanged(this.Identifier);
        }
        #endregion
    }
}
