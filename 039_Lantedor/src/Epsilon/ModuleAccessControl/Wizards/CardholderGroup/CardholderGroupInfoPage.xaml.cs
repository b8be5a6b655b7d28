/*
 * Collects the name, description and owner of a new entity: a combo of cardholder groups and
 * partitions for the owner, plus an optional partition selector. The constructor requires an
 * AddEntityWizardStateMachine, reads the Add privilege for the entity type and sets up both
 * controls. BeforeShowing calls SetOwner, which preselects partition and owner from the state
 * machine and then sets m_isOwnerInitialized. Only after that do owner changes push
 * DesiredPartitions back to the state machine. IsStateValid and the string indexer check the name,
 * and changes are reported through RaiseStateChanged or the state machine's StateChanged.
 */
#pragma warning disable CS1591 // XML documentation
namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.CardholderGroup
{
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Wizards;
    using Lantedor.Platform.Windows.Controls.Wizards.Pages;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Windows.Controls.Wizards;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    public partial class CardholderGroupInfoPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        #region Dependency Properties

        public static readonly DependencyProperty DescriptionVisibilityProperty = DependencyProperty.Register("DescriptionVisibility", typeof(Visibility), typeof(CardholderGroupInfoPage), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty EntityDescriptionProperty = DependencyProperty.Register("EntityDescription", typeof(string), typeof(CardholderGroupInfoPage), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty EntityNameProperty = DependencyProperty.Register("EntityName", typeof(string), typeof(CardholderGroupInfoPage), new PropertyMetadata(String.Empty));

        /// <summary>
        /// Read-only property: outside code can read it, but only this class can set it, through
        /// the key.
        /// </summary>
        private static readonly DependencyPropertyKey EnableIMEPropertyKey =
            DependencyProperty.RegisterReadOnly("EnableIME", typeof(bool), typeof(CardholderGroupInfoPage), new PropertyMetadata(true));

        /// <summary>
        /// Guid.Empty means no owner was chosen, and the state machine then falls back to
        /// ParentPartition.
        /// </summary>
        public static readonly DependencyProperty SpecificParentProperty = DependencyProperty.Register("SpecificParent", typeof(Guid), typeof(CardholderGroupInfoPage), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Defaults to false; the state machine's AddToPartition uses it to choose between the
        /// desired-partition list and this page's selector.
        /// </summary>
        public static readonly DependencyProperty ShowOwnerPartitionProperty = DependencyProperty.Register("ShowOwnerPartition", typeof(bool), typeof(CardholderGroupInfoPage), new PropertyMetadata(false));

        #endregion

        #region Variables

        private readonly EntityType m_entityType;

        private readonly AddEntityWizardStateMachine m_oWSM;

        /// <summary>
        /// False until SetOwner finishes, so selections made during setup do not overwrite the
        /// state machine's DesiredPartitions.
        /// </summary>
        private bool m_isOwnerInitialized;

        #endregion

        #region Properties

        public Visibility DescriptionVisibility
        {
            get { return (Visibility)GetValue(DescriptionVisibilityProperty); }
            set { SetValue(DescriptionVisibilityProperty, value); }
        }

        public bool EnableIME
        {
            get { return (bool)GetValue(EnableIMEPropertyKey.DependencyProperty); }
            private set { SetValue(EnableIMEPropertyKey, value); }
        }

        public string EntityDescription
        {
            get { return (string)GetValue(EntityDescriptionProperty); }
            set { SetValue(EntityDescriptionProperty, value); }
        }

        public string EntityName
        {
            get { return (string)GetValue(EntityNameProperty); }
            set { SetValue(EntityNameProperty, value); }
        }

        /// <summary>
        /// Always null, so no error is reported for the object as a whole; per-property errors come
        /// from the indexer.
        /// </summary>
        public string Error => null;

        public Guid SpecificParent
        {
            get { return (Guid)GetValue(SpecificParentProperty); }
            set { SetValue(SpecificParentProperty, value); }
        }

        public override bool IsStateValid
        {
            get
            {
                // After Dispose clears the partition control, the page reports itself invalid.
                if (m_partitionControl is null)
                {
                    return false;
                }

                var bValidCharacters = true;
                // A name of only spaces, such as "   ", trims to length 0 and is invalid.
                var bEmptyName = EntityName.Trim().Length == 0;
                var bValidPartition = !ShowOwnerPartition || m_partitionControl.IsStateValid;
                if (m_entityType == EntityType.User)
                {
                    bValidCharacters = EntityName.IndexOfAny(GlobalDefinitions.InvalidUserNameCharacters) == -1;
                }
                // The non-short-circuit operators evaluate all three flags; the character check
                // applies only to User entities, and the partition check only while the selector
                // is shown.
                return !bEmptyName & bValidCharacters & bValidPartition;
            }
        }

        public bool ShowOwnerPartition
        {
            get { return (bool)GetValue(ShowOwnerPartitionProperty); }
            set { SetValue(ShowOwnerPartitionProperty, value); }
        }

        public override string StepTitle => TLanguage.GetString(506);

        public string this[string propertyName]
        {
            get
            {
                // Text is returned only for EntityName, for a User entity, when the name contains
                // a forbidden character; every other case yields null.
                if (propertyName == EntityNameProperty.Name && !String.IsNullOrEmpty(EntityName) && m_entityType == EntityType.User && EntityName.IndexOfAny(GlobalDefinitions.InvalidUserNameCharacters) != -1)
                {
                    // Each forbidden character is followed by a space, so two characters x and y
                    // give "x y ".
                    var invalidCharacters = new StringBuilder();
                    foreach (var character in GlobalDefinitions.InvalidUserNameCharacters)
                    {
                        invalidCharacters.Append(character);
                        invalidCharacters.Append(" ");
                    }
                    return String.Format(TLanguage.GetString(7670), invalidCharacters);
                }
                return null;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null state machine, which the main constructor rejects with ArgumentException
        /// after InitializeComponent.
        /// </summary>
        public CardholderGroupInfoPage() : this(null, EntityType.Unknown, null, null)
        {
        }

        /// <summary>
        /// Filled through the out argument in the constructor before InitializePartitionSelector
        /// passes it to the partition control.
        /// </summary>
        private readonly Guid m_requiredPrivilege = Guid.Empty;

        public CardholderGroupInfoPage(WizardStateMachine wizardStateMachine, EntityType entityType, GetPageDelegate oBackPage, GetPageDelegate oNextPage) : base(wizardStateMachine, oBackPage, oNextPage)
        {
            m_entityType = entityType;
            // Must run before the named controls m_partitionControl and m_comboParents are used
            // below.
            InitializeComponent();

            m_oWSM = wizardStateMachine as AddEntityWizardStateMachine;
            if (m_oWSM is null)
            {
                throw new ArgumentException();
            }

            EnableIME = m_oWSM.EnableIME;
            // The description is hidden only for Tenant entities.
            DescriptionVisibility = (m_entityType == EntityType.Tenant) ? Visibility.Collapsed : Visibility.Visible;

            // Get the required access level.
            _ = m_oWSM.Workspace.Privileges.GetAccessLevelOnEntityType(EntityAccessLevel.Add, entityType, out m_requiredPrivilege);

            InitializePartitionSelector(entityType);

            // The owner combo lists cardholder groups and partitions, makes both selectable,
            // excludes the all-cardholders entity and synchronized entities, and Refresh applies
            // these settings.
            m_comboParents.Initialize(Workspace);
            m_comboParents.ViewType = typeof(EntityBrowserCardholderView);
            m_comboParents.ClearFilter();
            m_comboParents.EntityTypes.Clear();
            m_comboParents.SelectableEntityTypes.Clear();

            var types = new[] { EntityType.CardholderGroup, EntityType.Partition };
            foreach (var type in types)
            {
                m_comboParents.EntityTypes.Add(type, Array.Empty<byte>());
                m_comboParents.SelectableEntityTypes.Add(type);
            }
            m_comboParents.ExcludedEntities = new List<Guid> { Guids.AllCardholders };
            m_comboParents.AllowSynchronizedEntities = false;
            m_comboParents.Refresh();
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // The handler is removed and the field nulled, so later calls to IsStateValid or
            // UpdatePartitionVisibility see no control.
            if (m_partitionControl is not null)
            {
                m_partitionControl.Modified -= OnPartitionSelectionCtlModified;
                m_partitionControl.Dispose();
                m_partitionControl = null;
            }
            base.Dispose(disposing);
        }

        private void OnCardholderGroupOwnerChanged(object sender, EventArgs e)
        {
            // Before SetOwner completes, only visibility and state are refreshed, so its own
            // preselection does not rewrite DesiredPartitions.
            if (m_isOwnerInitialized)
            {
                m_oWSM.UpdateDesiredPartitions(m_comboParents.SelectedItem);
            }
            UpdatePartitionVisibility();
            RaiseStateChanged();
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike the other handlers, text edits report through the state machine with this
            // page's Identifier.
            m_oWSM.StateChanged(Identifier);
        }

        private void OnPartitionSelectionCtlModified(object sender, EventArgs e)
        {
            RaiseStateChanged();
        }

        public override void BeforeShowing()
        {
            m_oWSM.WizardDialog.StepTitle = StepTitle;
            m_oWSM.WizardDialog.StepSubtitle = TLanguage.GetString(505);
            // Runs on every showing, so the preselection is reapplied each time the page appears.
            SetOwner();
        }

        public IBOPartition GetPartition()
        {
            // The out value from the control is discarded; only the partition is returned.
            return m_partitionControl.GetPartition(out var _);
        }

        private void InitializePartitionSelector(EntityType entityType)
        {
            m_partitionControl.Initialize(m_oWSM.Workspace, m_requiredPrivilege, entityType);

            // Since we do not support creating custom fields on a system partition, remove the System Partition
            m_partitionControl.ShowSystemPartition = false;
            m_partitionControl.Modified += OnPartitionSelectionCtlModified;

            // Because we need a dynamic parent partition (like directory),
            // the state and available partitions depend directly on the selected parent
            // so, simply exclude the System Partition from the combo
            m_partitionControl.ExcludedEntities = new List<Guid> { Guids.SystemPartition };
        }

        /// <summary>
        /// The first desired partition the selector accepts is kept; if none is accepted, the root
        /// partition is used.
        /// </summary>
        private void SetOwner()
        {
            var bFound = false;
            if (m_oWSM.DesiredPartitions is not null)
            {
                foreach (var partition in m_oWSM.DesiredPartitions)
                {
                    if (m_partitionControl.SetPartition(partition))
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            if (!bFound)
            {
                _ = m_partitionControl.SetPartition(Guids.RootPartition);
            }

            //setup combo based on parent
            if (m_oWSM.ParentPartition != Guid.Empty && m_oWSM.ParentPartition != Guids.RootPartition)
            {
                var boOwnerEntity = Proxy.EntityManager.GetEntity<IBOEntity>(m_oWSM.ParentPartition);
                if (boOwnerEntity is not null && !boOwnerEntity.Synchronised)
                {
                    if (boOwnerEntity.Type == EntityType.CardholderGroup || boOwnerEntity.Type == EntityType.Partition)
                    {
                        _ = m_comboParents.SelectEntity(m_oWSM.ParentPartition);
                    }
                }
            }

            // If nothing is selected, the owner falls back to the system configuration entity; for
            // example, a root ParentPartition ends here unless an earlier selection remains.
            if (m_comboParents.SelectedEntity == Guid.Empty)
            {
                _ = m_comboParents.SelectEntity(Guids.SystemConfiguration);
            }

            m_isOwnerInitialized = true;
        }

        private void UpdatePartitionVisibility()
        {
            //Need to check if partition control is init, because OnCardholderGroupOwnerChanged
            //is fired during construction
            if (m_partitionControl is not null)
            {
                // The selector is shown only when the control reports multiple partitions and the
                // state machine's CanAddToPartition is false.
                ShowOwnerPartition = m_partitionControl.HasMultiplePartitions && !m_oWSM.CanAddToPartition;
            }
        }

        #endregion
    }
}
#pragma warning restore CS1591 // XML documentation
