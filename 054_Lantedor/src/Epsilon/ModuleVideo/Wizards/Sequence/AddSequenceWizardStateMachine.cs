/*
 * Drives the creation of a sequence entity. If ShowWizardDialog is true at construction, a
 * two-page wizard is built: a basic info page, then a creation outcome page, linked by the Back
 * and Next methods below. CreateEntity and the outcome page both go through PostCreation.
 * PostCreation makes the sequence with the entity manager and passes it to the base class's
 * post-creation step.
 */
using Lantedor.Epsilon.Common.Interfaces.VideoDomain.BusinessObjects;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Wizards.Sequence
{
    /// <summary>
    /// Wizard triggered to create a new sequence entity.
    /// </summary>
    [EntityWizard(EntityType.Sequence)]
    public sealed class AddSequenceWizardStateMachine : AddEntityWizardStateMachine
    {
        /// <summary>
        /// Assigned only when the wizard dialog is shown at construction; otherwise it stays null.
        /// </summary>
        readonly CreationOutcomePage m_wpCreationOutcomes;

        #region AddEntityWizardStateMachine overrides
        public override bool ShowWizardDialog
        {
            // The dialog is needed when there are custom fields to fill in, or when the entity
            // cannot be added to the partition directly.
            get { return HasCustomFields || !CanAddToPartition; }
        }

        public override Lantedor.Windows.Controls.Wizards.IWizard WizardDialog
        {
            get => base.WizardDialog;
            // Besides storing the dialog, the setter gives it its caption and large thumbnail;
            // assigning null only stores null.
            set
            {
                base.WizardDialog = value;
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(5083);
                    value.Thumbnail = (ImageSource)ImageProvider.GetImageSource(Images.LargeImage.S21);
                }
            }
        }

        protected override IWizardPage InitialWizardPage
        {
            get { return m_wpBasicInfoPage; }
        }
        #endregion

        #region Wizard pages management

        public AddSequenceWizardStateMachine(IWorkspace workspace)
            : base(workspace, EntityType.Sequence, null)
        {
            // Evaluated once, after the base constructor has run, so the pages exist only if a
            // dialog was needed at that point.
            if (ShowWizardDialog)
            {
                m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);
                // The outcome page is given PostCreation as the method that performs the creation.
                m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

                // Set pages' options
                m_wpBasicInfoPage.AcceptPrevious = false;
                m_wpBasicInfoPage.IsCreationPage = true;
                m_wpCreationOutcomes.IsFinishPage = true;

                //Add pages to the series
                WizardPages.Add(m_wpBasicInfoPage);
                // Pages are added in navigation order, basic info first.
                WizardPages.Add(m_wpCreationOutcomes);
            }
        }

        /// <summary>
        /// Creates the entity directly through PostCreation, without going through any page.
        /// </summary>
        public override void CreateEntity(AddEntityOutcome outcome)
        {
            PostCreation(ref outcome);
        }

        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            // Add specific setting from the wizard...
            string strExtraErrorMessage = string.Empty;
            // The sequence is created with no extra settings, and the extra error message stays
            // empty, so post-processing adds no sequence-specific error text.
            IBOSequence sequence = Proxy.EntityManager.CreateEntity<IBOSequence>(EntityType.Sequence);

            // Post processing
            base.PostCreation(ref oOutcome, sequence, strExtraErrorMessage);
        }

        /// <summary>
        /// Builds a summary tree: a root item with two children showing the entered entity name and
        /// partition name, all using the PianoGlassTreeViewItem style, returned expanded. It reads
        /// the basic info page, so it needs the pages built in the constructor.
        /// </summary>
        public TreeViewItem PreCreation()
        {
            TreeViewItem result = new TreeViewItem()
            {
                Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem"),
                Header = TLanguage.GetString(4976)
            };

            // Main Info
            TreeViewItem item = new TreeViewItem();
            item.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            item.Header = $"{TLanguage.GetString(239)}: {m_wpBasicInfoPage.EntityName}";
            result.Items.Add(item);

            item = new TreeViewItem();
            item.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            item.Header = $"{TLanguage.GetString(290)}: {m_wpBasicInfoPage.PartitionName}";
            result.Items.Add(item);

            result.IsExpanded = true;

            return result;
        }
        #endregion

        #region Wizard pages navigation management

        /// <summary>
        /// Returning null means there is no page before basic info.
        /// </summary>
        private IWizardPage BackFromBasicInfo()
        {
            return null;
        }

        /// <summary>
        /// Going back from the outcome page returns to basic info.
        /// </summary>
        private IWizardPage BackFromPostCreate()
        {
            return m_wpBasicInfoPage;
        }

        private IWizardPage NextFromBasicInfo()
        {
            return m_wpCreationOutcomes;
        }

        /// <summary>
        /// No page follows the outcome page, which is marked as the finish page.
        /// </summary>
        private IWizardPage NextFromPostCreate()
        {
            return null;
        }
        #endregion
    }
}
