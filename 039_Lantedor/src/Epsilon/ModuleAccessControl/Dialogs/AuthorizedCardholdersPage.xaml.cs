/*
 * Lets the user pick a door or elevator, then one of its sides or floors, and a date and time, and
 * runs an access report that lists which cardholders and visitor profiles were granted or denied
 * at that access point at that moment. Choosing a door or elevator rebuilds SidesOrFloors from the
 * access point group's children. The Go command converts the picker time into the access point's
 * time zone, stores that time and the access point guid, and executes the report.
 * OnReportCompleted then fills Cardholders. A double-click or the Diagnostic command passes the
 * selected cardholder, with the stored time and access point, to the parent window's diagnostic
 * page. Load pre-fills the picker and both selections from outside, and Dispose detaches the
 * handlers and releases the child controls.
 */
using Lantedor.AccessControl.Module.Dialogs;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AccessControl;
using Lantedor.Synergis.Reporting.Dialogs;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Interaction logic for AuthorizedCardholdersPage.xaml
    /// </summary>
    public partial class AuthorizedCardholdersPage : IDisposable
    {
        /// <summary>
        /// Set to null by Dispose, which is why the double-click and Diagnostic handlers return
        /// early when it is null.
        /// </summary>
        private TroubleshooterWindow m_parentWindow;
        /// <summary>
        /// Time used by the last Go, already converted to the access point's time zone; it keeps
        /// its default value until a Go reaches the conversion step.
        /// </summary>
        private DateTime             m_originalGoDateTime;
        /// <summary>
        /// Access point guid of the last Go; it is stored before the entity lookup, so it changes
        /// even when that lookup fails.
        /// </summary>
        private Guid                 m_originalAPGuid;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Routed commands owned by this page; Dispose clears the page's command bindings.
        /// </summary>
        public static RoutedCommand GoCommand = new RoutedCommand("Go", typeof(AuthorizedCardholdersPage));
        public static RoutedCommand DiagnosticCommand = new RoutedCommand("Diagnostic", typeof(AuthorizedCardholdersPage));

        #region Properties

        public IDatastoreProxy Proxy
        {
            get;
            private set;
        }

        public IWorkspace Workspace
        {
            get;
            private set;
        }

        /// <summary>
        /// Rebuilt on every door or elevator selection, in sorted order: door sides get order 0 for
        /// side A and 1 for side B, and floors keep their logical order.
        /// </summary>
        public ObservableCollection<ComboItem> SidesOrFloors
        {
            get;
            private set;
        }

        /// <summary>
        /// Cleared at the start of each Go and filled by OnReportCompleted.
        /// </summary>
        public ObservableCollection<CardholderItem> Cardholders
        {
            get;
            private set;
        }


        /// <summary>
        /// One result row. It wraps either a cardholder or a visitor profile, and IsGranted is
        /// fixed when the row is created.
        /// </summary>
        public class CardholderItem
        {
            public IBOEntity Cardholder
            {
                get;
                private set;
            }
            public ImageSource Image
            {
                get;
                private set;
            }

            public bool IsGranted
            {
                get;
                private set;
            }

            public string Name
            {
                get => Cardholder.Name;
            }

            /// <summary>
            /// Null whenever the wrapped entity is not an IBOCardholder; LastName follows the same
            /// rule.
            /// </summary>
            public string FirstName 
            {
                get
                {
                    IBOCardholder cardholder = Cardholder as IBOCardholder;
                    if (cardholder != null)
                    {
                        return cardholder.FirstName;
                    }

                    return null;
                }
            }

            public string LastName
            {
                get
                {
                    IBOCardholder cardholder = Cardholder as IBOCardholder;
                    if (cardholder != null)
                    {
                        return cardholder.LastName;
                    }

                    return null;
                }
            }

            public CardholderItem(IBOEntity cardholder, ImageSource image, bool isGranted)
            {
                Cardholder = cardholder;
                Image = image;
                IsGranted = isGranted;
            }
        }

        #endregion

        /// <summary>
        /// Both collections are created before InitializeComponent, so they already exist when the
        /// XAML is loaded. The workspace must be non-null because its proxy is read at once.
        /// </summary>
        public AuthorizedCardholdersPage(IWorkspace workspace, TroubleshooterWindow parentWindow)
        {
            Cardholders = new ObservableCollection<CardholderItem>();
            SidesOrFloors = new ObservableCollection<ComboItem>();

            InitializeComponent();

            Workspace = workspace;
            Proxy = workspace.Proxy;
            m_parentWindow = parentWindow;
            Initialize();

        }

        #region Methods
        /// <summary>
        /// The browser shows access point groups, doors and elevators, but only doors and elevators
        /// can be selected, and synchronized entities are excluded. The selection handler is
        /// attached after Refresh.
        /// </summary>
        private void Initialize()
        {
            m_cebDoorElevator.Initialize(Workspace);
            m_cebDoorElevator.EntityTypes.Clear();
            m_cebDoorElevator.SelectableEntityTypes.Clear();

            m_cebDoorElevator.EntityTypes.Add(EntityType.AccessPointGroup);
            m_cebDoorElevator.EntityTypes.Add(EntityType.Door);
            m_cebDoorElevator.EntityTypes.Add(EntityType.Elevator);
            m_cebDoorElevator.SelectableEntityTypes.Add(EntityType.Door);
            m_cebDoorElevator.SelectableEntityTypes.Add(EntityType.Elevator);

            m_cebDoorElevator.AllowSynchronizedEntities = false;
            m_cebDoorElevator.Refresh();
            m_cebDoorElevator.SelectionChanged += OnComboDoorElevatorSelectionChanged;

            m_lvItems.MouseDoubleClick += OnListResultsMouseDoubleClick;
        }

        /// <summary>
        /// Passes the stored Go time unchanged, whereas the Diagnostic command first re-stamps that
        /// time as Local.
        /// </summary>
        private void OnListResultsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_parentWindow == null)
            {
                return;
            }

            CardholderItem cardholderItem = m_lvItems.SelectedItem as CardholderItem;
            if (cardholderItem == null)
            {
                return;
            }

            IBOCardholder cardholder = cardholderItem.Cardholder as IBOCardholder;
            if (cardholder != null)
            {
                m_parentWindow.SwitchToDiagnosticPage(cardholder.EntityGuid, m_originalGoDateTime, m_originalAPGuid);
            }
        }

        /// <summary>
        /// The selected entity is read as an access point group. Its type picks the label texts,
        /// and its children are filtered into SidesOrFloors.
        /// </summary>
        private void OnComboDoorElevatorSelectionChanged(object sender, EventArgs e)
        {
            IBOAccessPointGroup accessPointGroup = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(m_cebDoorElevator.SelectedEntity);
            if (accessPointGroup != null)
            {
                if (accessPointGroup.Type == EntityType.Elevator)
                {
                    m_accessPointGroupLabel.Content = TLanguage.GetString(298);
                    m_accessPointLabel.Content = TLanguage.GetString(1904);
                }
                else if (accessPointGroup.Type == EntityType.Door)
                {
                    m_accessPointGroupLabel.Content = TLanguage.GetString(297);
                    m_accessPointLabel.Content = TLanguage.GetString(295);
                }

                List<ComboItem> apList = new List<ComboItem>();
                foreach (var guid in accessPointGroup.Children)
                {
                    var ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guid);
                    if (ap == null)
                    {
                        continue;
                    }

                    // Floors are always kept. Door access points are kept only when linked to a
                    // device and on side A or B, and any other type is dropped.
                    if (ap.AccessPointType == AccessPointType.Floor)
                    {
                        apList.Add(new ComboItem(ap.EntityGuid, ap.Name, ap.LogicalOrder));
                    }
                    else if (ap.AccessPointType == AccessPointType.Door)
                    {
                        if (!ap.Device.Equals(Guid.Empty))
                        {
                            // Only use access point that is linked to a door device
                            if (ap.AccessPointSide == AccessPointSide.A)
                            {
                                apList.Add(new ComboItem(ap.EntityGuid, ap.Name, 0));
                            }
                            else if (ap.AccessPointSide == AccessPointSide.B)
                            {
                                apList.Add(new ComboItem(ap.EntityGuid, ap.Name, 1));
                            }
                        }
                    }
                }

                // Sorting puts side A before side B, or floors in logical order, before the list
                // is copied into the bound collection.
                apList.Sort();
                SidesOrFloors.Clear();
                foreach (ComboItem ap in apList)
                {
                    SidesOrFloors.Add(ap);
                }

                // Selects the first entry only when nothing is selected and the list is not empty.
                if (m_cbDoorsideFloor.SelectedIndex == -1 && SidesOrFloors.Count > 0)
                {
                    m_cbDoorsideFloor.SelectedIndex = 0;
                }
            }
            else
            {
                // No access point group was resolved, for example when the selection was cleared,
                // so the side and floor list is emptied.
                SidesOrFloors.Clear();
            }
        }

        /// <summary>
        /// The Kind is reset to Unspecified so the ticks are read as the machine's local time and
        /// then converted to the access point's zone. For example, 10:00 local at UTC-5 with an
        /// access point at UTC-8 becomes 07:00. With no time zone, the value is returned unchanged.
        /// </summary>
        private DateTime GetRemoteTime(DateTime dt, TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo != null)
            {
                dt = new DateTime(dt.Ticks, DateTimeKind.Unspecified);
                return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dt, timeZoneInfo.Id);
            }

            return dt;
        }

        /// <summary>
        /// The list is cleared first so old rows disappear even when the method returns early.
        /// Completed is attached before Execute, and the wait cursor set here is restored in
        /// OnReportCompleted.
        /// </summary>
        private void OnCommandGoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Cardholders.Clear();
            ComboItem item = m_cbDoorsideFloor.SelectedItem as ComboItem;
            if (item == null)
            {
                return;
            }

            m_originalAPGuid = item.Guid;
            var accessPoint =
                Proxy.EntityManager.GetEntity<IBOAccessPoint>(m_originalAPGuid);
            if (accessPoint == null)
            {
                return;
            }

            m_originalGoDateTime = GetRemoteTime(m_dateTimePicker.Value, accessPoint.TimeZone);

            AccessReport report = new AccessReport();
            report.Initialize(Workspace);
            AccessReportFilter filter = report.Filter as AccessReportFilter;
            // The access point and timestamp are applied only when the report's filter is an
            // AccessReportFilter.
            if (filter != null)
            {
                filter.AccessPoint = m_originalAPGuid;
                filter.Timestamp = m_originalGoDateTime;
            }

            report.Completed += OnReportCompleted;
            m_parentWindow.Cursor = System.Windows.Input.Cursors.Wait;
            report.Execute();
        }

        /// <summary>
        /// Each report row becomes a CardholderItem only when its CardholderGuid resolves to a
        /// Cardholder or a VisitorProfile entity. The row counts as granted when DeniedRules is
        /// null or empty. After the rows are added, errors are shown and the report is unsubscribed
        /// and disposed.
        /// </summary>
        private void OnReportCompleted(object sender, EventArgs e)
        {
            AccessReport report = sender as AccessReport;
            if (report != null)
            {
                foreach (System.Data.DataRow row in report.Result.Data.Rows)
                {
                    Guid guid = (Guid)row["CardholderGuid"];
                    string deniedRules = row["DeniedRules"] as string;
                    var creadential =
                        Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (creadential != null)
                    {
                        if (creadential.Type == EntityType.Cardholder || creadential.Type == EntityType.VisitorProfile)
                        {
                            CardholderItem cardholderItem = new CardholderItem(creadential, EntityImage.GetSmallImage(Proxy, guid), String.IsNullOrEmpty(deniedRules));

                            Cardholders.Add(cardholderItem);
                        }
                    }
                }

                ValidateErrors(report);

                report.Completed -= OnReportCompleted;
                report.Dispose();
            }

            // The cursor is restored only while the Go button is enabled and the page is not
            // disposed.
            if (m_btnGo.IsEnabled && m_parentWindow != null)
            {
                m_parentWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Nothing is shown when there are no errors. Errors with sub-results open a modal dialog
        /// owned by the parent window, and all other errors show a single warning message converted
        /// to text.
        /// </summary>
        private void ValidateErrors(AccessReport report)
        {
            ReportQueryError reportErrors = report.Errors;
            if (reportErrors == null)
            {
                return;
            }

            if (reportErrors.SubResults != null && reportErrors.SubResults.Count > 0)
            {
                var errorsWindow = new ReportErrorsDialog();
                errorsWindow.Initialize(Workspace, reportErrors);
                errorsWindow.Owner = m_parentWindow;

                errorsWindow.ShowDialog();
            }
            else
            {
                ReportErrorToStringConverter converter = new ReportErrorToStringConverter();
                converter.Initialize(Workspace.Proxy);
                WorkspaceMessageBox.Show(converter.Convert(reportErrors, typeof(string), null, null) as string,
                                         reportErrors.Message, TLanguage.GetString(19), EmoMessageBoxImage.Warning);

            }
        }

        /// <summary>
        /// Go is available only when a side or floor is selected.
        /// </summary>
        private void OnCommandGoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_cbDoorsideFloor.SelectedItem != null;
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the ticks of the stored time but marks them Local: 07:00 Unspecified becomes 07:00
        /// Local.
        /// </summary>
        private void OnCommandDiagnosticExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_parentWindow == null)
            {
                return;
            }

            CardholderItem cardholderItem = m_lvItems.SelectedItem as CardholderItem;
            if (cardholderItem == null)
            {
                return;
            }

            IBOCardholder cardholder = cardholderItem.Cardholder as IBOCardholder;
            if (cardholder != null)
            {
                DateTime dt = new DateTime(m_originalGoDateTime.Ticks, DateTimeKind.Local);
                m_parentWindow.SwitchToDiagnosticPage(cardholder.EntityGuid, dt, m_originalAPGuid);
            }
        }

        /// <summary>
        /// Enabled only when the selected row wraps an IBOCardholder, so visitor profile rows
        /// cannot open the diagnostic page.
        /// </summary>
        private void OnCommandDiagnosticCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CardholderItem cardholderItem = m_lvItems.SelectedItem as CardholderItem;
            if (cardholderItem == null)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }
            e.CanExecute = (cardholderItem.Cardholder as IBOCardholder) != null;
            e.Handled = true;
        }

        /// <summary>
        /// Does nothing if the guid is not an access point.
        /// </summary>
        public void Load(DateTime dateTime, Guid accessPointGuid)
        {
            IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
            if (accessPoint == null)
            {
                return;
            }

            DateTime localTime = dateTime;
            // Any non-Local value, including Unspecified, is treated as UTC and converted to
            // machine local time for the picker.
            if (dateTime.Kind != DateTimeKind.Local)
            {
                localTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime, TimeZoneInfo.Local);
            }
            m_dateTimePicker.Value = localTime;
            // The door takes precedence over the elevator when both are set.
            if (accessPoint.Door != Guid.Empty)
            {
                m_cebDoorElevator.SelectedEntity = accessPoint.Door;
            }
            else if (accessPoint.Elevator != Guid.Empty)
            {
                m_cebDoorElevator.SelectedEntity = accessPoint.Elevator;
            }

            // The loop expects SidesOrFloors to have been rebuilt for the door or elevator chosen
            // above. If no entry matches the guid, the combo's current selection is left as it is.
            foreach (ComboItem item in SidesOrFloors)
            {
                if (item.Guid == accessPointGuid)
                {
                    m_cbDoorsideFloor.SelectedItem = item;
                    break;
                }
            }

        }

        /// <summary>
        /// Nulls the parent window so the guarded handlers stop, clears the command bindings, and
        /// detaches both event handlers before disposing the controls.
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                m_parentWindow = null;
                this.CommandBindings.Clear();
                if (m_cebDoorElevator != null)
                {
                    m_cebDoorElevator.SelectionChanged -= OnComboDoorElevatorSelectionChanged;
                    m_cebDoorElevator.Dispose();
                }

                m_lvItems.MouseDoubleClick -= OnListResultsMouseDoubleClick;
                m_lvItems.Dispose();
                m_isDisposed = true;
            }
        }
        #endregion
    }
}
