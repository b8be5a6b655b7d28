using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.AccessPointRule
{
    /// <summary>
    /// Specific informations for access point rule step.
    /// </summary>
    public partial class AccessPointRuleInfoPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        /// <summary>
        /// Gets or sets the schedule guid.
        /// </summary>
        /// <value>The schedule guid.</value>
        public Guid ScheduleGuid
        {
            get { return (Guid)GetValue(ScheduleGuidProperty); }
            set { SetValue(ScheduleGuidProperty, value); }
        }

        /// <summary>
        /// Schedule guid dependency property
        /// </summary>
        public static readonly DependencyProperty ScheduleGuidProperty = DependencyProperty.Register("ScheduleGuid", typeof(Guid), typeof(AccessPointRuleInfoPage), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// get the title of the page
        /// </summary>
        public override string StepTitle
        {
            get
            {
                return TLanguage.GetString(560);//Specific information
            }
        }

        public AccessPointRuleInfoPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates m_cbSchedule.
            InitializeScheduleCombo();
        }

        /// <summary>
        /// Sets the step title and clears the step subtitle of the wizard dialog.
        /// </summary>
        public override void BeforeShowing()
        {
            // This requires the state machine's WizardDialog to be assigned before the page is
            // shown.
            StateMachine.WizardDialog.StepTitle = StepTitle;
            // The subtitle is cleared so none from a previous step remains.
            StateMachine.WizardDialog.StepSubtitle = "";
        }

        private void InitializeScheduleCombo()
        {
            m_cbSchedule.Initialize(Workspace);
            m_cbSchedule.ViewType = typeof(EntityBrowserFlatView);
            m_cbSchedule.ClearFilter();
            m_cbSchedule.EntityTypes.Clear();
            m_cbSchedule.ViewType = typeof(EntityBrowserFlatView);
            // Only schedules of the access type are listed.
            m_cbSchedule.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.Access });
            m_cbSchedule.SelectableEntityTypes.Clear();
            // Only schedules can be picked in the combo.
            m_cbSchedule.SelectableEntityTypes.Add(EntityType.Schedule);
            m_cbSchedule.AllowSynchronizedEntities = true;
            m_cbSchedule.Refresh();

            // The default selection is the always schedule. It is made after the filters are set
            // and the list is refreshed.
            m_cbSchedule.SelectEntity(Lantedor.Synergis.Common.Guids.AlwaysSchedule);
        }
    }
}
