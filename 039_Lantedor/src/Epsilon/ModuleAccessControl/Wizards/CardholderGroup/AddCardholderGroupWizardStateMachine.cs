/*
 * Runs the wizard that adds a cardholder group. When the dialog is shown, the constructor builds
 * four pages (basic info, custom fields, summary, outcome), and the Back/Next delegates skip the
 * custom field page when it has no fields. The summary page calls PreCreation to build a tree of
 * the chosen values. The outcome page calls PostCreation, which creates the entity, names it,
 * links it under an owner cardholder group and adds it to partitions through AddToPartition.
 * CreateEntity also routes to PostCreation, and it uses a generated name when the dialog is
 * hidden. The owner Guid picked in PostCreation is stored in a field that GetPartitions reads
 * afterwards.
 */
#pragma warning disable CS1591 // XML documentation

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.CardholderGroup
{
    using Lantedor.Directory.Proxy.Privileges;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Windows.Controls.Wizards;
    using Lantedor.Platform.Windows.Controls.Wizards.Pages;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.Wizards;
    using Lantedor.Windows.Controls.Wizards;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    [EntityWizard(EntityType.CardholderGroup)]
    public sealed class AddCardholderGroupWizardStateMachine : AddEntityWizardStateMachine
    {
        #region Variables

        private readonly CardholderGroupInfoPage m_wpCardholderGroupInfoPage;

        private readonly CreationSummaryPage m_wpCreationSummary;

        private readonly CreationOutcomePage m_wpCreationOutcomes;

        /// <summary>
        /// Stays Guid.Empty until PostCreation sets it, so GetPartitions called before creation
        /// looks up an empty Guid.
        /// </summary>
        private Guid m_cardholderGroupOwner = Guid.Empty;

        #endregion

        #region Properties

        public override IWizard WizardDialog
        {
            get { return base.WizardDialog; }
            // Caption and thumbnail are applied only after the base has stored the dialog, and
            // only for a non-null value, so clearing the dialog sets nothing on it.
            set
            {
                base.WizardDialog = value;
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(525);
                    value.Thumbnail = (ImageSource)ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.CardholderGroup);
                }
            }
        }

        protected override IWizardPage InitialWizardPage => m_wpCardholderGroupInfoPage;

        /// <summary>
        /// The constructor reads this, so HasCustomFields and CanAddToPartition must already be
        /// usable once the base constructor returns.
        /// </summary>
        public override bool ShowWizardDialog => HasCustomFields || !CanAddToPartition;

        #endregion

        #region Constructors

        public AddCardholderGroupWizardStateMachine(IWorkspace workspace) : base(workspace, EntityType.CardholderGroup)
        {
            // Pages exist only when the dialog will show; otherwise the page fields stay null,
            // which is why PostCreation checks ShowWizardDialog and AddToPartition checks the info
            // page for null before reading it.
            if (ShowWizardDialog)
            {
                //Generic wizard pages
                m_wpCardholderGroupInfoPage = new CardholderGroupInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);
                m_wpCustomFields = new CustomFieldPage(this, EntityTypeToCreate, BackFromCustomField, NextFromCustomField);
                m_wpCreationSummary = new CreationSummaryPage(this, PreCreation, BackFromPreCreate, NextFromPreCreate);
                m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

                //Initialisation of each page
                m_wpCardholderGroupInfoPage.AcceptPrevious = false;
                m_wpCustomFields.IsCreationPage = true;
                m_wpCreationOutcomes.IsFinishPage = true;

                //Ordered list of pages.
                WizardPages.Add(m_wpCardholderGroupInfoPage);
                WizardPages.Add(m_wpCustomFields);
                WizardPages.Add(m_wpCreationSummary);
                WizardPages.Add(m_wpCreationOutcomes);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The step list mirrors navigation: the custom field step is omitted under the same
        /// HasCustomFields condition that NextFromBasicInfo and BackFromPreCreate use.
        /// </summary>
        public override void PopulateStepTree()
        {
            var steps = new System.Collections.ObjectModel.Collection<IWizardStep>();
            steps.Add(m_wpCardholderGroupInfoPage.Step);
            if (m_wpCustomFields.HasCustomFields)
            {
                steps.Add(m_wpCustomFields.Step);
            }
            steps.Add(m_wpCreationSummary.Step);
            steps.Add(m_wpCreationOutcomes.Step);
            WizardDialog.WizardSteps = steps;
        }

        public TreeViewItem PreCreation()
        {
            // The root gets a name line always; a partition line is added only when Proxy exists,
            // the feature identifier is available and SpecificParent resolves as an IBOPartition,
            // so an owner that is a cardholder group adds no line.
            var root = CreateSummaryItem(null, TLanguage.GetString(102));
            _ = CreateSummaryItem(root, TLanguage.GetString(239), m_wpCardholderGroupInfoPage.EntityName);
            if (Proxy is not null && Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                var boPartition = Proxy.EntityManager.GetEntity<IBOPartition>(m_wpCardholderGroupInfoPage.SpecificParent);
                if (boPartition is not null)
                {
                    _ = CreateSummaryItem(root, TLanguage.GetString(290), boPartition.Name);
                }
            }
            PreCustomFieldCreation(root, m_wpCustomFields);
            root.IsExpanded = true;

            return root;
        }

        /// <summary>
        /// Starts out successful with a message made of a resource text and the entity type's
        /// display name; each failure replaces the message with its own code.
        /// </summary>
        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            var bCreationSuccessful = true;
            var sMessage = String.Format("{0} - {1}", TLanguage.GetString(518), TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityTypeToCreate).NameResourceID));
            var oCardholderGroup = Proxy.EntityManager.CreateEntity<IBOCardholderGroup>(EntityType.CardholderGroup);

            if (oCardholderGroup is not null)
            {
                // With the dialog, name, description and custom field values come from the pages;
                // without it, a name is built from a format resource and the lowercased type name.
                if (ShowWizardDialog)
                {
                    oCardholderGroup.Name = m_wpCardholderGroupInfoPage.EntityName;
                    oCardholderGroup.Description = m_wpCardholderGroupInfoPage.EntityDescription;
                    PostCustomFieldCreation(oCardholderGroup, m_wpCustomFields);
                }
                else
                {
                    oCardholderGroup.Name = String.Format(TLanguage.GetString(8793), TLanguage.GetString(GlobalTypes.GetEntityDefinition(oCardholderGroup.Type).NameResourceID).ToLower());
                }

                // A synchronised parent is replaced by a partition where the user can add
                // cardholder groups, chosen by GetAccessiblePartition.
                var parent = Proxy.EntityManager.GetEntity<IBOEntity>(ParentPartition);
                if (parent is not null && parent.Synchronised)
                {
                    ParentPartition = GetAccessiblePartition();
                }

                // The owner is the parent chosen on the info page when set, else ParentPartition;
                // for example SpecificParent empty and ParentPartition P gives owner P.
                m_cardholderGroupOwner = m_wpCardholderGroupInfoPage is not null && m_wpCardholderGroupInfoPage.SpecificParent != Guid.Empty
                    ? m_wpCardholderGroupInfoPage.SpecificParent
                    : ParentPartition;

                var boOwnerCardholderGroup = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(m_cardholderGroupOwner);
                // Only an owner that resolves as a cardholder group receives the child; for a
                // partition owner the null-conditional call does nothing and membership comes from
                // AddToPartition.
                boOwnerCardholderGroup?.AddChild(oCardholderGroup.EntityGuid);

                if (!AddToPartition(oCardholderGroup))
                {
                    bCreationSuccessful = false;
                    sMessage = "0x00102";
                }
            }
            else
            {
                bCreationSuccessful = false;
                sMessage = "0x00101";
            }
            // On failure the whole CreatedEntities list is cleared, including entries already in
            // the outcome before this call.
            if (bCreationSuccessful)
            {
                oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oCardholderGroup.EntityGuid, EntityType.CardholderGroup));
            }
            else
            {
                oOutcome.CreatedEntities.Clear();
            }

            // One atomic outcome is recorded per call; on failure a resource text is prefixed to
            // the error code.
            oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(bCreationSuccessful, bCreationSuccessful ? sMessage : String.Format("{0}: {1}", TLanguage.GetString(222), sMessage)));
        }

        /// <summary>
        /// Works in two modes. With the owner partition selector hidden or absent, it adds the
        /// entity to each DesiredPartitions entry where the current user holds the Add privilege
        /// for its type. Unresolved partitions and ones without privilege are skipped without
        /// failing, and only a refused AddChild returns false; an empty list returns true. With the
        /// selector shown, only the selected partition is used, and no selection returns false.
        /// </summary>
        public bool AddToPartition(IBOEntity boEntity)
        {
            var bRetVal = true;
            if (m_wpCardholderGroupInfoPage is null || !m_wpCardholderGroupInfoPage.ShowOwnerPartition)
            {
                var requiredPrivilege = SecurityManager.GetPrivilegeId(boEntity.Type, EntityAccessLevel.Add);
                foreach (var UID in DesiredPartitions)
                {
                    var boPartition = Proxy.EntityManager.GetEntity<IBOPartition>(UID);
                    if (boPartition is not null)
                    {
                        if (boPartition.UserHasEntityPrivilege(Proxy.CurrentUserGuid, requiredPrivilege).IsGranted)
                        {
                            if (!boPartition.AddChild(boEntity.EntityGuid))
                            {
                                bRetVal = false;
                            }
                        }
                    }
                }
            }
            else
            {
                var partition = m_wpCardholderGroupInfoPage.GetPartition();
                if (partition is not null)
                {
                    if (!partition.AddChild(boEntity.EntityGuid))
                    {
                        bRetVal = false;
                    }
                }
                else
                {
                    bRetVal = false;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Preference order: the preferred partition if it is in the user's Add-capable list, then
        /// the root partition, then the first entry; an empty list gives Guid.Empty. Example: list
        /// {A, B}, preferred C, root absent, returns A.
        /// </summary>
        private Guid GetAccessiblePartition()
        {
            var preferedPartition = m_wpCardholderGroupInfoPage is not null ? m_wpCardholderGroupInfoPage.SpecificParent : ParentPartition;

            var partitions = Proxy.SecurityManager.GetAllPartitions(EntityAccessLevel.Add, EntityType.CardholderGroup);
            if (partitions.Contains(preferedPartition))
            {
                return preferedPartition;
            }

            if (!partitions.Any())
            {
                return Guid.Empty;
            }

            if (partitions.Contains(Guids.RootPartition))
            {
                return Guids.RootPartition;
            }

            return partitions.First();
        }

        /// <summary>
        /// A cardholder group owner contributes its partitions from GetPartitions(true), skipping
        /// any that do not resolve; otherwise the owner itself is tried as a partition; if neither
        /// resolves, the list is empty.
        /// </summary>
        public System.Collections.Generic.List<IBOPartition> GetPartitions()
        {
            var partitions = new System.Collections.Generic.List<IBOPartition>();

            var boOwnerCardholderGroup = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(m_cardholderGroupOwner);
            if (boOwnerCardholderGroup is not null)
            {
                foreach (var partitionUID in boOwnerCardholderGroup.GetPartitions(true))
                {
                    var boPartition = Proxy.EntityManager.GetEntity<IBOPartition>(partitionUID);
                    if (boPartition is not null)
                    {
                        partitions.Add(boPartition);
                    }
                }
            }
            else
            {
                var boPartition = Proxy.EntityManager.GetEntity<IBOPartition>(m_cardholderGroupOwner);
                if (boPartition is not null)
                {
                    partitions.Add(boPartition);
                }
            }
            return partitions;
        }

        public override void CreateEntity(AddEntityOutcome outcome)
        {
            PostCreation(ref outcome);
        }

        private IWizardPage BackFromBasicInfo()
        {
            // No page precedes the basic info page.
            return null;
        }

        private IWizardPage NextFromBasicInfo()
        {
            // Custom fields are skipped forward when there are none, matching PopulateStepTree.
            return m_wpCustomFields.HasCustomFields ? (IWizardPage)m_wpCustomFields : (IWizardPage)m_wpCreationSummary;
        }

        private IWizardPage BackFromCustomField()
        {
            return m_wpCardholderGroupInfoPage;
        }

        private IWizardPage NextFromCustomField()
        {
            return m_wpCreationSummary;
        }

        private IWizardPage BackFromPreCreate()
        {
            // Back skips the custom field page under the same condition used going forward.
            return m_wpCustomFields.HasCustomFields ? (IWizardPage)m_wpCustomFields : (IWizardPage)m_wpCardholderGroupInfoPage;
        }

        private IWizardPage NextFromPreCreate()
        {
            return m_wpCreationOutcomes;
        }

        private IWizardPage BackFromPostCreate()
        {
            return m_wpCreationSummary;
        }

        private IWizardPage NextFromPostCreate()
        {
            // The outcome page is last, so there is no next page.
            return null;
        }

        #endregion
    }
}
#pragma warning restore CS1591 // XML documentation
