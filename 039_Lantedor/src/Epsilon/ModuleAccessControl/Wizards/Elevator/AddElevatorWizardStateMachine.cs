namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Elevator
{
    using Lantedor.Platform.Windows.Controls.Wizards;
    using Lantedor.Platform.Windows.Controls.Wizards.Pages;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.Wizards;
    using Lantedor.Windows.Controls.Wizards;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Wizard State Machine to add a new EntityType.Elevator (1 @ a time).
    /// </summary>
    [EntityWizard(EntityType.Elevator)]
    public class AddElevatorWizardStateMachine : AddEntityWizardStateMachine
    {

        #region Fields
        private readonly ElevatorFloorPage m_wpElevatorFloor;
        private readonly CreationSummaryPage m_wpCreationSummary;
        private readonly CreationOutcomePage m_wpCreationOutcomes;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the WizardDialog property. This properties is used to customize the WizardDialog
        /// </summary>
        /// <value></value>
        public override IWizard WizardDialog
        {
            get
            {
                return base.WizardDialog;
            }
            set
            {
                base.WizardDialog = value;
                // Caption and thumbnail are applied only when a dialog is assigned. Assigning null
                // only sets the base value.
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(1914);
                    value.Thumbnail = (ImageSource)ImageProvider.GetImageSource(Images.LargeImage.Elevator);
                }
            }
        }
        /// <summary>
        /// Gets or sets the initial wizard page. The default value for the <see cref="Lantedor.Platform.Windows.Controls.Wizards.AddEntityWizardStateMachine.InitialWizardPage"/> property
        /// is the <see cref="BasicInfoPage" />.
        /// Override the <see cref="Lantedor.Platform.Windows.Controls.Wizards.AddEntityWizardStateMachine.InitialWizardPage"/> page 
        /// to ensure that your own initial page object is properly initialized.
        /// </summary>
        /// <value></value>
        protected override IWizardPage InitialWizardPage
        {
            get
            {
                // This is set in the constructor, so the wizard always starts on the basic info
                // page.
                return m_wpBasicInfoPage;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AddElevatorWizardStateMachine(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace, EntityType.Elevator, null)
        {
            //Basic info is the first page in all wizards
            m_wpBasicInfoPage = new BasicInfoPage(this, EntityTypeToCreate, BackFromBasicInfo, NextFromBasicInfo);
            // PreCreation and PostCreation both read Floors from this page.
            m_wpElevatorFloor = new ElevatorFloorPage(this, BackFromElevatorFloor, NextFromElevatorFloor);
            m_wpCustomFields = new CustomFieldPage(this, EntityTypeToCreate, BackFromCustomField, NextFromCustomField);
            m_wpCreationSummary = new CreationSummaryPage(this, PreCreation, BackFromPreCreate, NextFromPreCreate);
            m_wpCreationOutcomes = new CreationOutcomePage(this, PostCreation, BackFromPostCreate, NextFromPostCreate);

            //this page cannot accept a previous
            m_wpBasicInfoPage.AcceptPrevious = false;

            //by default, we create the entity on entry of this page
            m_wpCreationSummary.IsCreationPage = true;
            m_wpCreationOutcomes.IsFinishPage = true;

            //finally, register pages in the state machine
            WizardPages.Add(m_wpBasicInfoPage);
            // The list order matches the Next delegates: basic info, floors, custom fields,
            // summary, outcome.
            WizardPages.Add(m_wpElevatorFloor);
            WizardPages.Add(m_wpCustomFields);
            WizardPages.Add(m_wpCreationSummary);
            WizardPages.Add(m_wpCreationOutcomes);
        }

        #endregion


        #region Delegate

        /// <summary>
        /// Pre-creation event handler. Used to run any go/no-go logic or any other 
        /// processes prior to the creation of the entity.
        /// </summary>
        public TreeViewItem PreCreation()
        {

            /* IMPORTANT! 
             * Do not remove BackFromPreCreate 
             * and NextFromPreCreate methods.
             * These are required by page m_wpCreationSummary.
             * See constructor */
            TreeViewItem tvElevator = new TreeViewItem();
            tvElevator.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            tvElevator.Header = TLanguage.GetString(298);

            TreeViewItem tvElevatorGeneralConfiguration = new TreeViewItem();
            tvElevatorGeneralConfiguration.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            tvElevatorGeneralConfiguration.Header = TLanguage.GetString(1915);
            tvElevator.Items.Add(tvElevatorGeneralConfiguration);
            
            // The summary lists the floors with the same names and in the same order that
            // PostCreation will use.
            foreach (FloorItem floor in m_wpElevatorFloor.Floors)
            {
                TreeViewItem tvFloor = new TreeViewItem();
                tvFloor.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
                tvFloor.Header = floor.Floor;
                tvElevator.Items.Add(tvFloor);
            }
            
            // Custom field entries are added to the summary after the floors.
            this.PreCustomFieldCreation(tvElevator, m_wpCustomFields);
            tvElevator.IsExpanded = true;

            return tvElevator;
        }

        /// <summary>
        /// Post-creation event handler. Used to create the calculate the content of the <see cref="WhatWasCreated"/>
        /// property and analyse the creation status.
        /// </summary>
        /// <param name="oOutcome">Outcome object indicating what the wizard did in order to create the entity.
        /// You should update this object with the proper status (todo, success, failure...) 
        /// for each steps for the creation.</param>
        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            string strErrorText = string.Empty;

            /* create entity */
            IBOElevator oNewElevator = Proxy.EntityManager.CreateEntity<IBOElevator>(EntityType.Elevator);
            // The elevator panel access point is created together with the elevator and is
            // attached as its child below.
            IBOAccessPoint oNewAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);

            // If either entity could not be created, no access point type, child link or floors
            // are set. base.PostCreation is still called with the elevator reference, which may be
            // null.
            if (oNewElevator != null && oNewAccessPoint != null)
            {
                /* Set the Access Point type to elevator*/
                oNewAccessPoint.AccessPointType = AccessPointType.ElevatorPanel;

                /* Set the Access Point name */
                oNewAccessPoint.Name = TLanguage.GetString(1924);

                /* Add the access point as a child of the newly created elevator*/
                oNewElevator.AddChild(oNewAccessPoint.EntityGuid);

                /* Add the floors to the elevator*/
                int i = 0;

                foreach (FloorItem floor in m_wpElevatorFloor.Floors)
                {
                    // Floor indices start at 0 and follow the current order of Floors, so floors
                    // listed as "A", "B", "C" get 0, 1 and 2. Deleting a floor on the page moves
                    // the ones after it down by one.
                    oNewElevator.AddFloor(floor.Floor, i++);
                }
            }

            /* create entity *//* Can be emtpy*/
            base.PostCreation(ref oOutcome, oNewElevator, strErrorText);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Back from basic info page.
        /// </summary>
        /// <returns>The page to display.</returns>
        private IWizardPage BackFromBasicInfo()
        {
            // Basic info is the first page, so there is no page to go back to. AcceptPrevious is
            // also set to false in the constructor.
            return null;
        }

        /// <summary>
        /// Next from basic info page.
        /// </summary>
        /// <returns>The page to display.</returns>
        private IWizardPage NextFromBasicInfo()
        {
            return m_wpElevatorFloor;
        }

        /// <summary>
        /// Back from elevator floor page.
        /// </summary>
        /// <returns>The page to display.</returns>
        private IWizardPage BackFromElevatorFloor()
        {
            return m_wpBasicInfoPage;
        }

        /// <summary>
        /// Next from elevator floor page.
        /// </summary>
        /// <returns>The page to display.</returns>
        private IWizardPage NextFromElevatorFloor()
        {
            // Without custom fields, the custom field page is skipped and the summary page is
            // returned directly through NextFromCustomField.
            return m_wpCustomFields.HasCustomFields ? m_wpCustomFields as IWizardPage : NextFromCustomField();
        }

        /// <summary>
        /// Back from custom field page.
        /// </summary>
        /// <returns>The page to display.</returns>
        private IWizardPage BackFromCustomField()
        {
            return m_wpElevatorFloor;
        }

        /// <summary>
        /// Next from custom field page.
        /// </summary>
        /// <returns>The page to display.</returns>
        private IWizardPage NextFromCustomField()
        {
            return m_wpCreationSummary;
        }

        /// <summary>
        /// Back from pre-create page.
        /// </summary>
        /// <returns>
        /// The page to display.
        /// </returns>
        private IWizardPage BackFromPreCreate()
        {
            // This mirrors NextFromElevatorFloor. Without custom fields, Back from the summary
            // goes straight to the floor page through BackFromCustomField.
            return m_wpCustomFields.HasCustomFields ? m_wpCustomFields as IWizardPage : BackFromCustomField();
        }

        /// <summary>
        /// Next from pre-create page.
        /// </summary>
        /// <returns>
        /// The page to display.
        /// </returns>
        private IWizardPage NextFromPreCreate()
        {
            // The outcome page is the finish page, and Next from it returns null.
            return m_wpCreationOutcomes;
        }

        /// <summary>
        /// Back from post-create page.
        /// </summary>
        /// <returns>
        /// The page to display.
        /// </returns>
        private IWizardPage BackFromPostCreate()
        {
            return m_wpCreationSummary;
        }

        /// <summary>
        /// Next from post-create page.
        /// </summary>
        /// <returns>
        /// The page to display.
        /// </returns>
        private IWizardPage NextFromPostCreate()
        {
            //this is the last page, so return null
            return null;
        }

        #endregion
    }
}
