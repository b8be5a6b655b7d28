using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;
using IWizard = Lantedor.Windows.Controls.Wizards.IWizard;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Badge
{
    /// <summary>
    /// Badge creation wizard state machine.
    /// </summary>
    [EntityWizard(EntityType.Badge)]
    public sealed class AddBadgeWizardStateMachine : AddEntityWizardStateMachine
    {
        private readonly CreationOutcomePage m_wpCreationOutcomes;
        /// <summary>
        /// Gets or sets the wizard dialog that is managing the wizard.
        /// </summary>
        /// <value>The wizard dialog.</value>
        public override IWizard WizardDialog
        {
            get
            {
                return base.WizardDialog;
            }
            set
            {
                base.WizardDialog = value;

                // Caption and thumbnail are set only when a dialog is assigned; assigning null
                // only passes through to the base.
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(2187); //Add badge
                    value.Thumbnail = ImageProvider.GetImageSource(Images.LargeImage.BadgeAdd);
                }
            }
        }

        /// <summary>
        /// Hook from StateMachineBase
        /// </summary>
        /// <value>The initial wizard page.</value>
        protected override IWizardPage InitialWizardPage
        {
            get { return m_wpBasicInfoPage; }
        }

        /// <summary>
        /// Gets a value indicating whether [show wizard dialog].
        /// </summary>
        /// <value><c>true</c> if [show wizard dialog]; otherwise, <c>false</c>.</value>
        public override bool ShowWizardDialog
        {
            get
            {
                // The dialog is shown only when CanAddToPartition is false. When it is true, the
                // constructor builds no pages.
                return !CanAddToPartition;
            }
        }

        /// <summary>
        /// Entry point
        /// </summary>
        /// <param name="workspace">
        /// Workspace from which the wizard originates.
        /// </param>
        public AddBadgeWizardStateMachine(IWorkspace workspace) : base(workspace, EntityType.Badge, null)
        {
            // Without the dialog, both page fields stay null. InitialWizardPage then returns null,
            // and PreCreation, which reads the basic info page, cannot be used.
            if (ShowWizardDialog)
            {
                m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);

                m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate,
                                                               NextFromPostCreate);

                // This is the first page of the wizard; BackFromBasicInfo also returns null.
                m_wpBasicInfoPage.AcceptPrevious = false;
                // There is no summary page here, so the basic info page carries the creation flag.
                m_wpBasicInfoPage.IsCreationPage = true;

                m_wpCreationOutcomes.IsFinishPage = true;

                // There are only two steps: basic info, then the creation outcome.
                WizardPages.Add(m_wpBasicInfoPage);
                WizardPages.Add(m_wpCreationOutcomes);
            }
        }

        /// <summary>
        /// Use this function to get a treeview containing the proper items.
        /// </summary>
        /// <returns>The treeview associated with the summary page.</returns>
        public TreeViewItem PreCreation()
        {
            var rootItem = new TreeViewItem
                               {
                                   Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                                   Header = TLanguage.GetString(2184), //Badge
                               };
            var child = new TreeViewItem
            {
                Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                Header = string.Format("{0}: {1}",
                                     TLanguage.GetString(290),
                                     m_wpBasicInfoPage.PartitionName)
            };

            // The single child line holds the partition name chosen on the basic info page.
            rootItem.Items.Add(child);

            rootItem.IsExpanded = true;
            return rootItem;
        }


        /// <summary>
        /// This function will be called right after effectively creating the entity with the datastore
        /// </summary>
        /// <param name="oOutcome"></param>
        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            // This stays empty, because no field values are applied to the badge here before the
            // base PostCreation takes over.
            var strFailedFields = string.Empty;
            var badge = Proxy.EntityManager.CreateEntity<IBOBadge>(EntityType.Badge);

            PostCreation(ref oOutcome, badge, strFailedFields);
        }

        public override void CreateEntity(AddEntityOutcome outcome)
        {
            // Creating without the dialog goes through the same path as the outcome page.
            PostCreation(ref outcome);
        }


        private IWizardPage BackFromBasicInfo()
        {
            return null;
        }

        private IWizardPage NextFromBasicInfo()
        {
            return m_wpCreationOutcomes;
        }
        private IWizardPage BackFromPostCreate()
        {
            return m_wpBasicInfoPage;
        }

        private IWizardPage NextFromPostCreate()
        {
            return null;
        }
    }
}
