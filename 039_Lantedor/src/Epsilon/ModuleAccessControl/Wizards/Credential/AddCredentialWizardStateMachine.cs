/*
 * Runs a wizard that creates credential entities, either one entered by hand or several picked on
 * the automatic page, and can link them to a cardholder. The cardholder can come in as an Input
 * object through InputState. The constructor builds each page with Back and Next delegates. Those
 * delegates choose the next page at click time from three pieces of shared state: the mode chosen
 * on the first page, whether an Input with a cardholder was supplied, and whether custom fields
 * exist. PopulateStepTree builds the visible step list from the same conditions. The summary page
 * calls PreCreation to build a TreeViewItem, and the outcome page calls PostCreation, which
 * creates entities through Proxy.EntityManager and records the results in an AddEntityOutcome.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using static Lantedor.Epsilon.ModuleAccessControl.Configurations.AutomaticCredentialCtl;
using Lantedor.Epsilon.Properties;
using Lantedor.Epsilon.Tiles.Common;
using Lantedor.Epsilon.UserSettings.Common;
using Lantedor.Epsilon.UserSettings.Common.Definition;
using Lantedor.Epsilon.UserSettings.Common.Modules;
using Lantedor.Epsilon.UserSettings.Common.Types;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.FeatureManager.Common.Constants;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Credential
{
    /// <summary>
    /// Tags the class with the Credential entity type through the EntityWizard attribute.
    /// </summary>
    [EntityWizard(EntityType.Credential)]
    public class AddCredentialWizardStateMachine : AddEntityWizardStateMachine
    {
        #region Fields

        /// <summary>
        /// The first page shown. Its IsManuallyCreated flag picks between the manual and automatic
        /// branches in navigation, the step list, the summary and creation.
        /// </summary>
        private readonly CredentialCreationModePage m_wpCreationMode;
        /// <summary>
        /// Used only when IsManuallyCreated is true. It supplies one credential's type, XML data
        /// and unique ID.
        /// </summary>
        private readonly ManualCredentialPage m_wpManualCreation;
        /// <summary>
        /// Used when IsManuallyCreated is false. Its SelectedItems list gives one credential per
        /// entry.
        /// </summary>
        private readonly AutomaticCredentialPage m_wpAutomaticCreation;
        /// <summary>
        /// Reached only when no cardholder came in through Input. Its CardholderGuid and
        /// CardholderName are the fallback sources for the cardholder.
        /// </summary>
        private readonly CredentialAssignmentPage m_wpCredentialAssignment;
        /// <summary>
        /// Marked as the creation page. It builds its tree through PreCreation.
        /// </summary>
        private readonly CreationSummaryPage m_wpCreationSummary;
        /// <summary>
        /// Marked as the finish page. It runs PostCreation and has no next page.
        /// </summary>
        private readonly CreationOutcomePage m_wpCreationOutcomes;
        /// <summary>
        /// Typed view of InputState. It stays null when no Input was given, and it becomes null
        /// when a non-Input value is assigned, because the setter uses as.
        /// </summary>
        private Input m_oInputState = null;

        #endregion

        #region Properties

        /// <summary>
        /// The base receives the value first, including null. Caption and thumbnail are set only on
        /// a non-null dialog.
        /// </summary>
        public override Lantedor.Windows.Controls.Wizards.IWizard WizardDialog
        {
            get => base.WizardDialog;
            set
            {
                base.WizardDialog = value;
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(TID.MainFrame_NewCredentialCommand);
                    value.Thumbnail = ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.Credentials);
                }
            }
        }

        /// <summary>
        /// Gets the initial wizard page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        protected override IWizardPage InitialWizardPage => m_wpCreationMode;

        /// <summary>
        /// Assigning null passes null to the base but leaves the earlier m_oInputState in place. A
        /// non-null value that is not an Input resets m_oInputState to null.
        /// </summary>
        public override object InputState
        {
            get => base.InputState;
            set
            {
                base.InputState = value;
                if (value != null)
                {
                    m_oInputState = value as Input;
                }
            }
        }

        /// <summary>
        /// True only for a supplied Input whose Cardholder is not Guid.Empty. This decides whether
        /// the assignment page is skipped and where the credential's cardholder comes from.
        /// </summary>
        private bool CreatedFromExistingCardholder => m_oInputState != null && !(m_oInputState.Cardholder.Equals(Guid.Empty));

        /// <summary>
        /// Looks the cardholder entity up again on every read when it came from Input. Otherwise it
        /// returns whatever name the assignment page holds.
        /// </summary>
        private string CardholderName
        {
            get
            {
                if (CreatedFromExistingCardholder)
                {
                    var oCardoholder = Proxy.EntityManager.GetEntity<IBOEntity>(m_oInputState.Cardholder);
                    // An Input cardholder that the entity manager cannot find shows as "?" instead
                    // of failing.
                    return (oCardoholder == null) ? "?" : oCardoholder.Name;
                }
                else
                {
                    return m_wpCredentialAssignment.CardholderName;
                }
            }
        }

        /// <summary>
        /// Starts from the current ParentPartition and replaces it only with the Input cardholder's
        /// first partition.
        /// </summary>
        private Guid CardholderPartition
        {
            get
            {
                var guidParentPartition = ParentPartition;
                if (CreatedFromExistingCardholder)
                {
                    var oCardholder = Proxy.EntityManager.GetEntity<IBOEntity>(m_oInputState.Cardholder);
                    if (oCardholder != null)
                    {
                        // For a cardholder with no partitions, FirstOrDefault yields Guid.Empty,
                        // which equals default(Guid), so the ParentPartition read above is
                        // returned unchanged.
                        var guidPartition = oCardholder.GetPartitions(true).FirstOrDefault();
                        if(guidPartition != default(Guid))
                        {
                            guidParentPartition = guidPartition;
                        }
                    }
                }
                return guidParentPartition;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AddCredentialWizardStateMachine"/> class.
        /// </summary>
        /// <param name="workspace">Type <see cref="IWorkspace"/></param>
        public AddCredentialWizardStateMachine(IWorkspace workspace)
            : base(workspace, EntityType.Credential, null)
        {
            // Navigation is not fixed here. Each page gets delegates that are evaluated when the
            // user clicks, so later changes to the mode or the Input are taken into account.
            m_wpCreationMode = new CredentialCreationModePage(this,
                                                              BackFromCreationMode,
                                                              NextFromCreationMode);

            m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);

            m_wpManualCreation = new ManualCredentialPage(this, BackFromManualCreation, NextFromManualCreation);

            m_wpAutomaticCreation = new AutomaticCredentialPage(this, BackFromAutomaticCreation, NextFromAutomaticCreation);

            m_wpCredentialAssignment = new CredentialAssignmentPage(this, BackFromAssignment, NextFromAssignment);

            m_wpCustomFields = new CustomFieldPage(this, EntityTypeToCreate, BackFromCustomField, NextFromCustomField);

            m_wpCreationSummary = new CreationSummaryPage(this, PreCreation, BackFromPreCreate, NextFromPreCreate);

            m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

            // Besides this flag, BackFromCreationMode also returns null, so the first page has no
            // previous page to go to.
            m_wpCreationMode.AcceptPrevious = false;

            // The summary page is flagged as the creation page and the outcome page as the finish
            // page; what the flags trigger is handled by those page types.
            m_wpCreationSummary.IsCreationPage = true;
            m_wpCreationOutcomes.IsFinishPage = true;

            // Must add pages to this collection in order to make them appear.
            WizardPages.Add(m_wpCreationMode);
            // Every page is added even though each path skips some; which ones are reached depends
            // only on the Back and Next delegates.
            WizardPages.Add(m_wpBasicInfoPage);
            WizardPages.Add(m_wpManualCreation);
            WizardPages.Add(m_wpAutomaticCreation);
            WizardPages.Add(m_wpCredentialAssignment);
            WizardPages.Add(m_wpCustomFields);
            WizardPages.Add(m_wpCreationSummary);
            WizardPages.Add(m_wpCreationOutcomes);
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Builds the pre-creation summary tree.
        /// </summary>
        /// <returns>Type <see cref="TreeViewItem" /></returns>
        public new TreeViewItem PreCreation()
        {
            // The mode picks which tree to build. Custom-field rows are then appended to the same
            // root item. Because this method is declared with new, the summary page uses it only
            // because the constructor passes it as a delegate.
            var pItem = m_wpCreationMode.IsManuallyCreated ? PreCreationForManualCredentials() : PreCreationForAutomaticCredentials();
            PreCustomFieldCreation(pItem, m_wpCustomFields);
            return pItem;
        }

        /// <summary>
        /// Entity creation.
        /// </summary>
        /// <remarks>
        /// Calls Proxy create entity method.
        /// </remarks>
        public new void PostCreation(ref AddEntityOutcome oOutcome)
        {
            // Like PreCreation, this hides the base method and is reached through the delegate
            // given to the outcome page. Only one branch runs per creation.
            if (m_wpCreationMode.IsManuallyCreated)
            {
                PostCreationForManualCredentials(ref oOutcome);
            }
            else
            {
                PostCreationForAutomaticCredentials(ref oOutcome);
            }
        }

        /// <summary>
        /// Mirrors the Next delegates so the step list matches the pages actually visited. Example:
        /// an Input cardholder, manual mode and no custom fields give five steps (mode, basic info,
        /// manual, summary, outcome). Without a cardholder the assignment step is added, making
        /// six.
        /// </summary>
        public override void PopulateStepTree()
        {
            var oSteps = new Collection<IWizardStep>
            {
                m_wpCreationMode.Step,
                m_wpBasicInfoPage.Step,
            };

            var guidCardholder = Guid.Empty;

            // Reads the base InputState directly instead of m_oInputState. A null or non-Input
            // value leaves guidCardholder empty, so the assignment step is listed.
            if (InputState != null)
            {
                if (InputState is Input oInput)
                {
                    guidCardholder = oInput.Cardholder;
                }
            }

            if (guidCardholder.Equals(Guid.Empty))
            {
                // Added before the creation-specific step because Next goes basic info, then
                // assignment, then manual or automatic.
                oSteps.Add(m_wpCredentialAssignment.Step);
            }

            if (m_wpCreationMode.IsManuallyCreated)
            {
                oSteps.Add(m_wpManualCreation.Step);
            }
            else
            {
                oSteps.Add(m_wpAutomaticCreation.Step);
            }

            if (m_wpCustomFields.HasCustomFields)
            {
                oSteps.Add(m_wpCustomFields.Step);
            }

            oSteps.Add(m_wpCreationSummary.Step);
            oSteps.Add(m_wpCreationOutcomes.Step);

            // Replaces the whole step collection. WizardDialog is dereferenced, so a dialog has to
            // be attached before this runs.
            WizardDialog.WizardSteps = oSteps;
        }
        #endregion

        #region Credential Mode page's events

        /// <summary>
        /// Provides the back page from <see cref="m_wpCreationMode" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromCreationMode() => null;

        /// <summary>
        /// Provides the next page from <see cref="m_wpCreationMode" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromCreationMode()
        {
            // With an Input cardholder, the partition is moved to the cardholder's one before
            // basic info is shown, so that page starts from it.
            if (CreatedFromExistingCardholder)
            {
                ParentPartition = CardholderPartition;
                // The name is filled in only when empty, so a name the user typed survives going
                // Back and Next again.
                if (string.IsNullOrEmpty(m_wpBasicInfoPage.EntityName))
                {
                    // Formats the cardholder's name into the localized new-credential template.
                    m_wpBasicInfoPage.EntityName = string.Format(TLanguage.GetString(TID._0NewCredential), CardholderName);
                }
            }
            // From basic info, an Input cardholder makes Next call NextFromAssignment directly and
            // skip the assignment page. The Back delegates of the manual and automatic pages
            // mirror that by returning to basic info.
            return m_wpBasicInfoPage;
        }
        #endregion

        #region Basic Info page's events
        /// <summary>
        /// Provides the back page from <see cref="m_wpBasicInfoPage" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromBasicInfo() => m_wpCreationMode;

        /// <summary>
        /// Provides the next page from <see cref="m_wpBasicInfoPage" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromBasicInfo() => CreatedFromExistingCardholder ? NextFromAssignment() : (IWizardPage)m_wpCredentialAssignment;
        #endregion

        #region Cardholder page's events
        /// <summary>
        /// Provides the back page from <see cref="m_wpCredentialAssignment" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromAssignment() => m_wpBasicInfoPage;

        /// <summary>
        /// Provides the next page from <see cref="m_wpCredentialAssignment" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromAssignment() => m_wpCreationMode.IsManuallyCreated ? (IWizardPage)m_wpManualCreation : m_wpAutomaticCreation;
        #endregion

        #region Manual Credential page's events
        /// <summary>
        /// Provides the back page from <see cref="m_wpManualCreation" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromManualCreation() => CreatedFromExistingCardholder ? m_wpBasicInfoPage : (IWizardPage)m_wpCredentialAssignment;

        /// <summary>
        /// Provides the next page from <see cref="m_wpManualCreation" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromManualCreation() => !m_wpCustomFields.HasCustomFields ? NextFromCustomField() : (IWizardPage)m_wpCustomFields;
        #endregion

        #region Automatic Credential page's events
        /// <summary>
        /// Provides the back page from <see cref="m_wpAutomaticCreation" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromAutomaticCreation() => CreatedFromExistingCardholder ? m_wpBasicInfoPage : (IWizardPage)m_wpCredentialAssignment;

        /// <summary>
        /// Provides the next page from <see cref="m_wpAutomaticCreation" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromAutomaticCreation() => !m_wpCustomFields.HasCustomFields ? NextFromCustomField() : (IWizardPage)m_wpCustomFields;
        #endregion

        #region custom fields page's events
        /// <summary>
        /// Provides the back page from <see cref="m_wpCustomFields" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromCustomField() => m_wpCreationMode.IsManuallyCreated ? m_wpManualCreation : (IWizardPage)m_wpAutomaticCreation;

        /// <summary>
        /// Provides the next page from <see cref="m_wpCustomFields" /> page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromCustomField() => m_wpCreationSummary;
        #endregion

        #region Pre-Creation's events
        /// <summary>
        /// Provides the back page from confirmation page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromPreCreate() => m_wpCustomFields.HasCustomFields ? m_wpCustomFields : (IWizardPage)BackFromCustomField();

        /// <summary>
        /// Provides the next page from confirmation page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromPreCreate() => m_wpCreationOutcomes;
        #endregion

        #region Post-Creation's events
        /// <summary>
        /// Provides the back page from result page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage BackFromPostCreate() => m_wpCreationSummary;

        /// <summary>
        /// Provides the next page from result page.
        /// </summary>
        /// <returns>Type <see cref="IWizardPage" /></returns>
        private IWizardPage NextFromPostCreate() => null;
        #endregion

        #region Summary
        /// <summary>
        /// Builds the pre-creation tree view for manual credential creation.
        /// </summary>
        /// <returns>Type <see cref="TreeViewItem" /></returns>
        private TreeViewItem PreCreationForManualCredentials()
        {
            // Builds one root item with name, type and cardholder rows, plus a partition row when
            // the feature check passes, giving four or five children.
            var item = CreateSummaryItem(null, TLanguage.GetString(TID.CreationSummary_BasicInformation));
            CreateSummaryItem(item, TLanguage.GetString(TID.Name), m_wpBasicInfoPage.EntityName);
            CreateSummaryItem(item, TLanguage.GetString(TID.CreationSummary_Type), m_wpManualCreation.TextualCredentialType);
            // The label comes from resource 101, while the value comes from CardholderName, which
            // covers both cardholder sources.
            CreateSummaryItem(item, TLanguage.GetString(101), CardholderName);
            // This check uses a literal feature key, whereas the automatic summary checks
            // FeatureName.Partition.
            if (FeatureAvailabilityManager.Instance.IsAvailable("9260e773-4d06-4778-99e6-a638b2e4e6e1"))
            {
                CreateSummaryItem(item, TLanguage.GetString(TID.Partition), m_wpBasicInfoPage.PartitionName);
            }
            // Expanded so the rows are visible without a click.
            item.IsExpanded = true;
            return item;
        }

        /// <summary>
        /// Builds the pre-creation tree view for automatic credential creation.
        /// </summary>
        /// <returns>Type <see cref="TreeViewItem" /></returns>
        private TreeViewItem PreCreationForAutomaticCredentials()
        {
            // All selected items share one root. With two items it gets 8 child rows, or 10 when
            // partitions are available.
            var item = CreateSummaryItem(null, TLanguage.GetString(TID.CreationSummary_AutomaticCreation));
            // Read once before the loop because each read may query the entity manager.
            var strCardHolderName = CardholderName;
            // An empty selection yields a root with no children.
            var lstSelectedItems = m_wpAutomaticCreation.SelectedItems;
            for (var i = 0; i < lstSelectedItems.Count; ++i)
            {
                // Assigns each item's EntityName from the total count, a 1-based position and the
                // basic-info name; the third of three items gets (3, 3, name).
                // PostCreationForAutomaticCredentials reads EntityName without setting it, so it
                // relies on this loop having run first.
                lstSelectedItems[i].SetEntityName(lstSelectedItems.Count, i + 1, m_wpBasicInfoPage.EntityName);
                CreateSummaryItem(item, TLanguage.GetString(TID.Name), lstSelectedItems[i].EntityName);
                CreateSummaryItem(item, TLanguage.GetString(TID.CreationSummary_Type), lstSelectedItems[i].TextualCredentialType);
                // "g" is the .NET short date and time pattern of the current culture.
                CreateSummaryItem(item, string.Format(TLanguage.GetString(TID.CreationSummary_AutomaticCtxDesc), lstSelectedItems[i].EventTimestamp.ToString("g")));
                CreateSummaryItem(item, TLanguage.GetString(TID.Cardholder), strCardHolderName);

                if (FeatureAvailabilityManager.Instance.IsAvailable(FeatureName.Partition))
                {
                    CreateSummaryItem(item, TLanguage.GetString(TID.Partition), m_wpBasicInfoPage.PartitionName);
                }
            }

            item.IsExpanded = true;

            return item;
        }

        #endregion

        #region Post Creation

        /// <summary>
        /// Creates the manual credential.
        /// </summary>
        /// <param name="oOutcome">The outcome.</param>
        private void PostCreationForManualCredentials(ref AddEntityOutcome oOutcome)
        {
            // Starts as the success text. It is replaced with a code string if a step fails.
            var bSuccess = true;
            var strAtomicOutcome = $"{TLanguage.GetString(TID.Done)} - {TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityTypeToCreate).NameResourceID)}";

            // A null result means nothing could be created. The failure code is then set and no
            // fields are assigned.
            var oCredential = Proxy.EntityManager.CreateEntity<TBOCredential>(EntityType.Credential);
            if (oCredential != null)
            {
                oCredential.Name = m_wpBasicInfoPage.EntityName;
                oCredential.Description = m_wpBasicInfoPage.EntityDescription;
                oCredential.CredentialType = m_wpManualCreation.CredentialType;
                oCredential.XmlData = m_wpManualCreation.XmlData;
                oCredential.UniqueID = m_wpManualCreation.UniqueID;
                // Every new credential starts Valid and is activated at the current UTC time.
                oCredential.AccessStatus = AccessStatus.Valid;
                oCredential.ActivationDate = DateTime.UtcNow;

                // An Input cardholder takes precedence over the assignment page. If neither gives
                // a non-empty Guid, Cardholder is left unassigned.
                if (CreatedFromExistingCardholder)
                {
                    oCredential.Cardholder = m_oInputState.Cardholder;
                }
                else if (!m_wpCredentialAssignment.CardholderGuid.Equals(Guid.Empty))
                {
                    oCredential.Cardholder = m_wpCredentialAssignment.CardholderGuid;
                }

                // Custom-field values are applied before the credential goes to AddToPartition.
                PostCustomFieldCreation(oCredential, m_wpCustomFields);

                // A false return marks the whole creation as failed. The out value is discarded.
                if (!m_wpBasicInfoPage.AddToPartition(oOutcome, oCredential, out _))
                {
                    bSuccess = false;
                    strAtomicOutcome = "0x00102";
                }
            }
            else
            {
                bSuccess = false;
                strAtomicOutcome = "0x00101";
            }

            if (bSuccess)
            {
                // Only on success is the credential's Guid recorded and are the manual page's user
                // settings saved.
                oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oCredential.EntityGuid, EntityType.Credential));
                m_wpManualCreation.SaveUserSettings();
            }
            else
            {
                // Failure empties CreatedEntities, dropping any entries already in the list.
                // Nothing in this method deletes entities.
                oOutcome.CreatedEntities.Clear();
            }

            // Exactly one atomic outcome is added. On failure it is the localized Error label
            // followed by the code string.
            oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(bSuccess, bSuccess ? strAtomicOutcome : $"{TLanguage.GetString(TID.Error)}: {strAtomicOutcome}"));
        }

        /// <summary>
        /// Creates the automatic credentials.
        /// </summary>
        /// <param name="oOutcome">The outcome.</param>
        private void PostCreationForAutomaticCredentials(ref AddEntityOutcome oOutcome)
        {
            var bSuccess = true;
            var strAtomicOutcome = $"{TLanguage.GetString(TID.Done)} - {TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityTypeToCreate).NameResourceID)}";

            var lstSelectedItems = m_wpAutomaticCreation.SelectedItems;

            // When the basic-info page reports a new partition, that partition is recorded as
            // created before any credential is made.
            var oPartition = m_wpBasicInfoPage.GetPartition(out var bNewPartition);
            if (bNewPartition)
            {
                if (oPartition != null)
                {
                    oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oPartition.EntityGuid, EntityType.Partition));
                }
                else
                {
                    // A null new partition fails the run before any credential is attempted,
                    // because the loop condition tests bSuccess.
                    bSuccess = false;
                    strAtomicOutcome = "0x00102";
                }
            }
            
            // An empty selection with no partition failure adds no credentials and no atomic
            // outcomes.
            for (var i = 0; bSuccess && i < lstSelectedItems.Count; i++)
            {
                var oCredential = Proxy.EntityManager.CreateEntity<TBOCredential>(EntityType.Credential);
                if (oCredential != null)
                {
                    oCredential.Name = lstSelectedItems[i].EntityName;
                    // An empty description is replaced per item with a localized text built from
                    // the event time in the "G" (general, long time) pattern.
                    oCredential.Description = string.IsNullOrEmpty(m_wpBasicInfoPage.EntityDescription) ?
                        string.Format(TLanguage.GetString(TID.NewCredentialDesc), lstSelectedItems[i].EventTimestamp.ToString("G"))
                        : m_wpBasicInfoPage.EntityDescription;
                    oCredential.CredentialType = lstSelectedItems[i].CredentialType;
                    oCredential.XmlData = lstSelectedItems[i].XmlData;
                    // The unique ID is taken from the item's Credential object, not from the item
                    // itself.
                    oCredential.UniqueID = lstSelectedItems[i].Credential.UniqueID;

                    oCredential.AccessStatus = AccessStatus.Valid;
                    oCredential.ActivationDate = DateTime.UtcNow;

                    // Same cardholder precedence as the manual path, applied to every credential
                    // in the batch.
                    if (CreatedFromExistingCardholder)
                    {
                        oCredential.Cardholder = m_oInputState.Cardholder;
                    }
                    else if (!m_wpCredentialAssignment.CardholderGuid.Equals(Guid.Empty))
                    {
                        oCredential.Cardholder = m_wpCredentialAssignment.CardholderGuid;
                    }

                    PostCustomFieldCreation(oCredential, m_wpCustomFields);

                    if (!m_wpBasicInfoPage.AddToPartition(oOutcome, oCredential, out _))
                    {
                        bSuccess = false;
                        strAtomicOutcome = $"0x00103 - ({lstSelectedItems[i].EntityName})";
                    }
                    else
                    {
                        // Each success overwrites strAtomicOutcome with a per-credential message
                        // and records the new Guid.
                        strAtomicOutcome = string.Format(TLanguage.GetString(TID.CardFormatPassedMSG), oCredential.Name);
                        oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(oCredential.EntityGuid, EntityType.Credential));
                    }
                }
                else
                {
                    bSuccess = false;
                    strAtomicOutcome = $"0x00105 - ({lstSelectedItems[i].EntityName})";
                }

                // Exits before the success outcome is added, so a failed item only appears in the
                // error added after the loop.
                if (!bSuccess)
                {
                    break;
                }

                // One success entry per created credential, in selection order.
                oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(true, strAtomicOutcome));
            }

            // Example: three items where the second fails leave one success outcome for the first
            // and one error for the second. CreatedEntities is cleared, including any new
            // partition and the first credential.
            if (!bSuccess)
            {
                oOutcome.CreatedEntities.Clear();
                oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, $"{TLanguage.GetString(TID.Error)}: {strAtomicOutcome}"));
            }
        }

        #endregion

        #endregion

        #region Structures
        /// <summary>
        /// Input passed through InputState. A Cardholder of Guid.Empty is treated the same as
        /// supplying no cardholder.
        /// </summary>
        public class Input
        {
            #region Fields

            /// <summary>
            /// Starts empty, which CreatedFromExistingCardholder treats as no cardholder.
            /// </summary>
            private Guid m_guidCardholder = Guid.Empty;

            #endregion

            #region Properties

            public Guid Cardholder
            {
                get => m_guidCardholder;
                set => m_guidCardholder = value;
            }

            #endregion

            #region Constructors

            /// <summary>
            /// Stores the given Guid as is. Guid.Empty is accepted and behaves as no cardholder.
            /// </summary>
            public Input(Guid guidCardholder)
            {
                m_guidCardholder = guidCardholder;
            }

            #endregion
        }
        #endregion
    }
}
