/*
 * Drives a wizard that creates a cardholder and, when the workspace privileges allow credential
 * creation, either one manually entered credential or several credentials built from tags picked
 * on the automatic page. The constructor builds the pages and wires each one to a pair of
 * Back/Next callbacks. Those callbacks pick the following page from choices held by earlier pages,
 * so the pages are the shared state that navigation, the step tree, the summary and the creation
 * code all read. PopulateStepTree repeats the same branching for the visible step list.
 * PreCreation builds the summary tree, and PostCreation creates the cardholder before its
 * credentials, recording every result in the AddEntityOutcome passed by reference.
 */
#pragma warning disable 1591

using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using static Lantedor.Epsilon.ModuleAccessControl.Configurations.AutomaticCredentialCtl;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Cardholder
{
    /// <summary>
    /// Registers this state machine for the Cardholder entity type, the same type passed to the
    /// base constructor below.
    /// </summary>
    [EntityWizard(EntityType.Cardholder)]
    public class AddCardholderWizardStateMachine : AddEntityWizardStateMachine
    {
        #region Properties
        /// <summary>
        /// Get/Set the wizrd dialog.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <returns>The current value.</returns>
        public override IWizard WizardDialog
        {
            get => base.WizardDialog; set
            {
                // The base setter runs first, so the dialog is stored before its caption and
                // thumbnail are set; a null dialog is stored without touching either property.
                base.WizardDialog = value;

                if (value != null)
                {
                    value.Caption = TLanguage.GetString((int)Language.IdAccessControlAddHolder);
                    value.Thumbnail = ImageProvider.GetImageSource(Images.LargeImage.AccessControl_AddCardholder);
                }
            }
        }

        /// <summary>
        /// Get the first page of the wizard.
        /// </summary>
        protected override IWizardPage InitialWizardPage => m_wpCardholderInfo;
        #endregion End of Properties

        /// <summary>
        /// Add cardholder wizard state machine.
        /// </summary>
        /// <param name="workspace">The workspace</param>
        public AddCardholderWizardStateMachine(IWorkspace workspace) : base(workspace, EntityType.Cardholder)
        {
            // Read once here and never reassigned in this class; it decides which pages are added
            // and every later branch on the credential steps, both in navigation and in creation.
            m_canCreateCredential = Workspace.Privileges.IsEntityCreationEnabled(EntityType.Credential);

            //
            // Instantiate each page
            //
            m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo) { PartitionVisible = false };
            // Each page receives its Back and Next callbacks, which return the page that follows
            // in that direction; BackFromCardholderInfo and NextFromPostCreate return null at the
            // two ends.
            m_wpCardholderInfo = new CardholderInfoPage(this, BackFromCardholderInfo, NextFromCardholderInfo);
            m_wpCustomFields = new CustomFieldPage(this, EntityTypeToCreate, BackFromCustomField, NextFromCustomField);
            m_wpCreationMoment = new CardholderCredentialCreationPage(this, BackFromCreationMoment, NextFromCreationMoment);
            m_wpCreationMode = new CredentialCreationModePage(this, BackFromCreationMode, NextFromCreationMode);
            // A second BasicInfoPage instance, for the credential, keeps the credential's name and
            // description apart from the cardholder's on m_wpBasicInfoPage.
            m_wpCredentialBasicInfo = new BasicInfoPage(this, EntityType.Credential, BackFromCredentialInfo, NextFromCredentialInfo);
            m_wpManualCreation = new ManualCredentialPage(this, BackFromManualCreation, NextFromManualCreation);
            m_wpAutomaticCreation = new AutomaticCredentialPage(this, BackFromAutomaticCreation, NextFromAutomaticCreation);
            // A second CustomFieldPage, bound to the Credential type, so credential custom fields
            // are collected separately from the cardholder ones.
            m_wpCredentialCustomFields = new CustomFieldPage(this, EntityType.Credential, BackFromCredentialCustomField, NextFromCredentialCustomField);
            // The summary page is given PreCreation to build its tree, and the outcome page is
            // given PostCreation, which performs the actual creation.
            m_wpCreationSummary = new CreationSummaryPage(this, PreCreation, BackFromPreCreate, NextFromPreCreate);
            m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

            // AcceptPrevious is off for the first page, whose Back callback returns null, and on
            // for the basic info page that follows it.
            m_wpCardholderInfo.AcceptPrevious = false;
            m_wpBasicInfoPage.AcceptPrevious = true;
            // Marks the summary as the page where creation happens and the outcome page as the
            // wizard's final page.
            m_wpCreationSummary.IsCreationPage = true;
            m_wpCreationOutcomes.IsFinishPage = true;

            // Gives the credential custom-field step a title of the form "{0} ({1})", with the
            // localized optional-information label and the localized credential label, so it reads
            // differently from the cardholder's custom-field step.
            m_wpCredentialCustomFields.StepTitle = string.Format(
                "{0} ({1})",
                TLanguage.GetString((int)Language.IdGeneralOptionalInformation),
                TLanguage.GetString((int)Language.IdEntityCredentialSingular));

            // The partition selector is hidden on the credential's basic info page, as it is on
            // the cardholder's.
            m_wpCredentialBasicInfo.PartitionVisible = false;

            //
            // Add the pages to the list
            // 
            WizardPages.Add(m_wpCardholderInfo);
            // The cardholder pages are added in navigation order: name entry, basic info, then
            // custom fields.
            WizardPages.Add(m_wpBasicInfoPage);
            WizardPages.Add(m_wpCustomFields);

            // Credential pages are added only with the privilege, so the wizard holds five pages
            // without it and eleven with it.
            if (m_canCreateCredential)
            {
                WizardPages.Add(m_wpCreationMoment);
                WizardPages.Add(m_wpCreationMode);
                WizardPages.Add(m_wpCredentialBasicInfo);
                WizardPages.Add(m_wpManualCreation);
                WizardPages.Add(m_wpAutomaticCreation);
                WizardPages.Add(m_wpCredentialCustomFields);
            }

            // The summary and outcome pages end the list whichever branch applies.
            WizardPages.Add(m_wpCreationSummary);
            WizardPages.Add(m_wpCreationOutcomes);
        }
        #region Wizard Methods

        /// <summary>
        /// Re create the tree view of pages.
        /// </summary>
        public override void PopulateStepTree()
        {
            // Rebuilds the step list from scratch, from the pages' current choices, following the
            // same branches as the Next callbacks so a step shows only when navigation can reach
            // its page.
            var oStepList = new Collection<IWizardStep>();
            oStepList.Add(m_wpCardholderInfo.Step);
            oStepList.Add(m_wpBasicInfoPage.Step);
            // The cardholder custom-field step appears only when the cardholder type has custom
            // fields, as in NextFromBasicInfo.
            if (m_wpCustomFields.HasCustomFields)
            {
                oStepList.Add(m_wpCustomFields.Step);
            }

            if (m_canCreateCredential)
            {
                oStepList.Add(m_wpCreationMoment.Step);
                // For example, with manual mode chosen and no custom fields on either type, the
                // steps are cardholder info, basic info, creation moment, creation mode,
                // credential info, manual creation, summary and outcomes, which is eight steps.
                if (m_wpCreationMoment.IsCreateCreadentialNow)
                {
                    oStepList.Add(m_wpCreationMode.Step);
                    oStepList.Add(m_wpCredentialBasicInfo.Step);

                    // Only one of the manual or automatic steps is listed, matching
                    // NextFromCredentialInfo.
                    if (m_wpCreationMode.IsManuallyCreated)
                    {
                        oStepList.Add(m_wpManualCreation.Step);
                    }
                    else
                    {
                        oStepList.Add(m_wpAutomaticCreation.Step);
                    }

                    if (m_wpCredentialCustomFields.HasCustomFields)
                    {
                        oStepList.Add(m_wpCredentialCustomFields.Step);
                    }
                }
            }

            oStepList.Add(m_wpCreationSummary.Step);
            oStepList.Add(m_wpCreationOutcomes.Step);

            // Assigns a new collection to the dialog's steps; WizardDialog is dereferenced here,
            // so it must already be set.
            WizardDialog.WizardSteps = oStepList;
        }

        /// <summary>
        /// PreCreation step
        /// </summary>
        public TreeViewItem PreCreation()
        {
            //----------------------------------------------------------------
            //
            // Cardholder Information
            //
            TreeViewItem oRoot = CreateSummaryItem(null, TLanguage.GetString((int)Language.IdGeneralInformation));
            // The name comes from the basic info page, which NextFromCardholderInfo may have
            // filled from the first and last names.
            CreateSummaryItem(oRoot, TLanguage.GetString((int)Language.IdEntityName), m_wpBasicInfoPage.EntityName);
            CreateSummaryItem(oRoot, TLanguage.GetString((int)Language.IdEntityFirstName), m_wpCardholderInfo.FirstName);
            CreateSummaryItem(oRoot, TLanguage.GetString((int)Language.IdEntityLastName), m_wpCardholderInfo.LastName);

            // Add in the 'home' partition if HA feature is available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(HighAvailabilityFeatureId))
            {
                // The owner chosen on the cardholder info page is fetched as an entity; when the
                // lookup returns null, the home partition row is left out.
                var oHomePartition = Proxy.EntityManager.GetEntity<IBOEntity>(m_wpCardholderInfo.CardholderOwner);
                if (oHomePartition != null)
                {
                    CreateSummaryItem(oRoot, TLanguage.GetString((int)Language.IdHighAvailabilityHomePartition), oHomePartition.Name);
                }
            }
            //----------------------------------------------------------------
            PreCustomFieldCreation(oRoot, m_wpCustomFields);

            //----------------------------------------------------------------
            //
            // Create a credential
            //
            if (m_canCreateCredential && m_wpCreationMoment.IsCreateCreadentialNow)
            {
                // Summarizes only the credential branch matching the chosen mode, in a subtree
                // under the same root.
                if (m_wpCreationMode.IsManuallyCreated)
                {
                    PreCreationForManualCredential(oRoot);
                }
                else
                {
                    PreCreationForAutomaticCredential(oRoot);
                }
            }

            // Expands the root so the first level of the summary is visible when it is shown.
            oRoot.IsExpanded = true;
            return oRoot;
        }

        /// <summary>
        /// PostCreation step
        /// </summary>
        /// <param name="oOutcome">Post Creation outcome</param>
        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            // The error text starts as a localized "task failed" message naming the entity type
            // and is replaced by a code when a step fails.
            bool bSucceeded = true;
            string sCurrentError = string.Format(
                "{0} - {1}",
                TLanguage.GetString((int)Language.IdCommonTaskFailed),
                TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityTypeToCreate).NameResourceID));

            //-------------------------------
            // Cardholder
            //
            IBOCardholder oCard = Proxy.EntityManager.CreateEntity<IBOCardholder>(EntityType.Cardholder);
            // When CreateEntity returns null, the cardholder setup is skipped and the step is
            // marked failed with its own code.
            if (oCard != null)
            {
                //
                // Assign the value
                //
                oCard.Name = m_wpBasicInfoPage.EntityName;
                // Name and description come from the basic info page; first and last names come
                // from the cardholder info page.
                oCard.Description = m_wpBasicInfoPage.EntityDescription;

                oCard.FirstName = m_wpCardholderInfo.FirstName;
                oCard.LastName = m_wpCardholderInfo.LastName;

                // Custom field values are applied before the cardholder is added to its owner
                // group and partitions.
                PostCustomFieldCreation(oCard, m_wpCustomFields);

                var oCardOwner = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(m_wpCardholderInfo.CardholderOwner);
                // A missing owner group is not a failure; the cardholder is simply added to no
                // group.
                if (oCardOwner != null)
                {
                    oCardOwner.AddChild(oCard.EntityGuid);
                }

                //
                // add parttition to the credential only if the partition is accepted for cardholder
                //
                if (!m_wpCardholderInfo.AddToPartition(oOutcome, oCard))
                {
                    // A partition failure marks the step failed without stopping it: the access
                    // status below is still set, and the credential branch is skipped later.
                    bSucceeded = false;
                    sCurrentError = "0x00102";
                }

                //
                // change the cardholder status based on accepted partition
                //
                if (Proxy.SecurityManager.GetAcceptedPartitions(oCard.Partitions, Privilege.ChangeCardholderStatus).Count > 0)
                {
                    // The cardholder is enabled from now only when the user holds the
                    // change-status privilege in at least one of its partitions; with none, it is
                    // disabled with DateTime.MinValue as its activation date.
                    oCard.ActivationDate = DateTime.UtcNow;
                    oCard.AccessStatus = AccessStatus.Enabled;
                }
                else
                {
                    oCard.ActivationDate = DateTime.MinValue;
                    oCard.AccessStatus = AccessStatus.Disabled;
                }
            }
            else
            {
                bSucceeded = false;
                // Without a cardholder nothing more is attempted: credentials are skipped and
                // CreatedEntities is cleared below.
                sCurrentError = "0x00101";
            }

            //-------------------------------
            // Credential
            //
            if (bSucceeded)
            {
                // The cardholder is recorded before its credentials, so its entry precedes theirs;
                // the helpers append their own entries and outcomes to the same object through
                // ref.
                oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oCard.EntityGuid, EntityType.Cardholder));

                //------------------------------------------------------------
                //
                //  Create a credential
                //
                if (m_canCreateCredential && m_wpCreationMoment.IsCreateCreadentialNow)
                {
                    // The same mode test as in PreCreation picks the helper, so what is created
                    // matches the summary.
                    if (m_wpCreationMode.IsManuallyCreated)
                    {
                        //
                        // Manual creation of an multiple credential
                        //
                        PostCreationForManualCredentials(ref oOutcome, oCard.EntityGuid); // outcome is updated in the method

                    }
                    else
                    {
                        //
                        // Automatic creation of an multiple credential
                        //
                        PostCreationForAutomaticCredentials(ref oOutcome, oCard.EntityGuid); // outcome is updated in the method
                    }
                }
            }
            else
            {
                // On failure CreatedEntities is emptied, and the atomic outcome added next puts
                // the localized error label in front of the code, giving "<label>: 0x00101" when
                // creation returned null.
                oOutcome.CreatedEntities.Clear();
            }
            //-------------------------------
            // Save the outcome of the Wizard
            //
            oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(
                bSucceeded,
                bSucceeded ? sCurrentError : string.Format("{0}: {1}", TLanguage.GetString((int)Language.IdCommonError), sCurrentError)));

        }
        #endregion // End of Wizard Methods

        #region Page Action Callbacks (Navigation)

        //--------------------------------------------------------------
        //  CardholderInfo
        //--------------------------------------------------------------
        private IWizardPage BackFromCardholderInfo() => null;

        private IWizardPage NextFromCardholderInfo()
        {
            // When at least one of the names is non-empty, a default entity name is built from the
            // localized template, with the first name as {0} and the last name as {1}; it
            // overwrites whatever the basic info page holds each time Next is pressed here. With
            // both names empty, the existing name stays.
            if (m_wpCardholderInfo.FirstName.Length > 0 || m_wpCardholderInfo.LastName.Length > 0)
            {
                string sTemplate = TLanguage.GetString((int)Language.IdCardholderDefaultName);
                m_wpBasicInfoPage.EntityName = string.Format(sTemplate, m_wpCardholderInfo.FirstName, m_wpCardholderInfo.LastName);
            }
            return m_wpBasicInfoPage;
        }


        //--------------------------------------------------------------
        //  Basic Info Page
        //--------------------------------------------------------------
        private IWizardPage BackFromBasicInfo() => m_wpCardholderInfo;

        private IWizardPage NextFromBasicInfo()
        {
            // Skips the cardholder custom-field page when the type has none, then goes into the
            // credential branch or straight to the summary, depending on the privilege read in the
            // constructor.
            if (m_wpCustomFields.HasCustomFields)
            {
                return m_wpCustomFields;
            }
            else
            {
                return m_canCreateCredential ? m_wpCreationMoment : (IWizardPage)m_wpCreationSummary;
            }
        }

        //--------------------------------------------------------------
        //  Custom Field Page
        //--------------------------------------------------------------
        private IWizardPage BackFromCustomField()
        {
            return m_wpBasicInfoPage;
        }

        private IWizardPage NextFromCustomField()
        {
            // Same target as NextFromBasicInfo takes when there are no custom fields.
            return m_canCreateCredential ? m_wpCreationMoment : (IWizardPage)m_wpCreationSummary;
        }

        //--------------------------------------------------------------
        //  Moment of creation
        //--------------------------------------------------------------
        private IWizardPage BackFromCreationMoment()
        {
            // Mirrors NextFromBasicInfo and returns to the custom-field page only if that page was
            // shown.
            if (m_wpCustomFields.HasCustomFields)
            {
                return m_wpCustomFields;
            }
            else
            {
                return m_wpBasicInfoPage;
            }
        }

        private IWizardPage NextFromCreationMoment()
        {

            // Choosing not to create a credential now jumps to the summary and skips every
            // credential page.
            return m_wpCreationMoment.IsCreateCreadentialNow ? m_wpCreationMode : (IWizardPage)m_wpCreationSummary;
        }

        //--------------------------------------------------------------
        //  Creation Mode
        //--------------------------------------------------------------
        private IWizardPage BackFromCreationMode()
        {
            return m_wpCreationMoment;
        }

        private IWizardPage NextFromCreationMode()
        {
            // Fills a default credential name, with the cardholder name as {0}, only while the
            // credential name is empty; a typed name, or a default set on an earlier pass, is kept
            // when the user passes this page again.
            if (string.IsNullOrEmpty(m_wpCredentialBasicInfo.EntityName))
            {
                m_wpCredentialBasicInfo.EntityName = string.Format(TLanguage.GetString((int)Language.IdAccessControlCardholderCredentialNameTemplate), m_wpBasicInfoPage.EntityName);
            }

            return m_wpCredentialBasicInfo;
        }

        //--------------------------------------------------------------
        //  Credential information
        //--------------------------------------------------------------
        private IWizardPage BackFromCredentialInfo()
        {
            return m_wpCreationMode;
        }

        private IWizardPage NextFromCredentialInfo()
        {
            // Leads to the manual or automatic page according to the mode chosen on the creation
            // mode page.
            return m_wpCreationMode.IsManuallyCreated ? m_wpManualCreation : (IWizardPage)m_wpAutomaticCreation;
        }

        //
        // Manual creation
        //
        private IWizardPage BackFromManualCreation()
        {
            // Both creation pages return to the credential's basic info page.
            return m_wpCredentialBasicInfo;
        }

        private IWizardPage NextFromManualCreation()
        {
            // Skips the credential custom-field page when the credential type has none.
            return m_wpCredentialCustomFields.HasCustomFields ? m_wpCredentialCustomFields : (IWizardPage)m_wpCreationSummary;
        }

        //
        // Automatic creation
        //
        private IWizardPage BackFromAutomaticCreation()
        {
            return m_wpCredentialBasicInfo;
        }

        private IWizardPage NextFromAutomaticCreation()
        {
            // Same rule as the manual page: skips the credential custom-field page when there are
            // no fields.
            return m_wpCredentialCustomFields.HasCustomFields ? m_wpCredentialCustomFields : (IWizardPage)m_wpCreationSummary;
        }

        //
        // Custom field
        //
        private IWizardPage BackFromCredentialCustomField()
        {
            // Returns to whichever creation page the chosen mode leads to.
            return m_wpCreationMode.IsManuallyCreated ? m_wpManualCreation : (IWizardPage)m_wpAutomaticCreation;
        }

        private IWizardPage NextFromCredentialCustomField()
        {
            return m_wpCreationSummary;
        }

        //--------------------------------------------------------------
        //  CREATION SUMMARY
        //--------------------------------------------------------------
        private IWizardPage BackFromPreCreate()
        {
            // Without the credential privilege no credential page exists, so Back reuses the
            // creation-moment logic and lands on the cardholder custom-field page or the basic
            // info page.
            if (!m_canCreateCredential)
            {
                return BackFromCreationMoment();
            }

            if (m_wpCreationMoment.IsCreateCreadentialNow)
            {
                // Without credential custom fields, this falls through to
                // BackFromCredentialCustomField and lands on the manual or automatic page.
                return m_wpCredentialCustomFields.HasCustomFields ? m_wpCredentialCustomFields : (IWizardPage)BackFromCredentialCustomField();
            }
            else
            {
                // When the credential is left for later, Back returns to the creation-moment page.
                return m_wpCreationMoment;
            }
        }

        /// <summary>
        /// The summary's Next leads to the outcome page, whose page runs PostCreation.
        /// </summary>
        private IWizardPage NextFromPreCreate() => m_wpCreationOutcomes;

        //--------------------------------------------------------------
        //  CREATION OUTCOMES PAGE
        //--------------------------------------------------------------
        private IWizardPage BackFromPostCreate() => m_wpCreationSummary;

        /// <summary>
        /// The outcome page is last, so it has no next page.
        /// </summary>
        private IWizardPage NextFromPostCreate() => null;

        #endregion // End of Page Callbacks (Navigation)

        #region PreCreation Methods
        /// <summary>
        /// Create Credential for Manually
        /// </summary>
        /// <param name="root">Parent ItemTreeView</param>
        private void PreCreationForManualCredential(TreeViewItem root)
        {
            // Credential information
            TreeViewItem oCredential = CreateSummaryItem(root, TLanguage.GetString((int)Language.IdEntityCredential));
            // The name comes from the credential's basic info page and the type text from the
            // manual creation page.
            CreateSummaryItem(oCredential, TLanguage.GetString((int)Language.IdEntityName), m_wpCredentialBasicInfo.EntityName);
            CreateSummaryItem(oCredential, TLanguage.GetString((int)Language.IdTypeTitle), m_wpManualCreation.TextualCredentialType);
            // Add in the 'home' partition if HA feature is available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(HighAvailabilityFeatureId))
            {
                // With the high-availability feature available, the home partition row shows the
                // entity name from the cardholder's basic info page.
                CreateSummaryItem(oCredential, TLanguage.GetString((int)Language.IdHighAvailabilityHomePartition), m_wpBasicInfoPage.EntityName);
            }

            // Credential custom fields are nested under the credential node rather than under the
            // root.
            PreCustomFieldCreation(oCredential, m_wpCredentialCustomFields);

            // Expands the credential subtree so its rows show under the already expanded root.
            oCredential.IsExpanded = true;
        }

        /// <summary>
        /// Create Credential for Automatic
        /// </summary>
        /// <param name="root">Parent ItemTreeView</param>
        private void PreCreationForAutomaticCredential(TreeViewItem root)
        {
            TreeViewItem oCredential = CreateSummaryItem(root, TLanguage.GetString((int)Language.IdAccessControlAutomaticCredentials));
            // Each tag selected on the automatic page gets its own name node under one shared
            // credentials node.
            Collection<CredentialTagInfo> oCredentialTagInfoCollection = m_wpAutomaticCreation.SelectedItems;

            for (int i = 0; i < oCredentialTagInfoCollection.Count; i++)
            {
                // SetEntityName receives the total count, the 1-based position and the base
                // credential name, and sets the tag's EntityName; for example, the second of three
                // tags gets (3, 2, name). PostCreationForAutomaticCredentials later names each
                // credential from this same EntityName.
                oCredentialTagInfoCollection[i].SetEntityName(oCredentialTagInfoCollection.Count, i + 1, m_wpCredentialBasicInfo.EntityName);
                TreeViewItem oInformation = CreateSummaryItem(oCredential, TLanguage.GetString((int)Language.IdEntityName), oCredentialTagInfoCollection[i].EntityName);
                CreateSummaryItem(oInformation, TLanguage.GetString((int)Language.IdTypeTitle), oCredentialTagInfoCollection[i].TextualCredentialType);
                // The tag row formats the localized tag template with the event timestamp in the
                // short general "g" pattern.
                CreateSummaryItem(oInformation, string.Format(TLanguage.GetString((int)Language.CardholderCredentialDefaultTag), oCredentialTagInfoCollection[i].EventTimestamp.ToString("g")));
                // Add in the 'home' partition if HA feature is available.
                if (FeatureAvailabilityManager.Instance.IsAvailable(HighAvailabilityFeatureId))
                {
                    CreateSummaryItem(oInformation, TLanguage.GetString((int)Language.IdHighAvailabilityHomePartition), m_wpBasicInfoPage.EntityName);
                }
                // Called once per tag, and each time under the shared credential node rather than
                // under that tag's node.
                PreCustomFieldCreation(oCredential, m_wpCredentialCustomFields);
            }

            // Expands the credentials node so every tag entry shows.
            oCredential.IsExpanded = true;
        }
        #endregion // End of PreCreation Methods

        #region PostCreation Methods
        /// <summary>
        /// Create Credential for Manually
        /// </summary>
        /// <param name="oOutcome">Outcome Wizard (in, out)</param>
        /// <param name="guidCardholder">Cardholder</param>
        private void PostCreationForManualCredentials(ref AddEntityOutcome oOutcome, Guid guidCardholder)
        {
            // Starts with a localized "task failed" message for the credential type, replaced by a
            // code on failure.
            bool bSucceeded = true;
            string sCurrentError = string.Format(
                "{0} - {1}",
                TLanguage.GetString((int)Language.IdCommonTaskFailed),
                TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityType.Credential).NameResourceID));

            // Credential
            TBOCredential oCredential = Proxy.EntityManager.CreateEntity<TBOCredential>(EntityType.Credential);
            // When CreateEntity returns null, setup is skipped and the code is set in the else
            // branch.
            if (oCredential != null)
            {
                //
                // Assign the value
                //
                oCredential.Name = m_wpCredentialBasicInfo.EntityName;
                oCredential.Description = m_wpCredentialBasicInfo.EntityDescription;
                oCredential.CredentialType = m_wpManualCreation.CredentialType;
                oCredential.XmlData = m_wpManualCreation.XmlData;
                // Type, XML data and unique ID all come from the manual creation page.
                oCredential.UniqueID = m_wpManualCreation.UniqueID;

                // Read Access
                oCredential.AccessStatus = AccessStatus.Enabled;
                // The credential is enabled with no partition privilege check and is activated at
                // the current UTC time.
                oCredential.ActivationDate = DateTime.UtcNow;

                // Links the credential to the cardholder that PostCreation just created, by its
                // GUID.
                oCredential.Cardholder = guidCardholder;
                PostCustomFieldCreation(oCredential, m_wpCredentialCustomFields);

                // The cardholder is read back by GUID so the credential joins each of its
                // partitions; partitions that don't resolve are skipped, and a failed AddChild
                // marks failure while the loop still tries the rest.
                var oCurrentCard = Proxy.EntityManager.GetEntity<IBOEntity>(guidCardholder);
                if (oCurrentCard != null)
                {
                    foreach (var partition in oCurrentCard.Partitions)
                    {
                        if (Proxy.EntityManager.GetEntity<IBOPartition>(partition) is { } partitionIBO && !partitionIBO.AddChild(oCredential.EntityGuid))
                        {
                            bSucceeded = false;
                            sCurrentError = "0x00102";
                        }
                    }
                }
            }
            else
            {
                bSucceeded = false;
                sCurrentError = "0x00101";
            }

            // Success appends the credential; failure empties CreatedEntities, which also drops
            // the cardholder entry PostCreation added before this call.
            if (bSucceeded)
            {
                // Save creation
                oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oCredential.EntityGuid, EntityType.Credential));
            }
            else
            {
                oOutcome.CreatedEntities.Clear();
            }

            // Adds one atomic outcome for the manual credential, with the error label in front of
            // the code when it failed.
            oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(
                bSucceeded,
                bSucceeded ? sCurrentError : string.Format("{0}: {1}", TLanguage.GetString((int)Language.IdCommonError), sCurrentError)));
        }

        /// <summary>
        /// Create Credential for Automatic
        /// </summary>
        /// <param name="oOutcome">Outcome Wizard (in, out)</param>
        /// <param name="guidCardholder">Cardholder</param>
        private void PostCreationForAutomaticCredentials(ref AddEntityOutcome oOutcome, Guid guidCardholder)
        {
            // Starts with the generic credential failure message; each tag step below replaces it.
            bool bSucceeded = true;
            string sCurrentError = string.Format(
                "{0} - {1}",
                TLanguage.GetString((int)Language.IdCommonTaskFailed),
                TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityType.Credential).NameResourceID));

            // One credential is created per selected tag, in order. With no tags selected the loop
            // does nothing and no outcome is added.
            Collection<CredentialTagInfo> oCredentialTagInfoCollection = m_wpAutomaticCreation.SelectedItems;
            for (int i = 0; i < oCredentialTagInfoCollection.Count; i++)
            {
                TBOCredential oCredential = Proxy.EntityManager.CreateEntity<TBOCredential>(EntityType.Credential);
                if (oCredential != null)
                {
                    //
                    // Assign the value
                    //
                    oCredential.Name = oCredentialTagInfoCollection[i].EntityName;
                    //
                    // Assign the description only if not provided by the user
                    //
                    oCredential.Description = string.IsNullOrEmpty(m_wpCredentialBasicInfo.EntityDescription)
                                              ? string.Format(TLanguage.GetString((int)Language.IdAccessControlAutomaticCredentialDescription), oCredentialTagInfoCollection[i].EventTimestamp.ToString("G"))
                                              : m_wpCredentialBasicInfo.EntityDescription;
                    // Type and XML data come from the tag itself, and the unique ID comes from the
                    // tag's Credential.
                    oCredential.CredentialType = oCredentialTagInfoCollection[i].CredentialType;
                    oCredential.XmlData = oCredentialTagInfoCollection[i].XmlData;
                    oCredential.UniqueID = oCredentialTagInfoCollection[i].Credential.UniqueID;

                    oCredential.AccessStatus = AccessStatus.Enabled;
                    oCredential.ActivationDate = DateTime.UtcNow;

                    // Each credential is linked to the same cardholder and receives the same
                    // credential custom field values.
                    oCredential.Cardholder = guidCardholder;
                    PostCustomFieldCreation(oCredential, m_wpCredentialCustomFields);

                    // Adds the credential to each of the cardholder's partitions that resolves;
                    // partitions that don't resolve are skipped.
                    var oCurrentCard = Proxy.EntityManager.GetEntity<IBOEntity>(guidCardholder);
                    if (oCurrentCard != null)
                    {
                        foreach (var partition in oCurrentCard.Partitions)
                        {
                            if (Proxy.EntityManager.GetEntity<IBOPartition>(partition) is { } partitionIBO && !partitionIBO.AddChild(oCredential.EntityGuid))
                            {
                                // A partition failure records the code followed by the tag's name
                                // in parentheses, and the loop keeps trying the remaining
                                // partitions.
                                bSucceeded = false;
                                sCurrentError = string.Format(
                                    "0x00103 - ({0})",
                                    oCredentialTagInfoCollection[i].EntityName);
                            }
                        }
                    }

                    if (bSucceeded)
                    {
                        // On success the message becomes the localized "added" template, formatted
                        // with the credential's name.
                        sCurrentError = string.Format(TLanguage.GetString((int)Language.IdAccessControlAutomaticAddEntity), oCredential.Name);

                        // The credential is recorded as created once, after its partitions are
                        // assigned, whatever the number of partitions.
                        oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oCredential.EntityGuid, EntityType.Credential));
                    }
                }
                else
                {
                    // A null credential records its code with the tag's name in parentheses.
                    bSucceeded = false;
                    sCurrentError = string.Format("0x00105 - ({0})", oCredentialTagInfoCollection[i].EntityName);
                }

                // An outcome is added for each tag processed, whether it succeeded or failed.
                oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(bSucceeded, sCurrentError));

                // The first failure stops the loop, so later tags get no credential and no
                // outcome.
                if (!bSucceeded)
                {
                    break;
                }
            }

            if (!bSucceeded)
            {
                // After a failure CreatedEntities is emptied, dropping the cardholder and any
                // credentials already recorded, and a second outcome repeats the failing message
                // with the error label in front.
                oOutcome.CreatedEntities.Clear(); oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, string.Format("{0}: {1}", TLanguage.GetString((int)Language.IdCommonError), sCurrentError)));
            }
        }
        #endregion // End of PostCreation Methods

        #region Properties Attributes
        /// <summary>
        /// Feature ID checked through FeatureAvailabilityManager to decide whether home partition
        /// rows appear in the summary.
        /// </summary>
        private const string HighAvailabilityFeatureId = "9260e773-4d06-4778-99e6-a638b2e4e6e1";
        /// <summary>
        /// The page fields are created once in the constructor and then read by navigation, the
        /// step tree, the summary and the creation code.
        /// </summary>
        private readonly CardholderInfoPage m_wpCardholderInfo;
        private readonly CardholderCredentialCreationPage m_wpCreationMoment;
        private readonly CredentialCreationModePage m_wpCreationMode;
        private readonly BasicInfoPage m_wpCredentialBasicInfo;
        private readonly ManualCredentialPage m_wpManualCreation;
        private readonly AutomaticCredentialPage m_wpAutomaticCreation;
        private readonly CustomFieldPage m_wpCredentialCustomFields;
        private readonly CreationSummaryPage m_wpCreationSummary;
        private readonly CreationOutcomePage m_wpCreationOutcomes;
        /// <summary>
        /// Set only in the constructor, from the workspace's credential-creation privilege.
        /// </summary>
        private bool m_canCreateCredential;
        #endregion
    }
}
