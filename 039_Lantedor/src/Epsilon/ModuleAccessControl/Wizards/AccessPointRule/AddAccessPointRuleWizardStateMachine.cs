/*
 * Drives the wizard that creates an access point rule through five pages: basic info, schedule
 * selection, custom fields, a creation summary and a creation outcome. Each page is built with a
 * pair of private back/next delegates, so navigation is decided only when the user moves, and the
 * custom-field page is skipped when it has no fields. PreCreation builds the summary tree from the
 * values entered on earlier pages. PostCreation then creates the entity, assigns the chosen
 * schedule GUID and hands the result to the base class's PostCreation overload.
 */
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
using TreeView = System.Windows.Controls.TreeView;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.AccessPointRule
{
    /// <summary>
    /// Access point rule creation wizard state machine
    /// </summary>
    [EntityWizard(EntityType.AccessPointRule)]
    public class AddAccessPointRuleWizardStateMachine : AddEntityWizardStateMachine
    {
        /// <summary>
        /// Holds the schedule-selection page, whose ScheduleGuid is read twice: by PreCreation for
        /// the summary and by PostCreation for the new rule.
        /// </summary>
        private readonly AccessPointRuleInfoPage m_wpAccessPointRuleInfo;
        private readonly CreationOutcomePage m_wpCreationOutcomes;
        private readonly CreationSummaryPage m_wpCreationSummary;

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
                // The base property is assigned first; caption and thumbnail are set only for a
                // non-null dialog, so assigning null just detaches it.
                base.WizardDialog = value;

                if (value != null)
                {
                    value.Caption = TLanguage.GetString(561); //access point rule
                    value.Thumbnail = ImageProvider.GetImageSource(Images.LargeImage.AccessPointRuleCreation);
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
        /// Entry point
        /// </summary>
        /// <param name="workspace"></param>
        public AddAccessPointRuleWizardStateMachine(IWorkspace workspace) : base(workspace, EntityType.AccessPointRule, null)
        {
            // The back/next methods passed here are called only at navigation time, so they can
            // refer to pages constructed on the following lines.
            m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);
            m_wpAccessPointRuleInfo = new AccessPointRuleInfoPage(this, BackFromAPRInfo, NextFromAPRInfo);
            m_wpCustomFields = new CustomFieldPage(this, EntityTypeToCreate, BackFromCustomField, NextFromCustomField);
            m_wpCreationSummary = new CreationSummaryPage(this, PreCreation, BackFromPreCreate, NextFromPreCreate);
            m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

            // BackFromBasicInfo returns null, making this the first page with no predecessor.
            m_wpBasicInfoPage.AcceptPrevious = false;
            // The summary page is flagged as the creation step and the outcome page as the finish
            // step, matching the PreCreation and PostCreation delegates they were given.
            m_wpCreationSummary.IsCreationPage = true;

            m_wpCreationOutcomes.IsFinishPage = true;

            // Pages are registered in the same order the next delegates walk through them.
            WizardPages.Add(m_wpBasicInfoPage);
            WizardPages.Add(m_wpAccessPointRuleInfo);
            WizardPages.Add(m_wpCustomFields);
            WizardPages.Add(m_wpCreationSummary);
            WizardPages.Add(m_wpCreationOutcomes);
        }

        /// <summary>
        /// This function will be called right after effectively creating the entity with the datastore
        /// </summary>
        /// <param name="oOutcome"></param>
        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            var strFailedFields = string.Empty;
            // If creation returns null the schedule is not assigned, but the base overload is
            // still called with the null entity and an empty failed-fields string.
            var newAccessPointRule = Proxy.EntityManager.CreateEntity<IBOAccessPointRule>(EntityType.AccessPointRule);

            if (newAccessPointRule != null)
            {
                // Copies the GUID chosen on the schedule page into the new rule before the base
                // overload finishes creation.
                newAccessPointRule.Schedule = m_wpAccessPointRuleInfo.ScheduleGuid;
            }

            PostCreation(ref oOutcome, newAccessPointRule, strFailedFields);
        }


        /// <summary>
        /// Use this function to get a TreeView containing the proper items.
        /// </summary>
        /// <returns>The TreeView associated with the summary page.</returns>
        public TreeViewItem PreCreation()
        {
            var glassTreeViewItemStyle = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");

            var rootItem = new TreeViewItem
                               {
                                   Style = glassTreeViewItemStyle,
                                   Header = TLanguage.GetString(95), //Creation summary
                               };

            var nameInfo = new TreeViewItem
            {
                Style = glassTreeViewItemStyle,
                Header = string.Format("{0}: {1}",
                                     TLanguage.GetString(239), //Name
                                     m_wpBasicInfoPage.EntityName)
            };

            rootItem.Items.Add(nameInfo);

            // When no schedule is found for the GUID, the schedule line is left out of the summary
            // instead of showing an empty name.
            var ruleSchedule = Proxy.EntityManager.GetEntity<IBOSchedule>(m_wpAccessPointRuleInfo.ScheduleGuid);

            if (ruleSchedule != null)
            {
                var scheduleItem = new TreeViewItem
                {
                    Style = glassTreeViewItemStyle,
                    Header = string.Format("{0}: {1}",
                                             TLanguage.GetString(97), //Schedule
                                             ruleSchedule.Name)
                };

                rootItem.Items.Add(scheduleItem);
            }

            // The partition line appears only when the feature identified by this fixed GUID is
            // available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(new[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                var partitionItem = new TreeViewItem
                {
                    Style = glassTreeViewItemStyle,
                    Header = string.Format("{0}: {1}",
                        TLanguage.GetString(290),
                        m_wpBasicInfoPage.PartitionName)
                };
                rootItem.Items.Add(partitionItem);
            }
            

            // Custom-field entries are appended after the built-in lines, and the root is expanded
            // so the whole summary shows at once.
            PreCustomFieldCreation(rootItem, m_wpCustomFields);

            rootItem.IsExpanded = true;

            return rootItem;
        }


        private IWizardPage BackFromAPRInfo()
        {
            return m_wpBasicInfoPage;
        }

        private IWizardPage BackFromBasicInfo()
        {
            // Null means there is no page before the basic info page.
            return null;
        }

        private IWizardPage BackFromCustomField()
        {
            return m_wpAccessPointRuleInfo;
        }

        private IWizardPage BackFromPostCreate()
        {
            return m_wpCreationSummary;
        }

        private IWizardPage BackFromPreCreate()
        {
            // Skips an empty custom-field page on the way back; for example, with no custom
            // fields, Back from the summary goes straight to the schedule page through
            // BackFromCustomField.
            return m_wpCustomFields.HasCustomFields ? m_wpCustomFields : BackFromCustomField();
        }

        private IWizardPage NextFromAPRInfo()
        {
            // Mirror of BackFromPreCreate: with no custom fields, Next from the schedule page goes
            // straight to the summary through NextFromCustomField.
            return m_wpCustomFields.HasCustomFields ? m_wpCustomFields : NextFromCustomField();
        }

        private IWizardPage NextFromBasicInfo()
        {
            return m_wpAccessPointRuleInfo;
        }

        private IWizardPage NextFromCustomField()
        {
            return m_wpCreationSummary;
        }

        private IWizardPage NextFromPostCreate()
        {
            // Null means there is no page after the outcome page.
            return null;
        }

        private IWizardPage NextFromPreCreate()
        {
            // Moving forward from the summary leads to the outcome page, whose PostCreation
            // delegate performs the actual creation.
            return m_wpCreationOutcomes;
        }
    }
}
