/*
 * Diagnoses an access attempt: the user picks who (a cardholder, visitor or single credential),
 * where (a door or elevator, then a side or floor) and when, and the page runs
 * TroubleshooterLogic.Troubleshoot and lists its audit lines plus a conclusion line. The
 * who-selector fills Credentials and the door-or-elevator selector fills SidesOrFloors through
 * their SelectionChanged handlers, and each of these handlers then re-runs CheckVisuals.
 * Visibility, warnings and the query all re-read entities through Proxy each time instead of
 * caching them. The Go command is enabled only while CheckWarning finds no conflict and a
 * side/floor and a first credential are chosen. The Load overloads preset a scenario in code, and
 * Dispose detaches the selector handlers.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.Troubleshooter;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Resources.Images;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ResultAudit = Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic.ResultAudit;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Interaction logic for AccessDiagnosticPage.xaml
    /// </summary>
    public partial class AccessDiagnosticPage : UserControl, IDisposable
    {
        #region Constructors

        public AccessDiagnosticPage(IWorkspace workspace)
        {
            // InitializeComponent must run before Initialize, because Initialize reaches the named
            // controls that the XAML creates.
            InitializeComponent();

            Workspace = workspace;
            // The proxy is cached once, and every entity lookup on this page goes through its
            // EntityManager.
            Proxy = workspace.Proxy;
            Initialize();
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Dependency property of the Credentials property.
        /// </summary>
        public static readonly DependencyProperty CredentialsProperty =
            DependencyProperty.Register(nameof(Credentials), typeof(ObservableCollection<ComboItem>), typeof(AccessDiagnosticPage));

        /// <summary>
        /// Gets or sets the list of possible credentials to be used in analysis.
        /// </summary>
        public ObservableCollection<ComboItem> Credentials
        {
            get => (ObservableCollection<ComboItem>)GetValue(CredentialsProperty);
            set => SetValue(CredentialsProperty, value);
        }

        /// <summary>
        /// Dependency property of the SidesOrFloors property.
        /// </summary>
        public static readonly DependencyProperty SidesOrFloorsProperty =
            DependencyProperty.Register(nameof(SidesOrFloors), typeof(ObservableCollection<ComboItem>), typeof(AccessDiagnosticPage));

        /// <summary>
        /// Gets or sets the list of possible floor or side to be used in analysis.
        /// </summary>
        public ObservableCollection<ComboItem> SidesOrFloors
        {
            get => (ObservableCollection<ComboItem>)GetValue(SidesOrFloorsProperty);
            set => SetValue(SidesOrFloorsProperty, value);
        }

        /// <summary>
        /// Dependency property of the Results property.
        /// </summary>
        public static readonly DependencyProperty ResultsProperty =
            DependencyProperty.Register(nameof(Results), typeof(ObservableCollection<ResultAudit>), typeof(AccessDiagnosticPage));

        /// <summary>
        /// Gets or sets the results of the troubleshooting.
        /// </summary>
        public ObservableCollection<ResultAudit> Results
        {
            get => (ObservableCollection<ResultAudit>)GetValue(ResultsProperty);
            set => SetValue(ResultsProperty, value);
        }

        #endregion

        #region Internal Routed Commands

        /// <summary>
        /// Command for thr Go button.
        /// </summary>
        public static RoutedCommand GoCommand = new RoutedCommand();

        #endregion

        #region Internal Events Handlers

        /// <summary>
        /// Whether a second credential row is shown depends on the reader mode of the chosen side
        /// or floor, so picking a different one re-evaluates visibility.
        /// </summary>
        private void OnComboDoorSideFloor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckVisuals();
        }

        private void OnComboDoorElevator_SelectionChanged(object sender, EventArgs e)
        {
            // Guid.Empty means nothing is selected in the door/elevator browser.
            Guid guid = m_cebDoorElevator.SelectedEntity;

            if (guid != Guid.Empty)
            {
                PopulateDoorsideFloorCollection(guid);
            }
            else
            {
                // Clearing the sides/floors leaves the Go command unable to execute until another
                // door or elevator is picked.
                SidesOrFloors.Clear();
                CheckVisuals();
            }
        }

        private void OnComboWhoCardholder_SelectionChanged(object sender, EventArgs e)
        {
            // When nothing is selected, the credential list and visibilities keep their previous
            // state.
            if (m_cebWhoCardholder.SelectedEntity != Guid.Empty)
            {
                Guid guid = m_cebWhoCardholder.SelectedEntity;
                IBOEntity boCardholder = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (boCardholder != null)
                {
                    // Cardholders and visitors offer all their credentials to choose from, while a
                    // selected credential becomes the only entry in the list.
                    if (boCardholder.Type == EntityType.Cardholder || boCardholder.Type == EntityType.Visitor)
                    {
                        IBOCardholder cardholder = boCardholder as IBOCardholder;
                        if (cardholder != null)
                        {
                            // AddCredentials clears the list first, so a cardholder with no
                            // credentials leaves the list empty.
                            AddCredentials(cardholder.Credentials);
                            CheckVisuals();
                        }
                    }
                    else if (boCardholder.Type == EntityType.Credential)
                    {
                        var cred = new List<Guid> { guid };
                        AddCredentials(cred);
                        CheckVisuals();
                    }
                    else
                    {
                        // Any other entity type hides every credential row, and the Credentials
                        // list is left as it was.
                        m_lblWhoCredential.Visibility = Visibility.Collapsed;
                        _spWhoCredential.Visibility = Visibility.Collapsed;
                        _spWhoCredential2.Visibility = Visibility.Collapsed;
                    }
                }

                // Auto-selects the first credential so that the Go command, which needs a first
                // credential, can become enabled without an extra click.
                if (_cbWhoCredential.SelectedIndex == -1 && Credentials.Count > 0)
                {
                    _cbWhoCredential.SelectedIndex = 0;
                }

                // The second combo is primed the same way, which means both combos start on the
                // same credential until the user changes one.
                if (_cbWhoCredential2.SelectedIndex == -1 && Credentials.Count > 0)
                {
                    _cbWhoCredential2.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #region Control's Events Handlers

        private void OnCommandGo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameterless overload runs the query with actualResult set to true.
            PerformQuery();
        }

        private void OnCommandGo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //Ensure all mendatory choice(s) are made.
            if (!CheckWarning() && m_cbDoorsideFloor.SelectedItem != null && m_cbDoorsideFloor.SelectedItem is ComboItem && // When Where.
                _cbWhoCredential.SelectedItem != null && _cbWhoCredential.SelectedItem is ComboItem) // Cred 1.
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        #endregion

        #region Internal Methods

        private void Initialize()
        {
            // The collections are created before any selection handler is attached, because those
            // handlers Clear and Add on them.
            Credentials = new ObservableCollection<ComboItem>();
            SidesOrFloors = new ObservableCollection<ComboItem>();
            Results = new ObservableCollection<ResultAudit>();

            m_lblWhen.Content = TLanguage.GetString(Tkey.DialogDiag_When);
            m_lblWhoCardholder.Content = TLanguage.GetString(Tkey.DialogDiag_WhoCardholder);
            m_lblWhoCredential.Content = TLanguage.GetString(Tkey.Credential);
            m_lblDoorElevator.Content = TLanguage.GetString(Tkey.DialogDiag_WhereDoorElevator);
            m_lblDoorsideFloor.Content = TLanguage.GetString(Tkey.DialogDiag_WhereSideFloor);

            m_btnGo.Content = TLanguage.GetString(Tkey.Go);

            // Site and CredentialHolderGroup are listed in the browser but are not selectable, so
            // the user can navigate through them while only cardholders, visitors and credentials
            // can be picked.
            m_cebWhoCardholder.Initialize(Workspace);
            m_cebWhoCardholder.EntityTypes.Clear();
            m_cebWhoCardholder.SelectableEntityTypes.Clear();
            m_cebWhoCardholder.EntityTypes.Add(EntityType.Site, Array.Empty<byte>());
            m_cebWhoCardholder.EntityTypes.Add(EntityType.CredentialHolderGroup, Array.Empty<byte>());
            m_cebWhoCardholder.EntityTypes.Add(EntityType.Cardholder, Array.Empty<byte>());
            m_cebWhoCardholder.EntityTypes.Add(EntityType.Credential, Array.Empty<byte>());
            m_cebWhoCardholder.EntityTypes.Add(EntityType.Visitor, Array.Empty<byte>());

            m_cebWhoCardholder.SelectableEntityTypes.Add(EntityType.Cardholder);
            m_cebWhoCardholder.SelectableEntityTypes.Add(EntityType.Visitor);
            m_cebWhoCardholder.SelectableEntityTypes.Add(EntityType.Credential);
            m_cebWhoCardholder.IsCustomFilterEnabled = true;
            m_cebWhoCardholder.SelectionChanged += OnComboWhoCardholder_SelectionChanged;
            m_cebWhoCardholder.Refresh();

            m_cebDoorElevator.Initialize(Workspace);
            m_cebDoorElevator.EntityTypes.Clear();
            // ElevatorFloor is listed but not selectable. Only a door or an elevator can be
            // chosen, and its sides or floors then come from PopulateDoorsideFloorCollection.
            m_cebDoorElevator.EntityTypes.Add(EntityType.Door, Array.Empty<byte>());
            m_cebDoorElevator.EntityTypes.Add(EntityType.Elevator, Array.Empty<byte>());
            m_cebDoorElevator.EntityTypes.Add(EntityType.ElevatorFloor, Array.Empty<byte>());
            m_cebDoorElevator.SelectableEntityTypes.Clear();
            m_cebDoorElevator.SelectableEntityTypes.Add(EntityType.Door);
            m_cebDoorElevator.SelectableEntityTypes.Add(EntityType.Elevator);
            // Synchronized entities are kept out of this browser. CheckWarning separately rejects
            // a synchronized access point.
            m_cebDoorElevator.AllowSynchronizedEntities = false;
            m_cebDoorElevator.IsCustomFilterEnabled = true;
            m_cebDoorElevator.SelectionChanged += OnComboDoorElevator_SelectionChanged;
            m_cebDoorElevator.Refresh();

            // Unlike the two entity browsers, this is a plain ComboBox whose items come from
            // SidesOrFloors.
            m_cbDoorsideFloor.SelectionChanged += OnComboDoorSideFloor_SelectionChanged;

            _imageWarning.Source = ImageProvider.GetImageSource(Images.SmallImage.Warning);
        }

        private void PopulateDoorsideFloorCollection(Guid entityGuid)
        {
            // The old list is cleared first, so a non-door, non-elevator entity returns with
            // SidesOrFloors empty and the labels unchanged.
            SidesOrFloors.Clear();
            IBOAccessPointGroup doorOrElevator = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(entityGuid);

            if (doorOrElevator.Type == EntityType.Elevator)
            {
                // The labels switch wording to match the chosen entity, for example Floor for an
                // elevator and Side for a door.
                m_lblDoorElevator.Content = TLanguage.GetString(Tkey.DialogDiag_WhereElevator);
                m_lblDoorsideFloor.Content = TLanguage.GetString(Tkey.Floor);
            }
            else if (doorOrElevator.Type == EntityType.Door)
            {
                m_lblDoorElevator.Content = TLanguage.GetString(Tkey.DialogDiag_WhereDoor);
                m_lblDoorsideFloor.Content = TLanguage.GetString(Tkey.Side);
            }
            else
            {
                return;
            }

            List<ComboItem> comboItems = new List<ComboItem>();

            // Each child guid is resolved as an access point. Children that don't resolve, access
            // points of other types, and door sides that are neither Entry nor Exit are skipped.
            foreach (var accessPointGuid in doorOrElevator.Children)
            {
                IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                if (ap != null)
                {
                    switch (ap.AccessPointType)
                    {
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.CabinFloor:
                            // Cabin floors carry their LogicalOrder as the third ComboItem
                            // argument.
                            comboItems.Add(new ComboItem(ap.EntityGuid, ap.Name, ap.LogicalOrder));
                            break;

                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.DoorSide:
                            if (ap.AccessPointSide == AccessPointSide.Entry)
                            {
                                // Door sides carry a fixed value as the third argument: 0 for
                                // Entry and 1 for Exit.
                                comboItems.Add(new ComboItem(ap.EntityGuid, ap.Name, 0));
                            }
                            else if (ap.AccessPointSide == AccessPointSide.Exit)
                            {
                                comboItems.Add(new ComboItem(ap.EntityGuid, ap.Name, 1));
                            }
                            break;
                    }
                }
            }

            // The items are sorted with ComboItem's own ordering before being copied into the
            // bound collection one by one.
            comboItems.Sort();
            foreach (var comboItem in comboItems)
            {
                SidesOrFloors.Add(comboItem);
            }

            // Only the first item is auto-selected when the combo has no selection. An existing
            // selection is left alone.
            if (m_cbDoorsideFloor.SelectedIndex == -1 && SidesOrFloors.Count > 0)
            {
                m_cbDoorsideFloor.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reconciles the credential rows with the current who choice and reader mode, and it is
        /// called after every who or side/floor change.
        /// </summary>
        private void CheckVisuals()
        {
            // Check if we should hide or display pertaining to who choice.
            if (m_cebWhoCardholder.SelectedEntity != Guid.Empty)
            {
                Guid guid = m_cebWhoCardholder.SelectedEntity;
                IBOEntity boCardholder = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (boCardholder != null)
                {
                    // For a cardholder or visitor, the first row always shows. The second row
                    // shows only when the reader needs two credentials.
                    if (boCardholder.Type == EntityType.Cardholder || boCardholder.Type == EntityType.Visitor)
                    {
                        m_lblWhoCredential.Visibility = Visibility.Visible;
                        _spWhoCredential.Visibility = Visibility.Visible;
                        if (IsCardOrKeypad())
                        {
                            _spWhoCredential2.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _spWhoCredential2.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (boCardholder.Type == EntityType.Credential)
                    {
                        // For a selected credential, that credential is already the first one. The
                        // single visible combo then serves as the second credential, and only when
                        // the reader is card-or-keypad.
                        if (IsCardOrKeypad())
                        {
                            m_lblWhoCredential.Visibility = Visibility.Visible;
                            _spWhoCredential.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            m_lblWhoCredential.Visibility = Visibility.Collapsed;
                            _spWhoCredential.Visibility = Visibility.Collapsed;
                        }
                        _spWhoCredential2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        m_lblWhoCredential.Visibility = Visibility.Collapsed;
                        _spWhoCredential.Visibility = Visibility.Collapsed;
                        _spWhoCredential2.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // Check if we should use combobox or label for credentials.
            if (Credentials.Count == 1)
            {
                _cbWhoCredential.Visibility = Visibility.Collapsed;
                _lblTxWhoCredential.Visibility = Visibility.Visible;

                _cbWhoCredential2.Visibility = Visibility.Collapsed;
                _lblTxWhoCredential2.Visibility = Visibility.Visible;
            }
            else
            {
                _cbWhoCredential.Visibility = Visibility.Visible;
                _lblTxWhoCredential.Visibility = Visibility.Collapsed;

                _cbWhoCredential2.Visibility = Visibility.Visible;
                _lblTxWhoCredential2.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns true only when the selected side or floor resolves to a reader whose ReaderMode
        /// is CardOrPinOrKeypad. If there is no selection or any lookup returns null, the result is
        /// false.
        /// </summary>
        private bool IsCardOrKeypad()
        {
            bool isCardOrKeypad = false;
            if (m_cbDoorsideFloor.SelectedItem is ComboItem)
            {
                ComboItem selectedAP = m_cbDoorsideFloor.SelectedItem as ComboItem;
                IBOAccessPoint boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(selectedAP.Guid);
                if (boAccessPoint != null)
                {
                    IBODevice reader = null;
                    if (boAccessPoint.AccessPointType == Lantedor.Synergis.Common.Enumerations.AccessPointType.DoorSide)
                    {
                        // A door side names its reader device directly.
                        reader = Proxy.EntityManager.GetEntity<IBODevice>(boAccessPoint.Device);
                    }
                    else // CabinFloor
                    {
                        // Every non-door-side access point takes this branch, and the reader comes
                        // from the elevator's cabin reader rather than from the floor itself.
                        IBOElevator elevator = Proxy.EntityManager.GetEntity<IBOElevator>(boAccessPoint.Elevator);
                        if (elevator != null)
                        {
                            IBOAccessPoint cabinReader = elevator.FetchCabinReader();
                            if (cabinReader != null)
                            {
                                reader = Proxy.EntityManager.GetEntity<IBODevice>(cabinReader.Device);
                            }
                        }
                    }

                    if (reader != null && reader.ReaderMode == DeviceReaderMode.CardOrPinOrKeypad)
                    {
                        isCardOrKeypad = true;
                    }
                }
            }
            return isCardOrKeypad;
        }

        /// <summary>
        /// Payload the credential list box with the credentials provided.
        /// </summary>
        /// <param name="list">The credentials to add.</param>
        private void AddCredentials(List<Guid> list)
        {
            // The list is rebuilt from scratch on every call, so credentials from an earlier
            // selection never linger.
            Credentials.Clear();
            if (list != null && list.Count > 0)
            {
                // The list is cleared even when there is nothing to replace it with. Each
                // credential is fetched by guid and shown by name.
                foreach (Guid guid in list)
                {
                    IBOCredential boCredential = Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                    // Each entry gets the credential's name and the same small credential icon.
                    Credentials.Add(new ComboItem(guid, boCredential.Name, ImageProvider.GetImageSource(Images.SmallImage.CredentialsAndMobile01)));
                }
            }
        }

        /// <summary>
        /// Treats the ticks of dt as a wall-clock time in timeZoneInfo and returns the UTC instant.
        /// For example, 14:00 in a zone at UTC-5 gives 19:00 UTC.
        /// </summary>
        private DateTime GetUniversalDateTime(DateTime dt, TimeZoneInfo timeZoneInfo)
        {
            // The Kind is reset to Unspecified because TimeZoneInfo.ConvertTimeToUtc throws when a
            // Local or Utc DateTime does not match the given zone.
            dt = new DateTime(dt.Ticks, DateTimeKind.Unspecified);
            return TimeZoneInfo.ConvertTimeToUtc(dt, timeZoneInfo);
        }

        /// <summary>
        /// Presets the date picker, the door or elevator, and the side or floor from one access
        /// point guid. An unknown access point changes nothing.
        /// </summary>
        private void SetWhenAndAccessPoint(DateTime dateTime, Guid accessPointGuid)
        {
            IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);

            if (ap == null)
            {
                return;
            }

            DateTime convertedDate = dateTime;

            // Date&Time control works strictly with LOCAL time. Convert if we got given a non local date&time.
            if (dateTime.Kind != DateTimeKind.Local)
            {
                // Both Utc and Unspecified kinds are treated as UTC here. Only a Local value is
                // passed through unchanged.
                convertedDate = TimeZoneInfo.ConvertTimeFromUtc(dateTime, TimeZoneInfo.Local);
            }

            m_dateTimePicker.Value = convertedDate;

            // A door takes precedence when the access point names both a door and an elevator.
            if (ap.Door != Guid.Empty)
            {
                m_cebDoorElevator.SelectedEntity = ap.Door;
            }
            else if (ap.Elevator != Guid.Empty)
            {
                m_cebDoorElevator.SelectedEntity = ap.Elevator;
            }

            // A match is found only if SidesOrFloors holds the access points of the door or
            // elevator selected above, which OnComboDoorElevator_SelectionChanged fills. With no
            // match, the current selection stays.
            foreach (ComboItem comboItem in SidesOrFloors)
            {
                if (comboItem.Guid == accessPointGuid)
                {
                    m_cbDoorsideFloor.SelectedItem = comboItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the troubleshooter and republishes its audit items in Results, followed by one
        /// conclusion line.
        /// </summary>
        private void Diagnose(Guid credential1, Guid credential2, Guid accessPoint, DateTime when, bool actualResult)
        {
            // Results is cleared first, so an early return leaves the list empty rather than
            // showing stale results.
            Results.Clear();

            if (Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint) == null)
            {
                //we return since we don't currently have an access point to run the credential/access point combination on
                return;
            }

            // PerformQuery tags the time as Local, so this converts from the machine's local zone
            // to UTC before the troubleshooter sees it.
            DateTime dateTimeOffSet = when.ToUniversalTime();

            TroubleshooterLogic.Result result = TroubleshooterLogic.Troubleshoot(Proxy, credential1, credential2, accessPoint, dateTimeOffSet, actualResult);

            // The troubleshooter's items are added in the order it returns them.
            foreach (ResultAudit item in result.Items)
            {
                Results.Add(item);
            }

            // Add special result for the analysis done.
            switch (result.AnalysisConclusion)
            {
                // Denialistic and Dissuasive are shown as warnings, Cautionary and Blocked as
                // errors, and Permissive as success. Any other conclusion adds no line.
                case TroubleshooterLogic.Conclusion.Denialistic:
                    Results.Add(new ResultAudit($"{TLanguage.GetString(Tkey.Conclusion)} : {TLanguage.GetString(Tkey.Denialistic)}", TroubleshooterLogic.State.Warning));
                    break;

                case TroubleshooterLogic.Conclusion.Dissuasive:
                    Results.Add(new ResultAudit($"{TLanguage.GetString(Tkey.Conclusion)} : {TLanguage.GetString(Tkey.Dissuasive)}", TroubleshooterLogic.State.Warning));
                    break;

                case TroubleshooterLogic.Conclusion.Cautionary:
                    Results.Add(new ResultAudit($"{TLanguage.GetString(Tkey.Conclusion)} : {TLanguage.GetString(Tkey.Cautionary)}", TroubleshooterLogic.State.Error));
                    break;

                case TroubleshooterLogic.Conclusion.Permissive:
                    Results.Add(new ResultAudit($"{TLanguage.GetString(Tkey.Conclusion)} : {TLanguage.GetString(Tkey.Permissive)}", TroubleshooterLogic.State.Success));
                    break;

                case TroubleshooterLogic.Conclusion.Blocked:
                    Results.Add(new ResultAudit($"{TLanguage.GetString(Tkey.Conclusion)} : {TLanguage.GetString(Tkey.Blocked)}", TroubleshooterLogic.State.Error));
                    break;

            }
        }

        /// <summary>
        /// Returns true when the current choices conflict, and leaves at most one message in the
        /// banner. Credential checks run first, and access point checks only run when those pass.
        /// </summary>
        private bool CheckWarning()
        {
            bool warning = false;
            // Any earlier banner is hidden first, so a warning clears as soon as its cause is
            // gone.
            RemoveWarningMessage();

            if (m_cebWhoCardholder.SelectedEntity != Guid.Empty)
            {
                Guid guid = m_cebWhoCardholder.SelectedEntity;
                IBOEntity boCardholder = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (boCardholder != null)
                {
                    if (boCardholder.Type == EntityType.Cardholder || boCardholder.Type == EntityType.Visitor)
                    {
                        if (IsCardOrKeypad())
                        {
                            // With a cardholder or visitor on a card-or-keypad reader, both picked
                            // credentials are compared.
                            if (_cbWhoCredential.SelectedItem != null && _cbWhoCredential.SelectedItem is ComboItem &&
                                _cbWhoCredential2.SelectedItem != null && _cbWhoCredential2.SelectedItem is ComboItem)
                            {
                                Guid cred1 = (_cbWhoCredential.SelectedItem as ComboItem).Guid;
                                Guid cred2 = (_cbWhoCredential2.SelectedItem as ComboItem).Guid;
                                warning = CheckCredentialsWarning(cred1, cred2);
                            }
                        }
                    }
                    else if (boCardholder.Type == EntityType.Credential)
                    {
                        // With a credential selected, that credential is compared against the one
                        // in the combo, which acts as the second credential.
                        if (IsCardOrKeypad() && _cbWhoCredential.SelectedItem != null && _cbWhoCredential.SelectedItem is ComboItem)
                        {
                            Guid cred2 = (_cbWhoCredential.SelectedItem as ComboItem).Guid;
                            warning = CheckCredentialsWarning(boCardholder.EntityGuid, cred2);
                        }
                    }
                }
            }

            if (!warning && m_cbDoorsideFloor.SelectedItem != null && m_cbDoorsideFloor.SelectedItem is ComboItem)
            {
                ComboItem selectedAP = m_cbDoorsideFloor.SelectedItem as ComboItem;
                if (selectedAP.Guid != Guid.Empty)
                {
                    IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(selectedAP.Guid);

                    // A synchronized access point is rejected outright.
                    if(accessPoint != null && accessPoint.Synchronised)
                    {
                        warning = true;
                        SetWarningMessage(TLanguage.GetString(Tkey.DialogDiag_CantQueryOnSynchronizedEntities));
                    }
                    else if (accessPoint != null && accessPoint.Device != Guid.Empty && accessPoint.TimeZone == null)
                    {
                        warning = true;
                        SetWarningMessage(TLanguage.GetString(Tkey.DialogDiag_NoTimeZone));
                    }
                }
            }

            return warning;
        }

        /// <summary>
        /// Warns when the same credential is given twice, or when the two credentials belong to
        /// different cardholders.
        /// </summary>
        private bool CheckCredentialsWarning(Guid credential1, Guid credential2)
        {
            bool warning = false;
            if (credential1 == credential2)
            {
                warning = true;
                SetWarningMessage(TLanguage.GetString(Tkey.DialogDiag_WarningSameCredential));
            }
            else
            {
                IBOCredential cred1 = Proxy.EntityManager.GetEntity<IBOCredential>(credential1);
                IBOCredential cred2 = Proxy.EntityManager.GetEntity<IBOCredential>(credential2);
                // If either credential fails to resolve, no warning is raised.
                if ((cred1 != null) && (cred2 != null) && cred1.Cardholder != cred2.Cardholder)
                {
                    warning = true;
                    SetWarningMessage(TLanguage.GetString(Tkey.DialogDiag_WarningDifferentCredential));
                }
            }
            return warning;
        }

        private void SetWarningMessage(string message)
        {
            // The null check tolerates calls made before the XAML parts exist.
            if (_spWarning != null)
            {
                _tbWarningMessage.Text = message;
                _spWarning.Visibility = Visibility.Visible;
            }
        }

        private void RemoveWarningMessage()
        {
            if (_spWarning != null)
            {
                _spWarning.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Set once in the constructor from the workspace.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Passed to both entity browsers in Initialize.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads a troubleshooting scenario, where a single credential was used.
        /// </summary>
        /// <param name="cardholderGuid">The guid of the cardholder holding the credential</param>
        /// <param name="dateTime">The time when the attempt occured</param>
        /// <param name="accessPointGuid">The access point used in the attempt</param>
        public void Load(Guid cardholderGuid, DateTime dateTime, Guid accessPointGuid)
        {
            // Setting the selected entity should fire OnComboWhoCardholder_SelectionChanged, which
            // fills Credentials before the time and place are preset.
            m_cebWhoCardholder.SelectedEntity = cardholderGuid;
            SetWhenAndAccessPoint(dateTime, accessPointGuid);
        }

        /// <summary>
        /// Loads a troubleshooting scenario, where two credentials were presented by the user
        /// </summary>
        /// <param name="credential1">The guid of the first presented credential</param>
        /// <param name="credential2">The guid of the secondary presented credential</param>
        /// <param name="accessPointGuid">The access point used in the attempt</param>
        /// <param name="dateTime">The time when the attempt occured</param>
        public void Load(Guid credential1, Guid credential2, Guid accessPointGuid, DateTime dateTime)
        {
            // Here the first credential is itself the who choice, so the credential combo is
            // expected to hold the second credential.
            m_cebWhoCardholder.SelectedEntity = credential1;

            // Selects the combo item whose guid equals credential2, if Credentials contains one.
            // Otherwise the current selection is kept.
            foreach (var comboItem in Credentials)
            {
                if (comboItem.Guid == credential2)
                {
                    _cbWhoCredential.SelectedItem = comboItem;
                    break;
                }
            }

            SetWhenAndAccessPoint(dateTime, accessPointGuid);
        }

        public void PerformQuery()
        {
            PerformQuery(true);
        }

        /// <summary>
        /// Gathers the current choices into guids, leaving Guid.Empty for anything missing, and
        /// passes them to Diagnose. actualResult is forwarded unchanged to the troubleshooter.
        /// </summary>
        public void PerformQuery(bool actualResult)
        {
            Guid credential1 = Guid.Empty;
            Guid credential2 = Guid.Empty;
            Guid accessPoint = Guid.Empty;

            if (m_cebWhoCardholder.SelectedEntity != Guid.Empty)
            {
                Guid guid = m_cebWhoCardholder.SelectedEntity;
                IBOEntity boCardholder = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                if (boCardholder != null)
                {
                    if (boCardholder.Type == EntityType.Cardholder || boCardholder.Type == EntityType.Visitor)
                    {
                        // For a cardholder or visitor, the first combo gives credential1, and the
                        // second combo is read only when the reader needs two credentials.
                        if (_cbWhoCredential.SelectedItem is ComboItem selectedItemCredential1)
                        {
                            credential1 = selectedItemCredential1.Guid;
                            if (IsCardOrKeypad())
                            {
                                if (_cbWhoCredential2.SelectedItem is ComboItem selectedItemCredential2)
                                {
                                    credential2 = selectedItemCredential2.Guid;
                                }
                            }
                        }
                    }
                   else if (boCardholder.Type == EntityType.Credential)
                    {
                        // For a credential, the entity is credential1 and the first combo supplies
                        // credential2, again only for a card-or-keypad reader.
                        credential1 = boCardholder.EntityGuid;
                        if (IsCardOrKeypad())
                        {
                            if (_cbWhoCredential.SelectedItem is ComboItem selectedItemCredential2)
                            {
                                credential2 = selectedItemCredential2.Guid;
                            }
                        }
                    }
                }
            }

            if (m_cbDoorsideFloor.SelectedItem is ComboItem)
            {
                accessPoint = ((ComboItem)m_cbDoorsideFloor.SelectedItem).Guid;
            }

            // The picker value is re-tagged as Local whatever its Kind, because the picker works
            // in local time and Diagnose converts from local to UTC.
            DateTime when = new DateTime(m_dateTimePicker.Value.Ticks, DateTimeKind.Local);

            Diagnose(credential1, credential2, accessPoint, when, actualResult);
        }

        #endregion

        #region IDispose Implementation

        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool m_isDisposed;

        /// <inheritdoc/>
        public void Dispose()
        {
            if (m_isDisposed == false)
            {
                // Removing the command bindings detaches the Go command handlers from this
                // control.
                CommandBindings.Clear();

                if (m_cebDoorElevator != null)
                {
                    // Each browser's handler is removed before the browser is disposed, so
                    // disposal cannot call back into this page.
                    m_cebDoorElevator.SelectionChanged -= OnComboDoorElevator_SelectionChanged;
                    m_cebDoorElevator.Dispose();
                }

                if (m_cebWhoCardholder != null)
                {
                    m_cebWhoCardholder.SelectionChanged -= OnComboWhoCardholder_SelectionChanged;
                    m_cebWhoCardholder.Dispose();
                }

                // The side/floor combo is only unhooked, not disposed.
                m_cbDoorsideFloor.SelectionChanged -= OnComboDoorSideFloor_SelectionChanged;

                m_isDisposed = true;
            }
        }
        #endregion
    }

}
