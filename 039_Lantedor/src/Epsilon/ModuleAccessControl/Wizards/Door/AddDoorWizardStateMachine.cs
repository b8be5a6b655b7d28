/*
 * Runs a wizard that creates a door. It moves through a basic-info page, a door-info page, an
 * optional custom-field page, a creation summary and an outcome page. Each page is built with a
 * pair of methods that choose its previous and next page, and these methods skip the custom-field
 * page when there are no custom fields. Setting InputState to a unit Guid fills in that unit on
 * the door-info page. PreCreation builds the summary tree from the values entered so far, and
 * PostCreation creates the door with eight child access points before handing the result to the
 * base PostCreation.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TLanguage = Lantedor.Sentinel.Resources.TLanguage;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Door
{
    /// <summary>
    /// Tags this state machine with the Door entity type, the same type the constructor passes to
    /// the base class.
    /// </summary>
    [EntityWizard(EntityType.Door)]
    public sealed class AddDoorWizardStateMachine : AddEntityWizardStateMachine
    {
        /// <summary>
        /// Holds the last Guid given through InputState, even when it is Guid.Empty or not a unit;
        /// it is read only inside the InputState setter.
        /// </summary>
        private Guid m_guidUnit = Guid.Empty;

        /// <summary>
        /// Door-info page, assigned once in the constructor; it supplies the unit, interface module
        /// and the two side names used during creation.
        /// </summary>
        private readonly DoorInfoPage m_wpDoorInfo = null;
        /// <summary>
        /// Summary page shown before creation; its tree comes from PreCreation.
        /// </summary>
        private readonly CreationSummaryPage m_wpCreationSummary = null;
        /// <summary>
        /// Final page; its outcome is produced by PostCreation.
        /// </summary>
        private readonly CreationOutcomePage m_wpCreationOutcomes = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">workspace interface of the SentinelMMC</param>
        public AddDoorWizardStateMachine(IWorkspace workspace)
            : base(workspace, EntityType.Door, null)
        {
            // Each page receives the method pair that picks its previous and next page, so the
            // Back/Next methods at the end of the class define the actual route.
            m_wpBasicInfoPage = new BasicInfoPage(this,
                                                  EntityTypeToCreate,
                                                  BackFromBasicInfo,
                                                  NextFromBasicInfo);

            // Built before InputState can be set, which the InputState setter relies on when it
            // writes UnitGuid and UnitName to this page.
            m_wpDoorInfo = new DoorInfoPage(this,
                                            BackFromDoorInfo,
                                            NextFromDoorInfo);

            WizardPages.Add(m_wpBasicInfoPage);

            WizardPages.Add(m_wpDoorInfo);

            // The custom-field page is always created and added; whether it is visited or listed
            // as a step is decided later from HasCustomFields.
            m_wpCustomFields = new CustomFieldPage(this,
                                                   EntityTypeToCreate,
                                                   BackFromCustomField,
                                                   NextFromCustomField);

            WizardPages.Add(m_wpCustomFields);

            // PreCreation is handed over so the summary page can build its tree when it is shown.
            m_wpCreationSummary = new CreationSummaryPage(this,
                                                          PreCreation,
                                                          BackFromPreCreate,
                                                          NextFromPreCreate);

            WizardPages.Add(m_wpCreationSummary);

            // PostCreation is handed over so the outcome page performs the actual entity creation.
            m_wpCreationOutcomes = new CreationOutcomePage(this,
                                                           PostCreation,
                                                           BackFromPostCreate,
                                                           NextFromPostCreate);

            WizardPages.Add(m_wpCreationOutcomes);

            // The first page allows no going back, matching BackFromBasicInfo returning null.
            m_wpBasicInfoPage.AcceptPrevious = false;
            m_wpCreationSummary.IsCreationPage = true;
            m_wpCreationOutcomes.IsFinishPage = true;
        }

        public override IWizard WizardDialog
        {
            get { return base.WizardDialog; }

            // Caption and thumbnail are applied only when a non-null dialog is assigned; assigning
            // null only updates the base value.
            set
            {
                base.WizardDialog = value;
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(562);
                    value.Thumbnail = (ImageSource)ImageProvider.GetImageSource(Images.LargeImage.Door);
                }
            }
        }

        /// <summary>
        /// The wizard starts on the basic-info page.
        /// </summary>
        protected override IWizardPage InitialWizardPage => m_wpBasicInfoPage;

        public override object InputState
        {
            get
            {
                return base.InputState;
            }
            set
            {
                // Only a Guid input gets special handling; any other value goes straight to the
                // base.
                if (value is Guid unitGuid)
                {
                    m_guidUnit = unitGuid;
                    // An empty Guid skips the entity lookup, so the door-info page keeps its
                    // current unit values.
                    if (!m_guidUnit.Equals(Guid.Empty))
                    {
                        var entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_guidUnit);
                        // The Guid is used only when it resolves to an existing entity of type
                        // Unit; otherwise the page is left unchanged.
                        if (entity != null && entity.Type == EntityType.Unit)
                        {
                            m_wpDoorInfo.UnitGuid = unitGuid;
                            m_wpDoorInfo.UnitName = entity.Name;
                        }
                    }
                }
                // The base always receives the value, whether or not it was a usable unit Guid.
                base.InputState = value;
            }
        }

        /// <summary>
        /// Populate the Step Tree
        /// </summary>
        public override void PopulateStepTree()
        {
            // The step list mirrors the navigation methods, which skip the custom-field page when
            // it has no fields; so its step is added only when HasCustomFields is true.
            var oSteps = new Collection<IWizardStep> { m_wpBasicInfoPage.Step, m_wpDoorInfo.Step };

            if (m_wpCustomFields.HasCustomFields)
                oSteps.Add(m_wpCustomFields.Step);

            oSteps.Add(m_wpCreationSummary.Step);
            oSteps.Add(m_wpCreationOutcomes.Step);

            ((WizardStateMachine)this).WizardDialog.WizardSteps = oSteps;
        }

        /// <summary>
        /// Builds a new item for the tree view control
        /// </summary>
        /// <returns>TreeViewItem containing tree of settings for pre-creation</returns>
        public TreeViewItem PreCreation()
        {
            // Create item header
            var oTreeNodeDoor = new TreeViewItem();
            oTreeNodeDoor.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            // The root node of the summary tree, under which the common, access, unlock-schedule
            // and optional partition nodes are added.
            oTreeNodeDoor.Header = TLanguage.GetString(297);

            // Add Common node and nodes below
            var oTreeNodeCommon = new TreeViewItem();
            oTreeNodeCommon.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            // Shows a label followed by the name typed on the basic-info page, in the form "label:
            // name".
            oTreeNodeCommon.Header = string.Format("{0}: {1}", TLanguage.GetString(239), m_wpBasicInfoPage.EntityName);
            oTreeNodeDoor.Items.Add(oTreeNodeCommon);

            // Add Access nodes and nodes below
            var oTreeNodeAccess = new TreeViewItem();
            oTreeNodeAccess.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            oTreeNodeAccess.Header = TLanguage.GetString(1663);
            oTreeNodeDoor.Items.Add(oTreeNodeAccess);

            // Add UnlockSchedule nodes and nodes below
            var oTreeNodeUnlockSchedule = new TreeViewItem();
            oTreeNodeUnlockSchedule.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            oTreeNodeUnlockSchedule.Header = TLanguage.GetString(1664);
            oTreeNodeDoor.Items.Add(oTreeNodeUnlockSchedule);

            // Add AccessRight nodes and nodes below
            var oTreeNodeAlphaAccessRight = new TreeViewItem();
            oTreeNodeAlphaAccessRight.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            // Both side nodes reuse the same label string with the side name in parentheses; for a
            // side named "Entrance" the header reads "label (Entrance)".
            oTreeNodeAlphaAccessRight.Header = string.Format("{0} ({1})", TLanguage.GetString(239), m_wpDoorInfo.AlphaDoorSide);
            oTreeNodeAccess.Items.Add(oTreeNodeAlphaAccessRight);

            var oTreeNodeOmegaAccessRight = new TreeViewItem();
            oTreeNodeOmegaAccessRight.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            oTreeNodeOmegaAccessRight.Header = string.Format("{0} ({1})", TLanguage.GetString(239), m_wpDoorInfo.OmegaDoorSide);
            oTreeNodeAccess.Items.Add(oTreeNodeOmegaAccessRight);

            // The partition node is added only when the feature identified by this GUID string is
            // available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(new[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                var oPartitionProxy = new TreeViewItem();
                oPartitionProxy.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
                oPartitionProxy.Header = string.Format("{0}: {1}", TLanguage.GetString(290), m_wpBasicInfoPage.PartitionName);
                oTreeNodeDoor.Items.Add(oPartitionProxy);
            }

            // The base adds the custom-field entries to the root node, using the custom-field
            // page.
            base.PreCustomFieldCreation(oTreeNodeDoor, m_wpCustomFields);

            // Expanded so the whole summary shows without clicks.
            oTreeNodeDoor.IsExpanded = true;
            return oTreeNodeDoor;
        }

        /// <summary>
        /// Creates the Access point groupin the database and updates the outcome
        /// </summary>
        /// <param name="oOutcome">The outcome to update</param>
        public void PostCreation(ref AddEntityOutcome oOutcome)
        {
            // Passed to the base PostCreation as an empty string, since no custom-field messages
            // are gathered here.
            var oCustomFieldOutcomeMessages = string.Empty;

            // Creates the door and eight access points, one pair each of reader, door position
            // sensor, request-to-exit and unlock/intrusion points.
            IBOAccessPointGroup oDoor = Proxy.EntityManager.CreateEntity<IBOAccessPointGroup>(EntityType.Door);
            IBOAccessPoint oAlphaReader = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oOmegaReader = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oAlphaDPS = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oOmegaDPS = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oAlphaREX = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oOmegaREX = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oAlphaUnlockSchedule = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
            IBOAccessPoint oOmegaUnlockSchedule = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);

            // Fields are set and children linked only when all nine entities were created; if any
            // is null, nothing is filled in and the base still receives oDoor, which may itself be
            // null.
            if (oDoor != null && oAlphaReader != null && oOmegaReader != null &&
                oAlphaDPS != null && oOmegaDPS != null && oAlphaREX != null && oOmegaREX != null &&
                oAlphaUnlockSchedule != null && oOmegaUnlockSchedule != null)
            {
                // A single default AccessPoint serialization is computed once and assigned to all
                // eight access points.
                var sXmlData = new Sentinel.Common.XmlBusinessObjects.AccessPoint.AccessPoint().Serialize();

                oDoor.Name = m_wpBasicInfoPage.EntityName;
                oDoor.Description = m_wpBasicInfoPage.EntityDescription;
                // The unit and interface module come from the door-info page, including a unit
                // preset through InputState.
                oDoor.MainUnit = m_wpDoorInfo.UnitGuid;
                oDoor.InterfaceModule = m_wpDoorInfo.InterfaceModuleGuid;

                // The reader access points take the side names entered on the door-info page.
                oAlphaReader.Name = m_wpDoorInfo.AlphaDoorSide;
                oAlphaReader.AccessPointType = AccessPointType.Reader;
                oAlphaReader.AccessPointSide = AccessPointSide.Alpha;
                oAlphaReader.XmlData = sXmlData;

                oOmegaReader.Name = m_wpDoorInfo.OmegaDoorSide;
                oOmegaReader.AccessPointType = AccessPointType.Reader;
                oOmegaReader.AccessPointSide = AccessPointSide.Omega;
                oOmegaReader.XmlData = sXmlData;

                // The position-sensor names fill a localized template with a per-side label; the
                // same two labels are reused for the unlock-schedule points below.
                oAlphaDPS.Name = string.Format(TLanguage.GetString(796), TLanguage.GetString(6737));
                oAlphaDPS.AccessPointSide = AccessPointSide.Alpha;
                oAlphaDPS.AccessPointType = AccessPointType.DoorPositionSensor;
                oAlphaDPS.XmlData = sXmlData;

                oOmegaDPS.Name = string.Format(TLanguage.GetString(796), TLanguage.GetString(6738));
                oOmegaDPS.AccessPointSide = AccessPointSide.Omega;
                oOmegaDPS.AccessPointType = AccessPointType.DoorPositionSensor;
                oOmegaDPS.XmlData = sXmlData;

                oAlphaREX.Name = TLanguage.GetString(568);
                // Both request-to-exit points use side Undefined, unlike the other pairs, which
                // are Alpha and Omega.
                oAlphaREX.AccessPointSide = AccessPointSide.Undefined;
                oAlphaREX.AccessPointType = AccessPointType.RequestToExit;
                oAlphaREX.XmlData = sXmlData;

                oOmegaREX.Name = TLanguage.GetString(1026);
                oOmegaREX.AccessPointSide = AccessPointSide.Undefined;
                oOmegaREX.AccessPointType = AccessPointType.RequestToExit;
                oOmegaREX.XmlData = sXmlData;

                oAlphaUnlockSchedule.Name = string.Format(TLanguage.GetString(8982), TLanguage.GetString(6737));
                oAlphaUnlockSchedule.AccessPointSide = AccessPointSide.Alpha;
                oAlphaUnlockSchedule.AccessPointType = AccessPointType.UnlockIntrusionDetection;
                oAlphaUnlockSchedule.XmlData = sXmlData;

                oOmegaUnlockSchedule.Name = string.Format(TLanguage.GetString(8982), TLanguage.GetString(6738));
                oOmegaUnlockSchedule.AccessPointSide = AccessPointSide.Omega;
                oOmegaUnlockSchedule.AccessPointType = AccessPointType.UnlockIntrusionDetection;
                oOmegaUnlockSchedule.XmlData = sXmlData;

                // Children are linked by EntityGuid in pairs, alpha before omega for each kind.
                oDoor.AddChild(oAlphaReader.EntityGuid);
                oDoor.AddChild(oOmegaReader.EntityGuid);
                oDoor.AddChild(oAlphaDPS.EntityGuid);
                oDoor.AddChild(oOmegaDPS.EntityGuid);
                oDoor.AddChild(oAlphaREX.EntityGuid);
                oDoor.AddChild(oOmegaREX.EntityGuid);
                oDoor.AddChild(oAlphaUnlockSchedule.EntityGuid);
                oDoor.AddChild(oOmegaUnlockSchedule.EntityGuid);
            }

            // The base completes the outcome for the door, whether or not the children were set
            // up.
            base.PostCreation(ref oOutcome, oDoor, oCustomFieldOutcomeMessages);
        }

        //Step navigator methods

        private IWizardPage BackFromBasicInfo()
        {
            //first step, no previous page
            return null;
        }

        /// <summary>
        /// Basic info always leads to the door-info page.
        /// </summary>
        private IWizardPage NextFromBasicInfo()
        {
            return m_wpDoorInfo;
        }

        private IWizardPage BackFromDoorInfo()
        {
            return m_wpBasicInfoPage;
        }

        /// <summary>
        /// With no custom fields, this moves straight to the summary page by reusing
        /// NextFromCustomField.
        /// </summary>
        private IWizardPage NextFromDoorInfo()
        {
            if (!m_wpCustomFields.HasCustomFields)
            {
                return NextFromCustomField();
            }
            return m_wpCustomFields;
        }

        /// <summary>
        /// Back from custom fields returns to door info.
        /// </summary>
        private IWizardPage BackFromCustomField()
        {
            return m_wpDoorInfo;
        }

        /// <summary>
        /// Custom fields always lead to the summary page.
        /// </summary>
        private IWizardPage NextFromCustomField()
        {
            return m_wpCreationSummary;
        }

        /// <summary>
        /// With no custom fields, going back skips to the door-info page by reusing
        /// BackFromCustomField.
        /// </summary>
        private IWizardPage BackFromPreCreate()
        {
            if (!m_wpCustomFields.HasCustomFields)
            {
                return BackFromCustomField();
            }
            return m_wpCustomFields;
        }

        /// <summary>
        /// Moving on from the summary leads to the outcome page, where PostCreation runs.
        /// </summary>
        private IWizardPage NextFromPreCreate()
        {
            return m_wpCreationOutcomes;
        }

        /// <summary>
        /// Back from the outcome page returns to the summary.
        /// </summary>
        private IWizardPage BackFromPostCreate()
        {
            return m_wpCreationSummary;
        }

        /// <summary>
        /// Returning null ends navigation at the outcome page, which the constructor marks as the
        /// finish page.
        /// </summary>
        private IWizardPage NextFromPostCreate()
        {
            //last step, no next page
            return null;
        }
    }
}
