/*
 * Runs a five-page wizard that creates an intrusion area. The pages are basic info, intrusion area
 * info, optional custom fields, a creation summary and an outcome page. The constructor gives each
 * page a pair of back/next callbacks, and each callback returns the neighbouring page or null at
 * either end. The summary page calls PreCreation to build a tree of the entered values. The
 * outcome page calls PostCreation, which creates the entity from the values held by the basic-info
 * and area-info pages and hands it to the base overload along with the outcome.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Directory.Proxy.BO;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Resources;
using Lantedor.IntrusionDetection.DataModel.BO;
using Lantedor.IntrusionDetection.DataModel.Entities;
using Lantedor.IntrusionDetection.Resources.Properties;
using Lantedor.IntrusionDetection.Windows.Controls.Wizards;
using Lantedor.IntrusionDetection.Windows.Controls.Wizards.IntrusionArea;
using Lantedor.Platform.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sdk.Entities;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using EntityOwnershipInfo = Lantedor.Synergis.Common.EntityOwnershipInfo;
using Lantedor.Synergis.Common.Properties;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Server.Commands;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;


namespace Lantedor.Epsilon.ModuleIntrusionDetection.Wizards.IntrusionArea
{
    /// <summary>
    /// Represents the state machine for adding an IntrusionArea.
    /// </summary>
    [EntityWizard(EntityType.IntrusionArea)]
    public sealed class AddIntrusionAreaWizardStateMachine : AddEntityWizardStateMachine
    {
        #region Members

        //// Wizard Pages

        private readonly CreationSummaryPage m_wpCreationSummary;
        private readonly CreationOutcomePage m_wpCreationOutcomes;

        //// Intrusion zone type page
        private readonly IntrusionAreaInfoPage m_wpIntrusionAreaInfo;

        #endregion

        #region Properties

        public override IWizard WizardDialog 
        { 
            get { return base.WizardDialog; } 
            // Caption and thumbnail are applied only when a non-null dialog is assigned; assigning
            // null just forwards to the base setter.
            set 
            { 
                base.WizardDialog = value;
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(5313);
                    value.Thumbnail = (ImageSource)ImageProvider.GetImageSource(Images.LargeImage.IntrusionArea);
                }
            }
        }

        /// <summary>
        /// The wizard starts on the basic-info page, which is also the first page added and the
        /// only one whose Back callback returns null.
        /// </summary>
        protected override IWizardPage InitialWizardPage
        {
            get { return m_wpBasicInfoPage; }
        }

        #endregion

        #region Constructor



        /// <summary>
        /// Every page receives its own back/next callbacks, and the WizardPages.Add order below
        /// matches the Next navigation order, including the optional custom-field page.
        /// </summary>
        public AddIntrusionAreaWizardStateMachine(IWorkspace workspace)
            : base(workspace, EntityType.IntrusionArea, null)
        {
            //// Page construction
            m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);
            m_wpIntrusionAreaInfo = new IntrusionAreaInfoPage(this, BackFromIntrusionAreaInfo, NextFromIntrusionAreaInfo);
            m_wpCustomFields = new CustomFieldPage(this, EntityTypeToCreate, BackFromCustomField, NextFromCustomField);
            // PreCreation is handed to the summary page so that it can render the tree of values
            // before creation.
            m_wpCreationSummary = new CreationSummaryPage(this, PreCreation, BackFromPreCreate, NextFromPreCreate);
            // PostCreation is handed to the outcome page, which performs the actual entity
            // creation.
            m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

            m_wpBasicInfoPage.AcceptPrevious = false;

            //// Create Page
            m_wpCreationSummary.IsCreationPage = true;

            //// Final page
            m_wpCreationOutcomes.IsFinishPage = true;

            WizardPages.Add(m_wpBasicInfoPage);
            WizardPages.Add(m_wpIntrusionAreaInfo);
            WizardPages.Add(m_wpCustomFields);
            WizardPages.Add(m_wpCreationSummary);
            WizardPages.Add(m_wpCreationOutcomes);
        }
        #endregion

        #region Wizards functions

        /// <summary>
        /// This function can generate all the TreeViewItems needed to display for the pre-creation.
        /// It calls its members' pages to extract the information.
        /// </summary>
        /// <returns>The selection tree.</returns>
        public TreeViewItem PreCreation()
        {
            // Every row uses the same tree item style, and its header is a localized label
            // followed by the entered value.
            TreeViewItem tvRoot = new TreeViewItem
            {
                Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                Header = TLanguage.GetString(5314)
            };

            TreeViewItem tviName = new TreeViewItem
            {
                Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                Header = string.Format("{0}: {1}", TLanguage.GetString(239), m_wpBasicInfoPage.EntityName)
            };
            tvRoot.Items.Add(tviName);

            // If the selected unit id does not resolve to an entity, the unit row is left out
            // rather than shown empty.
            IBOIntrusionUnit unit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(m_wpIntrusionAreaInfo.IntrusionUnit);
            if (unit is object)
            {
                TreeViewItem tviIntrusionUnit = new TreeViewItem
                {
                    Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                    Header = string.Format("{0}: {1}", TLanguage.GetString(5861), unit.Name)
                };
                tvRoot.Items.Add(tviIntrusionUnit);
            }

            TreeViewItem tviUniqueIdentifier = new TreeViewItem
            {
                Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                Header = string.Format("{0}: {1}", TLanguage.GetString(2134), m_wpIntrusionAreaInfo.IntrusionAreaUniqueIdentifier)
            };
            tvRoot.Items.Add(tviUniqueIdentifier);

            // The partition row appears only when the feature keyed by this identifier is
            // available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(new[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                TreeViewItem tviPartition = new TreeViewItem
                {
                    Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                    Header = string.Format("{0}: {1}", TLanguage.GetString(290), m_wpBasicInfoPage.PartitionName)
                };
                tvRoot.Items.Add(tviPartition);
            }

            // Custom field rows come after the fixed rows, and the root is expanded so the summary
            // shows every value at once.
            PreCustomFieldCreation(tvRoot, m_wpCustomFields);
            tvRoot.IsExpanded = true;
            return tvRoot;
        }

        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            // Nothing in this method reassigns szResult, so the base overload receives an empty
            // string.
            string szResult = string.Empty;

            IBOIntrusionArea newIntrusionArea = Proxy.EntityManager.CreateEntity<IBOIntrusionArea>(EntityType.IntrusionArea);

            // When CreateEntity returns null, property assignment is skipped, but the null entity
            // is still passed to the base overload together with the ref outcome.
            if (newIntrusionArea is object)
            {
                // STEP #1: Create the intrusion area entity, and set its properties accordingly
                newIntrusionArea.Name = m_wpBasicInfoPage.EntityName;
                newIntrusionArea.Description = m_wpBasicInfoPage.EntityDescription;
                newIntrusionArea.IntrusionUnit = m_wpIntrusionAreaInfo.IntrusionUnit;
                // The unique identifier typed on the area-info page becomes the entity's physical
                // name.
                newIntrusionArea.PhysicalName = m_wpIntrusionAreaInfo.IntrusionAreaUniqueIdentifier;
                // The owner record combines the external system id and the application guid from
                // the area-info page with the SynPath system type.
                newIntrusionArea.AddOwner(new EntityOwnershipInfo(m_wpIntrusionAreaInfo.ExternalSystemId, ExternalSystemType.SynPath, m_wpIntrusionAreaInfo.ApplicationGuid));
            }

            PostCreation(ref oOutcome, newIntrusionArea, szResult);
        }

        #endregion

        #region Wizard - Side Navigation

        /// <summary>
        /// Returning null marks this as the first page, so there is no page before it.
        /// </summary>
        private IWizardPage BackFromBasicInfo()
        {
            // First page function
            return null;
        }
        
        private IWizardPage NextFromBasicInfo()
        {
            return m_wpIntrusionAreaInfo;
        }

        private IWizardPage BackFromIntrusionAreaInfo()
        {
            return m_wpBasicInfoPage;
        }

        private IWizardPage NextFromIntrusionAreaInfo()
        {
            // When there are no custom fields, the page is skipped by calling NextFromCustomField
            // directly. For example, with HasCustomFields false, Next from area info goes straight
            // to the creation summary.
            return m_wpCustomFields.HasCustomFields ? (IWizardPage) m_wpCustomFields : NextFromCustomField();
        }

        private IWizardPage BackFromCustomField()
        {
            return m_wpIntrusionAreaInfo;
        }

        private IWizardPage NextFromCustomField()
        {
            return m_wpCreationSummary;
        }
        
        private IWizardPage BackFromPreCreate()
        {
            // This mirrors the skip in NextFromIntrusionAreaInfo. Without custom fields,
            // BackFromCustomField sends the user from the summary back to the area-info page.
            return m_wpCustomFields.HasCustomFields ? (IWizardPage) m_wpCustomFields : BackFromCustomField();
        }

        private IWizardPage NextFromPreCreate()
        {
            return m_wpCreationOutcomes;
        }
        
        /// <summary>
        /// From the outcome page, Back returns to the summary page.
        /// </summary>
        private IWizardPage BackFromPostCreate()
        {
            return m_wpCreationSummary;
        } 
        
        /// <summary>
        /// Returning null marks the outcome page as the end of the wizard.
        /// </summary>
        private IWizardPage NextFromPostCreate()
        {
            // Last page function
            return null;
        }
        #endregion
    }
}
