/*
 * A wizard page that picks the owner and the partition placement for a new cardholder. The
 * constructor requires an AddEntityWizardStateMachine. It reads the privilege needed to add
 * cardholders to a partition, wires that privilege into the partition selector, and limits the
 * owner combo to non-synchronized users and cardholder groups. When the page is shown, SetOwner
 * preselects a partition and an owner from the state machine's desired and parent partitions. Only
 * after that do owner changes feed back into the state machine's desired partitions. The partition
 * selector is shown only in some cases, and page validity depends on it. After the cardholder
 * exists, AddToPartition places it in partitions in one of two ways: either every permitted
 * desired partition, or the single partition chosen in the selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.Directory.Proxy.Privileges;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;
using Guids = Lantedor.Synergis.Common.Guids;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Cardholder
{
    /// <summary>
    /// A page for the cardholder info step of the cardholder wizard.
    /// </summary>
    public partial class CardholderInfoPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        #region Vars

        /// <summary>
        /// Stays false until SetOwner finishes. Owner selections made by setup code, including
        /// SetOwner's own SelectEntity calls, therefore do not overwrite the state machine's
        /// desired partitions.
        /// </summary>
        private bool m_isOwnerInitialized;

        /// <summary>
        /// The shared state machine, cast once in the constructor. It supplies the workspace, the
        /// desired and parent partitions, the dialog and CanAddToPartition.
        /// </summary>
        private readonly AddEntityWizardStateMachine m_oWSM;

        /// <summary>
        /// Filled through the out parameter in the constructor, then handed to the partition
        /// selector when it is initialized.
        /// </summary>
        readonly Guid m_requiredPrivilege = Guid.Empty;

        #endregion

        #region Public Properties

        public static readonly DependencyProperty FirstNameProperty =
                DependencyProperty.Register("FirstName", typeof(string), typeof(CardholderInfoPage), new PropertyMetadata(string.Empty));

        public Guid CardholderOwner
        {
            get { return (Guid)GetValue(CardholderOwnerProperty); }
            set { SetValue(CardholderOwnerProperty, value); }
        }

        public static readonly DependencyProperty LastNameProperty =
                DependencyProperty.Register("LastName", typeof(string), typeof(CardholderInfoPage), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty CardholderOwnerProperty =
                DependencyProperty.Register("CardholderOwner", typeof(Guid), typeof(CardholderInfoPage), new PropertyMetadata(Guid.Empty));

        public static readonly DependencyProperty ShowOwnerPartitionProperty =
                DependencyProperty.Register("ShowOwnerPartition", typeof(bool), typeof(CardholderInfoPage), new PropertyMetadata(false));

        public string FirstName
        {
            get { return (string)GetValue(FirstNameProperty); }
            set { SetValue(FirstNameProperty, value); }
        }

        /// <summary>
        /// The page is always valid while the selector is hidden. While it is shown, the selector
        /// must exist and report a valid state, so a disposed (null) selector makes the page
        /// invalid.
        /// </summary>
        public override bool IsStateValid
        {
            get { return !ShowOwnerPartition || (m_partitionControl != null && m_partitionControl.IsStateValid); }
        }

        public string LastName
        {
            get { return (string)GetValue(LastNameProperty); }
            set { SetValue(LastNameProperty, value); }
        }

        public bool ShowOwnerPartition
        {
            get { return (bool)GetValue(ShowOwnerPartitionProperty); }
            set { SetValue(ShowOwnerPartitionProperty, value); }
        }

        public override string StepTitle
        {
            get { return TLanguage.GetString(527); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Note: For the designer only
        /// </summary>
        public CardholderInfoPage() : this(null, null, null)
        {
        }

        public CardholderInfoPage(WizardStateMachine wizardStateMachine, GetPageDelegate oBackPage, GetPageDelegate oNextPage) : base(wizardStateMachine, oBackPage, oNextPage)
        {
            InitializeComponent();

            // Validate wizard state machine
            m_oWSM = wizardStateMachine as AddEntityWizardStateMachine;
            // A null or differently typed state machine is rejected, because the members used
            // below exist only on AddEntityWizardStateMachine.
            if (m_oWSM == null)
            {
                throw new ArgumentException();
            }

            // Must run before InitializePartitionSelector, which passes the privilege it fills in.
            m_oWSM.Workspace.Privileges.GetAccessLevelOnEntityType(EntityAccessLevel.AddToPartition, EntityType.Cardholder, out m_requiredPrivilege);

            InitializePartitionSelector(EntityType.Cardholder);

            // Every filter and type-list setting is applied first, and Refresh is called once at
            // the end. The combo browses and allows selection of only users and cardholder groups.
            // It forbids an empty selection and excludes the all-cardholders entity and
            // synchronized entities.
            m_comboCardholderOwners.Initialize(Workspace);
            m_comboCardholderOwners.ViewType = typeof(EntityBrowserCardholderView);
            m_comboCardholderOwners.ClearFilter();
            m_comboCardholderOwners.EntityTypes.Clear();
            m_comboCardholderOwners.SelectableEntityTypes.Clear();
            m_comboCardholderOwners.EntityTypes.Add(EntityType.User);
            m_comboCardholderOwners.EntityTypes.Add(EntityType.CardholderGroup);
            m_comboCardholderOwners.SelectableEntityTypes.Add(EntityType.User);
            m_comboCardholderOwners.SelectableEntityTypes.Add(EntityType.CardholderGroup);
            m_comboCardholderOwners.IsEmptyGuidAllowed = false;
            m_comboCardholderOwners.ExcludedEntities = new List<Guid>() { Lantedor.Synergis.Common.Guids.AllCardholders };
            m_comboCardholderOwners.AllowSynchronizedEntities = false;
            m_comboCardholderOwners.Refresh();
        }


        /// <summary>
        /// The Modified handler is detached before the selector is disposed, and the field is then
        /// nulled. Later calls to IsStateValid and UpdatePartitionVisibility see the selector as
        /// absent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_partitionControl != null)
            {
                m_partitionControl.Modified -= OnPartitionSelectionCtlModified;
                m_partitionControl.Dispose();
                m_partitionControl = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event handlers

        private void OnCardholderOwnerChanged(object sender, EventArgs e)
        {
            // Ignored until SetOwner has run, so only selections made after the page was first
            // shown change the desired partitions.
            if (m_isOwnerInitialized)
            {
                m_oWSM.UpdateDesiredPartitions(m_comboCardholderOwners.SelectedItem);
            }
            // Visibility and validity are recomputed on every owner change, including those made
            // during setup.
            UpdatePartitionVisibility();
            RaiseStateChanged();
        }



        private void OnPartitionSelectionCtlModified(object sender, EventArgs e)
        {
            RaiseStateChanged();
        }

        #endregion

        /// <summary>
        /// Handles the adding of the newly created cardholder to the proper partition.
        /// </summary>
        /// <param name="oOutcome">The operation outcome, that will get populated with info about the new partition if there is one</param>
        /// <param name="boEntity">The new cardholder</param>
        /// <returns>True if success, false otherwise</returns>
        public bool AddToPartition(AddEntityOutcome oOutcome, IBOEntity boEntity)
        {
            // A failed AddChild clears the flag but does not stop the loop, so the remaining
            // partitions are still tried.
            bool bSuccess = true;
            if (!ShowOwnerPartition)
            {
                // Selector hidden: each desired partition that exists and grants the current user
                // the add privilege receives the cardholder. Missing or denied partitions are
                // skipped silently and do not count as failures. For example, with desired
                // partitions {A, B, C}, where B is not found and C is denied, only A is used, and
                // the result is A's AddChild outcome.
                var privilege = SecurityManager.GetPrivilegeId(boEntity.Type, EntityAccessLevel.AddToPartition);
                foreach (var guid in m_oWSM.DesiredPartitions)
                {
                    var boPartition = Proxy.EntityManager.GetEntity<IBOPartition>(guid);
                    if (boPartition != null)
                    {
                        if (boPartition.UserHasEntityPrivilege(Proxy.CurrentUserGuid, privilege).IsGranted)
                        {
                            if (!boPartition.AddChild(boEntity.EntityGuid))
                            {
                                bSuccess = false;
                            }

                        }
                    }
                }
            }
            else
            {
                bool isNew;
                // Selector shown: only the chosen partition is used. A newly created partition is
                // added to the outcome's created entities even if AddChild then fails. A null
                // selection makes the method return false.
                IBOPartition boSelectedPartition = m_partitionControl.GetPartition(out isNew);
                if (boSelectedPartition != null)
                {
                    if (isNew)
                    {
                        oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(boSelectedPartition.EntityGuid, EntityType.Partition));
                    }

                    if (!boSelectedPartition.AddChild(boEntity.EntityGuid))
                    {
                        bSuccess = false;
                    }
                }
                else
                {
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        #region Overrides of WizardPageBase

        public override void BeforeShowing()
        {
            m_oWSM.WizardDialog.StepTitle = StepTitle;
            m_oWSM.WizardDialog.StepSubtitle = string.Empty;
            // Runs on every showing, so returning to this page reapplies the preselection from the
            // state machine's current values.
            SetOwner();
        }

        #endregion

        #region Private Methods

        private void InitializePartitionSelector(EntityType entityType)
        {
            m_partitionControl.Initialize(m_oWSM.Workspace, m_requiredPrivilege, entityType);
            m_partitionControl.ShowSystemPartition = false;
            m_partitionControl.Modified += OnPartitionSelectionCtlModified;
            m_partitionControl.ExcludedEntities = new List<Guid>() { Lantedor.Synergis.Common.Guids.SystemPartition };
        }

        /// <summary>
        /// The selector takes the first desired partition it accepts and falls back to the root
        /// partition. For example, with desired partitions {X, Y}, if X is rejected and Y is
        /// accepted, Y is selected. If neither is accepted, the root partition is selected.
        /// </summary>
        private void SetOwner()
        {
            bool desiredPartitionFound = false;
            if (m_oWSM.DesiredPartitions != null)
            {
                foreach (var desiredPartition in m_oWSM.DesiredPartitions)
                {
                    if (m_partitionControl.SetPartition(desiredPartition))
                    {
                        desiredPartitionFound = true;
                        break;
                    }
                }
            }

            if (!desiredPartitionFound)
            {
                m_partitionControl.SetPartition(Lantedor.Synergis.Common.Guids.RootPartition);
            }

            // The extra guid passed to the owner combo is set only when exactly one desired
            // partition exists. With zero or several, it stays empty.
            var desiredPartitionGuid = Guid.Empty;

            var desiredPartitions = m_oWSM.DesiredPartitions;
            if (desiredPartitions != null && desiredPartitions.Count == 1)
            {
                desiredPartitionGuid = desiredPartitions.First();
            }

            // The parent partition is used as the owner only when it is neither empty nor the
            // root, and is a non-synchronised user or cardholder group.
            if (m_oWSM.ParentPartition != Guid.Empty && m_oWSM.ParentPartition != Lantedor.Synergis.Common.Guids.RootPartition)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_oWSM.ParentPartition);
                if (entity != null && !entity.Synchronised)
                {
                    if (entity.Type == EntityType.User
                        || entity.Type == EntityType.CardholderGroup
                       )
                    {
                        m_comboCardholderOwners.SelectEntity(m_oWSM.ParentPartition, desiredPartitionGuid);
                    }
                }
            }

            // If no owner was selected, the system configuration entity becomes the owner.
            if (m_comboCardholderOwners.SelectedEntity == Guid.Empty)
            {
                m_comboCardholderOwners.SelectEntity(Guids.SystemConfiguration);
            }

            m_isOwnerInitialized = true;
        }

        private void UpdatePartitionVisibility()
        {
            if (m_partitionControl != null)
            {
                // The selector is visible only when it reports several partitions and the state
                // machine cannot add to partitions itself. For example, with several partitions
                // and CanAddToPartition false, the selector is shown, and IsStateValid then
                // requires a valid selection in it.
                ShowOwnerPartition = m_partitionControl.HasMultiplePartitions && !m_oWSM.CanAddToPartition;
            }
        }
        #endregion
    }
}
