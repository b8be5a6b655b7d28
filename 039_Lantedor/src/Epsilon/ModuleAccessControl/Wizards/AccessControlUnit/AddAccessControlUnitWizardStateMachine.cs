using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.AccessControlUnit
{
    /// <summary>
    /// State machine for the add access control unit wizard
    /// </summary>
    [EntityWizard(EntityType.AccessControlUnit)]
    public class AddAccessControlUnitWizardStateMachine : AddEntityWizardStateMachine
    {
        /// <summary>
        /// Navigation order is fixed: unit info, then creation summary, then progress.
        /// </summary>
        private readonly UnitInfoPage m_wpUnitInfo;
        private readonly CreationSummaryPage m_wpCreationSummary;
        private readonly UnitProgressPage m_wpUnitProgress;

        /// <summary>
        /// Gets or sets the input state of the wizard.
        /// </summary>
        /// <remarks>This can be used to pass in some infomation to the wizard.</remarks>
        public override object InputState
        {
            set
            {
                // The base value is stored first so the getter returns it even when the page is
                // not built yet.
                base.InputState = value;
                // Anything other than an InputStateBlob is passed as null, which clears the page's
                // stored blob and leaves the access manager unchanged.
                m_wpUnitInfo?.ProcessInputState(value as AccessControl.Interfaces.Wizards.InputStateBlob);
            }

            get => base.InputState;
        }

        /// <summary>
        /// Gets or sets the wizard dialog.
        /// </summary>
        public override IWizard WizardDialog
        {
            get => base.WizardDialog;
            set
            {
                base.WizardDialog = value;
                if (value != null)
                {
                    // The caption and thumbnail are applied only when a dialog is attached;
                    // setting null only clears the base value.
                    value.Caption = TLanguage.GetString(534);
                    value.Thumbnail = (System.Windows.Media.ImageSource)ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.LargeImage.AddAccessUnit);
                }
            }
        }

        /// <summary>
        /// Gets the initial wizard page used by the wizard.
        /// </summary>
        protected override IWizardPage InitialWizardPage => m_wpUnitInfo;

        /// <summary>
        /// Initialize a new instance of the AddAccessControlUnitWizardStateMachine class.
        /// </summary>
        /// <param name="workspace">The workspace</param>
        public AddAccessControlUnitWizardStateMachine(IWorkspace workspace) : base(workspace, EntityType.AccessControlUnit, null)
        {
            // The page gets the process-wide DeviceExtensionManager instance, the same one used
            // for enrollment error text.
            m_wpUnitInfo = new UnitInfoPage(this, BackFromUnitInfo, NextFromUnitInfo, DeviceExtensionManager.Instance);
            m_wpCreationSummary = new CreationSummaryPage(this, BuildSummaryTreeView,
                BackFromPreCreate, NextFromPreCreate);

            // Add page to confirm creation with cancel and create button
            // Add page to show progress of the entity during the creation
            m_wpUnitProgress = new UnitProgressPage(this,
                BackFromProgress, NextFromProgress, GetAddParam, OnUnitEnrollmentError);

            // The first page has no way back, and the progress page cannot go back or be cancelled
            // once creation has started.
            m_wpUnitInfo.AcceptPrevious = false;
            // Reaching the summary's next step is what triggers the creation, so the summary sits
            // between input and progress.
            m_wpCreationSummary.IsCreationPage = true;
            m_wpUnitProgress.AcceptPrevious = false;
            m_wpUnitProgress.IsFinishPage = true;
            m_wpUnitProgress.AcceptCancel = false;

            WizardPages.Add(m_wpUnitInfo);
            WizardPages.Add(m_wpCreationSummary);
            WizardPages.Add(m_wpUnitProgress);
        }

        /// <summary>
        /// Turns a unit type and raw error code into the text the device extension defines for it.
        /// </summary>
        private static string OnUnitEnrollmentError(byte unitType, int errorCode)
        {
	        return DeviceExtensionManager.Instance.GetDeviceSpecificErrorCode(unitType, errorCode);
        }

        /// <summary>
        /// Retrieve the creation command parameters.
        /// </summary>
        /// <param name="guidApp">The access manager Guid.</param>
        /// <param name="partitionId">Area's partition. (unused for access control units)</param>
        /// <param name="areaId">Area of the unit. (unused for access control units)</param>
        /// <param name="addUnitInfo">The unit specific configuration information</param>
        public void GetAddParam(out Guid guidApp, out Guid partitionId, out Guid areaId, out Lantedor.Synergis.Routables.Actions.Unit.AddUnitInfo addUnitInfo)
        {
            // The access manager role chosen on the first page is the application that receives
            // the unit.
            guidApp = m_wpUnitInfo.ApplicationGuid;
            // This is null when the chosen unit type has no manual enrollment control.
            addUnitInfo = m_wpUnitInfo.ManualEnrollmentInfo?.EnrollmentInfo;

            // Units are not placed in an area or partition, so both are always empty.
            areaId = Guid.Empty;
            partitionId = Guid.Empty;
        }

        private System.Windows.Controls.TreeViewItem BuildSummaryTreeView()
        {
            var oTreeViewItem = new CreationSummaryBuilder((System.Windows.Style)System.Windows.Application.Current.FindResource("PianoGlassTreeViewItem"));
            oTreeViewItem.BuildRoot(104);

            // The role may not be found in the entity cache; the summary then shows the label
            // without a name.
            var role = (this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(m_wpUnitInfo.ApplicationGuid));
            if (role != null)
            {
                oTreeViewItem.BuildChildren(369, role.Name);
            }
            else
            {
                oTreeViewItem.BuildChildren(369);
            }

            return oTreeViewItem.Root;
        }

        /// <summary>
        /// Returning null means there is no page before the first one.
        /// </summary>
        private static IWizardPage BackFromUnitInfo()
        {
            return null;
        }

        private IWizardPage NextFromUnitInfo()
        {
            return m_wpCreationSummary;
        }

        private IWizardPage BackFromPreCreate()
        {
            return m_wpUnitInfo;
        }

        private IWizardPage NextFromPreCreate()
        {
            return m_wpUnitProgress;
        }

        private IWizardPage BackFromProgress()
        {
            return m_wpCreationSummary;
        }

        /// <summary>
        /// Returning null ends the wizard after the progress page.
        /// </summary>
        private IWizardPage NextFromProgress()
        {
            return null;
        }
    }
}
