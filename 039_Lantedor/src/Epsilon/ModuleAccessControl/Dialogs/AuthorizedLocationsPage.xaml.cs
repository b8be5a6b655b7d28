/*
 * Provides a WPF page where the user picks a cardholder, visitor or credential and a date and
 * time, then presses Go to list the doors and floors that entity could pass at that moment. Go
 * stores the chosen time in UTC, then checks the entity's access status and expiration mode,
 * adding warning or error rows to the bound Locations collection. If access may be valid,
 * ListAccess and GetAuthorizedLocations gather every related access point rule and group those
 * rules per door or floor in AccessLocationInfo objects. Each group is kept only if its positive
 * schedules, minus its negative ones, cover the time in the access point's own time zone. Load can
 * preset the selection and time before Go is run, and ComboItem is a sortable label, guid and
 * image holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
using Lantedor.Windows.Controls;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    public partial class AuthorizedLocationsPage : UserControl, IDisposable
    {
        #region AccessLocationInfoContainer

        /// <summary>
        /// Container for an access location.
        /// </summary>
        public class AccessLocationInfoContainer
        {
            #region Properties

            /// <summary>
            /// Set by GetImage from the ImageIndex passed in, and left null for a value outside the
            /// five handled cases.
            /// </summary>
            public Image Image { get; private set; }
            public string DoorElevator { get; private set; }
            public string DoorsideFloor { get; private set; }

            #endregion

            /// <summary>
            /// Builds a message row: the text fills the DoorElevator column and DoorsideFloor is
            /// empty. InsertItem(string, ImageIndex) uses this for every status and error line.
            /// </summary>
            public AccessLocationInfoContainer(string message, ImageIndex imageIndex)
                : this(message, string.Empty, imageIndex)
            {
            }

            /// <summary>
            /// Builds a location row from the group name, the access point name and the icon that
            /// InsertItem(AccessLocationInfo) picks.
            /// </summary>
            public AccessLocationInfoContainer(string doorElevator, string doorsideFloor, ImageIndex imageIndex)
            {
                DoorElevator = doorElevator;
                DoorsideFloor = doorsideFloor;
                Image = GetImage(imageIndex);
            }

            #region Private Methods

            /// <summary>
            /// Maps each ImageIndex to a small picture from ImageProvider; Elevator uses the cabin
            /// picture.
            /// </summary>
            private Image GetImage(ImageIndex imageIndex)
            {
                Image image = null;
                switch (imageIndex)
                {
                    case ImageIndex.Door:
                        image = ImageProvider.GetImageWPF(Images.SmallImage.PictoDoor);
                        break;

                    case ImageIndex.Elevator:
                        image = ImageProvider.GetImageWPF(Images.SmallImage.PictoCabin);
                        break;

                    case ImageIndex.Error:
                        image = ImageProvider.GetImageWPF(Images.SmallImage.PictoError);
                        break;

                    case ImageIndex.Result:
                        image = ImageProvider.GetImageWPF(Images.SmallImage.PictoResult);
                        break;

                    case ImageIndex.Unknown:
                        image = ImageProvider.GetImageWPF(Images.SmallImage.PictoUnknown);
                        break;
                }

                return image;
            }

            #endregion
        }

        #endregion AccessLocationInfoContainer

        // Dependency properties
        public static readonly DependencyProperty LocationsProperty = DependencyProperty.Register("Locations", typeof(ObservableCollection<AccessLocationInfoContainer>), typeof(AuthorizedLocationsPage));

        // Command bindings
        public static RoutedCommand GoCommand = new RoutedCommand();

        // Members
        private Guid m_originalEntityGuid = Guid.Empty;

        /// <summary>
        /// Set on each Go and read by ListAccess, SomeActive and GetAuthorizedLocations for every
        /// date comparison, so it must be stored before those methods run. It stays MinValue until
        /// the first Go.
        /// </summary>
        private DateTime m_originalDateTimeUtc = DateTime.MinValue;
        /// <summary>
        /// Lets Dispose run its cleanup only once.
        /// </summary>
        private bool m_isDisposed = false;

        #region Properties

        /// <summary>
        /// The proxyservice widget this control is linked to.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// The workspace containing this troubleshooter.
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The locations reached by a cardholder, visitor or APG during a specified period.
        /// </summary>
        public ObservableCollection<AccessLocationInfoContainer> Locations
        {
            // Backed by LocationsProperty so bindings see the collection. Initialize assigns it
            // once; after that the collection is only cleared and added to.
            get { return (ObservableCollection<AccessLocationInfoContainer>)GetValue(LocationsProperty); }
            set { SetValue(LocationsProperty, value); }
        }

        #endregion Properties

        #region C'tors

        /// <summary>
        /// Constructor.
        /// </summary>
        public AuthorizedLocationsPage(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // Must run before Initialize, which reads the named controls m_lblWhen, m_lblWho,
            // m_btnGo and m_cebWho.
            InitializeComponent();

            Workspace = workspace;
            // Every entity lookup on this page goes through this proxy.
            Proxy = workspace.Proxy;

            Initialize();
        }

        /// <summary>
        /// Initializes the labels and the who combo box.
        /// </summary>
        private void Initialize()
        {
            // Created before anything can add rows; the Go handler clears it instead of replacing
            // it.
            Locations = new ObservableCollection<AccessLocationInfoContainer>();
            m_lblWhen.Content = TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle10);
            m_lblWho.Content = TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle11);
            m_btnGo.Content = TLanguage.GetString(InternalId.DefaultGo);

            // Load up who combo
            m_cebWho.Initialize(Workspace);
            // Both lists are emptied first so that only the types added below remain.
            m_cebWho.EntityTypes.Clear();
            m_cebWho.SelectableEntityTypes.Clear();

            // Populate lists
            m_cebWho.EntityTypes.Add(EntityType.Group);
            // EntityTypes gets five types, while only three of them are added to
            // SelectableEntityTypes below.
            m_cebWho.EntityTypes.Add(EntityType.VisitorCredential);
            m_cebWho.EntityTypes.Add(EntityType.Cardholder);
            m_cebWho.EntityTypes.Add(EntityType.Credential);
            m_cebWho.EntityTypes.Add(EntityType.Visitor);

            // These three selectable types are the only ones the Go handler's switch acts on.
            m_cebWho.SelectableEntityTypes.Add(EntityType.Cardholder);
            m_cebWho.SelectableEntityTypes.Add(EntityType.Credential);
            m_cebWho.SelectableEntityTypes.Add(EntityType.Visitor);

            // Force list to expand
            m_cebWho.Refresh();
        }

        #endregion C'tors

        #region Event handlers

        /// <summary>
        /// Runs on GoCommand. It clears earlier results, captures the selection and the time,
        /// resolves the entity, and sends it to the cardholder path or the credential path.
        /// </summary>
        private void OnCommandGo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Clearing first means each run shows only its own rows.
            Locations.Clear();
            m_originalEntityGuid = m_cebWho.SelectedEntity;
            // ToUniversalTime treats a Local or Unspecified picker value as local time; for
            // example, 10:00 in a UTC+2 zone becomes 08:00 UTC for all later checks.
            m_originalDateTimeUtc = m_dateTimePicker.Value.ToUniversalTime();

            IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(m_originalEntityGuid);
            try
            {
                // An entity that cannot be resolved leaves the list empty and adds no message.
                if (boEntity == null)
                    return;

                bool bReportFromDatabase = false;

                // Entity types other than Cardholder, Visitor and Credential add no rows.
                switch (boEntity.Type)
                {
                    case EntityType.Cardholder:
                    case EntityType.Visitor:
                        ListAccess(m_originalEntityGuid);
                        break;

                    case EntityType.Credential:
                        // A credential is checked first, and only if it may be active does the
                        // search move on to its cardholder.
                        IBOCredential boCredential = boEntity as IBOCredential;
                        if (boCredential == null)
                            return;

                        // For a granted credential, Infinite passes, Undefined passes after an
                        // Unknown warning row, and Date passes unless it has already expired.
                        if (boCredential.AccessStatus == AccessStatus.Granted)
                        {
                            switch (boCredential.ExpirationMode)
                            {
                                case ExpirationMode.Infinite:
                                    bReportFromDatabase = true;
                                    break;

                                case ExpirationMode.Undefined:
                                    InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle28), ImageIndex.Unknown);
                                    bReportFromDatabase = true;
                                    break;

                                case ExpirationMode.Date:
                                    // The test is strict: an expiration one hour before the query
                                    // time gives the error row, while an expiration equal to the
                                    // query time passes.
                                    if (boCredential.ExpirationDate < m_originalDateTimeUtc)
                                    {
                                        InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle27), ImageIndex.Error);

                                    }
                                    else
                                    {
                                        bReportFromDatabase = true;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // A credential that is not granted passes only in Period mode, once it
                            // is activated, and if its expiration is later than the query time or
                            // unset (MinValue). For example, activation 08:00, expiration 18:00
                            // and a query at 12:00 pass, while a query at 18:00 fails.
                            if (boCredential.ExpirationMode == ExpirationMode.Period
                                && boCredential.ActivationDate <= m_originalDateTimeUtc)
                            {
                                if (boCredential.ExpirationDate > m_originalDateTimeUtc // Expiration date is in UTC in Cred and Vis
                                    || boCredential.ExpirationDate == DateTime.MinValue)
                                {
                                    bReportFromDatabase = true;
                                }
                            }

                            // A non-granted credential that did not pass the period test adds one
                            // error row.
                            if (!bReportFromDatabase)
                            {
                                InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle13), ImageIndex.Error);
                            }
                        }

                        if (bReportFromDatabase)
                        {
                            // Continues with the credential's cardholder. ListAccess checks that
                            // cardholder's own status again, so a passing credential can still end
                            // with a cardholder error row.
                            ListAccess(boCredential.Cardholder);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enables Go only when an entity is selected. Otherwise CanExecute is left false and the
        /// event is not marked handled.
        /// </summary>
        private void OnCommandGo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_cebWho.SelectedEntity != Guid.Empty)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        #endregion Event handlers

        #region Public methods

        /// <summary>
        /// Presets the combo and the picker without running a query. A Utc or Unspecified dateTime
        /// is treated as UTC and shown in local time, and Go later converts it back to UTC.
        /// </summary>
        public void Load(Guid cardholderGuid, DateTime dateTime)
        {
            m_cebWho.SelectedEntity = cardholderGuid;
            var dt = dateTime;
            if (dateTime.Kind != DateTimeKind.Local)
                dt = TimeZoneInfo.ConvertTimeFromUtc(dateTime, TimeZoneInfo.Local);
            m_dateTimePicker.Value = dt;
        }

        /// <summary>
        /// Clearing CommandBindings detaches the Go handlers from this control before the entity
        /// combo is disposed.
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                CommandBindings.Clear();
                if (m_cebWho != null)
                    m_cebWho.Dispose();
                m_isDisposed = true;
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Adds a message row with the given icon.
        /// </summary>
        private void InsertItem(string sText, ImageIndex eImage)
        {
            var item = new AccessLocationInfoContainer(sText, eImage);
            Locations.Add(item);
        }

        /// <summary>
        /// Adds a location row showing the parent access point group name and the access point
        /// name.
        /// </summary>
        private void InsertItem(AccessLocationInfo oInfo)
        {
            // AccessPointType is set by Qualifies, and this overload is called only after
            // Qualifies returned true, so the type is filled in by then. Floors get the elevator
            // icon and doors the door icon.
            ImageIndex eImage = ((oInfo.AccessPointType == AccessPointType.Floor) ? ImageIndex.Elevator : ImageIndex.Door);
            var item = new AccessLocationInfoContainer(oInfo.DoorName, oInfo.SideName, eImage);
            Locations.Add(item);
        }

        /// <summary>
        /// Applies the same status and expiration checks to the cardholder, with
        /// cardholder-specific messages. A cardholder that cannot be resolved adds an error row and
        /// stops.
        /// </summary>
        private void ListAccess(Guid guidCardholder)
        {
            IBOCardholder boCardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(guidCardholder);
            if (boCardholder == null)
            {
                InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle15), ImageIndex.Error);
                return;
            }

            bool bReportFromDatabase = false;

            // Granted: Date passes unless already expired, Undefined passes after an Unknown
            // warning row, and Infinite passes.
            if (boCardholder.AccessStatus == AccessStatus.Granted)
            {
                switch (boCardholder.ExpirationMode)
                {
                    case ExpirationMode.Date:
                        // A strict comparison, as on the credential path.
                        if (boCardholder.ExpirationDate < m_originalDateTimeUtc)
                        {
                            InsertItem(TLanguage.GetString(InternalId.VisitorExpiredDate), ImageIndex.Error);
                        }
                        else
                        {
                            bReportFromDatabase = true;
                        }
                        break;

                    case ExpirationMode.Undefined:
                        InsertItem(TLanguage.GetString(InternalId.VisitorExpirationDateUndefined), ImageIndex.Unknown);
                        bReportFromDatabase = true;
                        break;

                    case ExpirationMode.Infinite:
                        bReportFromDatabase = true;
                        break;
                }
            }
            else
            {
                // Denied Period mode needs the query time inside the window: activation at or
                // before it, and expiration after it or unset.
                if (boCardholder.ExpirationMode == ExpirationMode.Period)
                {
                    if (boCardholder.ActivationDate <= m_originalDateTimeUtc
                        && (boCardholder.ExpirationDate > m_originalDateTimeUtc
                            || boCardholder.ExpirationDate == DateTime.MinValue))
                    {
                        bReportFromDatabase = true;
                    }
                    else
                    {
                        InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle14), ImageIndex.Error);
                    }
                }
                else
                {
                    // Denied cardholders that are not in Period mode do not go on to the location
                    // search.
                    InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle14), ImageIndex.Error);
                }
            }

            if (bReportFromDatabase)
            {
                // The only way into the location search.
                GetAuthorizedLocations(boCardholder);
            }
        }

        /// <summary>
        /// Needs at least one active credential, as judged by SomeActive. Without one, it adds a
        /// single error row and lists nothing.
        /// </summary>
        private void GetAuthorizedLocations(IBOCardholder boCardholder)
        {
            if (SomeActive(boCardholder.Credentials))
            {
                var lstAccessPointRules = new List<Guid>();

                // Add the rule for the All Open Sesame. The Troubleshooter will not list it in ListAccessPointRule.
                // Consider restricted because the OOPS button can't be clicked by anyone.
                lstAccessPointRules.Add(Guids.AllOpenRule);

                // Appends the cardholder's related rule guids, by ref, to the list that already
                // holds AllOpenRule.
                boCardholder.GetAllRelatedAccessPointRules(ref lstAccessPointRules);

                // Determine effective permission of the cardholder
                int nRight = Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic.GetCardholderPermissionLevel(Proxy, boCardholder);

                // Keyed by door or floor guid, each value gathers every rule that reaches that
                // point, so a door reached by two rules yields one row.
                var cardholderAccess = new Hashtable();

                foreach (Guid guidAccessPointRule in lstAccessPointRules)
                {
                    // Rule guids that do not resolve are skipped.
                    IBOAccessPointRule boRule = Proxy.EntityManager.GetEntity<IBOAccessPointRule>(guidAccessPointRule);
                    if (boRule == null)
                        continue;

                    foreach (Guid guidAP in boRule.AccessPoint)
                    {
                        var boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidAP);
                        // A fresh list for each access point. It stays empty, so nothing is
                        // recorded, when the permission check fails or the type is not door, floor
                        // or elevator.
                        var guids = new List<Guid>();

                        if (boAccessPoint != null)
                        {
                            // Check access point permission level
                            if (Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic.GetParentPermissionLevel(Proxy, boAccessPoint) >= nRight)
                            {
                                // Then check for the child access point (doors or floor)
                                if (boAccessPoint.AccessPointType == AccessPointType.Door || boAccessPoint.AccessPointType == AccessPointType.Floor)
                                {
                                    // Reached only when GetParentPermissionLevel for the access
                                    // point is at least the cardholder's level nRight.
                                    guids.Add(guidAP);
                                }
                                else
                                {
                                    // An elevator contributes its child access points rather than
                                    // itself.
                                    if (boAccessPoint.AccessPointType == AccessPointType.Elevator)
                                        guids = boAccessPoint.Children;
                                }
                            }

                            // Construct report result
                            foreach (Guid guid in guids)
                            {
                                // The first rule seen for a point creates its entry; later rules
                                // are added to that entry, and AddRule skips a rule it already
                                // holds.
                                if (!cardholderAccess.Contains(guid))
                                    cardholderAccess.Add(guid, new AccessLocationInfo(guid, boRule, Proxy));
                                else
                                {
                                    var oInfo = cardholderAccess[guid] as AccessLocationInfo;
                                    if (oInfo != null)
                                        oInfo.AddRule(boRule);
                                }
                            }
                        }
                    }
                }

                // Kept in UTC here, because each AccessLocationInfo converts it to its access
                // point's time zone.
                var dtQuery = m_originalDateTimeUtc;

                foreach (AccessLocationInfo alInfo in cardholderAccess.Values)
                {
                    // Hashtable enumeration order is not defined, so the row order does not follow
                    // rule order.
                    if (alInfo.Qualifies(dtQuery))
                        InsertItem(alInfo);
                }

                // Display an empty message.
                if (Locations.Count == 0)
                {
                    // Counts every row, including warnings added earlier. For example, an
                    // Undefined expiration adds an Unknown row first, and this empty-result
                    // message is then not shown even if no location qualified.
                    InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle16), ImageIndex.Result);
                }
                return;
            }
            else
            {
                // No active credential was found for the cardholder.
                InsertItem(TLanguage.GetString(InternalId.DialogTroubleShooter_SelectTitle17), ImageIndex.Error);
            }
        }

        /// <summary>
        /// Returns true on the first granted credential, whatever its expiration. A denied
        /// credential counts only in Period mode, when its window contains the query time or its
        /// ExpirationDate is MinValue. Unresolved credentials are skipped, and an empty list gives
        /// false.
        /// </summary>
        private bool SomeActive(IEnumerable<Guid> lstCredentials)
        {
            var dtQuery = m_originalDateTimeUtc;

            // Credentials are resolved one by one as the loop advances, so the lookups stop at the
            // first match.
            foreach (var boCredential in lstCredentials.Select(guidCredential => Proxy.EntityManager.GetEntity<IBOCredential>(guidCredential)).Where(boCredential => boCredential != null))
            {
                if (boCredential.AccessStatus == AccessStatus.Granted)
                    return true;

                if (boCredential.AccessStatus == AccessStatus.Denied)
                {
                    if (boCredential.ExpirationMode == ExpirationMode.Period)
                    {
                        if ((boCredential.ActivationDate <= dtQuery && boCredential.ExpirationDate > dtQuery)
                            || boCredential.ExpirationDate == DateTime.MinValue)
                            return true;
                    }
                }
            }

            return false;
        }

        #endregion Private methods

        #region Private classes

        /// <summary>
        /// Chooses the icon that GetImage returns for a row.
        /// </summary>
        public enum ImageIndex
        {
            Unknown,
            Error,
            Result,
            Door,
            Elevator
        }

        /// <summary>
        /// Container for displaying an access location in the results listview.
        /// </summary>
        private class AccessLocationInfo
        {
            /// <summary>
            /// The rules reaching this access point, with repeats skipped by AddRule.
            /// </summary>
            private readonly List<IBOAccessPointRule> m_lstRules = new List<IBOAccessPointRule>();
            private readonly Guid m_guidAccessPoint;
            private readonly IDatastoreProxy m_oProxy;

            #region Properties

            /// <summary>
            /// The name of the access point's parent group, looked up on every read. It is empty if
            /// either lookup fails.
            /// </summary>
            public string DoorName
            {
                get
                {
                    var sName = string.Empty;
                    var boAccessPoint = m_oProxy.EntityManager.GetEntity<IBOAccessPoint>(m_guidAccessPoint);
                    if (boAccessPoint != null)
                    {
                        var boGroup = m_oProxy.EntityManager.GetEntity<IBOAccessPointGroup>(boAccessPoint.GetParentAPG());
                        if (boGroup != null)
                            sName = boGroup.Name;
                    }
                    return sName;
                }
            }

            /// <summary>
            /// True when every held rule is negative. The list is never empty, because the
            /// constructor adds a rule.
            /// </summary>
            private bool IsAllNegative
            {
                get
                {
                    return m_lstRules.All(boRule => boRule.Positive == false);
                }
            }

            public string SideName
            {
                get
                {
                    string sName = string.Empty;
                    var boAccessPoint = m_oProxy.EntityManager.GetEntity<IBOAccessPoint>(m_guidAccessPoint);
                    if (boAccessPoint != null)
                        sName = boAccessPoint.Name;

                    return sName;
                }
            }

            /// <summary>
            /// Holds the enum's default value until Qualifies has passed its type check.
            /// </summary>
            internal AccessPointType AccessPointType
            {
                get { return m_eAccessPointType; }
            }

            #endregion

            #region Constructors

            /// <summary>
            /// Starts with the first rule that reached this access point.
            /// </summary>
            public AccessLocationInfo(Guid guidAccessPoint, IBOAccessPointRule boRule, IDatastoreProxy oProxy)
            {
                m_oProxy = oProxy;
                m_guidAccessPoint = guidAccessPoint;
                AddRule(boRule);
            }
            #endregion

            #region Methods

            /// <summary>
            /// A duplicate rule is ignored, so it is never counted twice in Qualifies.
            /// </summary>
            public void AddRule(IBOAccessPointRule boRule)
            {
                if (!m_lstRules.Contains(boRule))
                    m_lstRules.Add(boRule);
            }

            /// <summary>
            /// False when every rule is negative, or when the access point is missing or is not a
            /// door or floor. Otherwise it builds positive and negative schedule coverages and
            /// tests the query time against the positive set after subtracting the negative set.
            /// </summary>
            public bool Qualifies(DateTime dtQuery)
            {
                if (IsAllNegative)
                    return false;

                var boAccessPoint = m_oProxy.EntityManager.GetEntity<IBOAccessPoint>(m_guidAccessPoint);
                if (boAccessPoint == null
                    || (boAccessPoint.AccessPointType != AccessPointType.Door
                    && boAccessPoint.AccessPointType != AccessPointType.Floor))
                        return false;

                // Recorded here so that InsertItem(AccessLocationInfo) can choose the icon.
                m_eAccessPointType = boAccessPoint.AccessPointType;

                // Schedules are checked in the access point's time zone; for example, 14:00 UTC at
                // an access point in UTC-5 is tested as 09:00.
                var dtQueryOnPACTimezone = TimeZoneInfo.ConvertTimeFromUtc(dtQuery, boAccessPoint.TimeZone);

                var lstCoverages = new List<CoverageBase>();
                var lstNegatives = new List<CoverageBase>();

                foreach (var boRule in m_lstRules)
                {
                    // Positive rules feed lstCoverages and negative rules feed lstNegatives. A
                    // rule whose schedule does not resolve contributes nothing.
                    List<CoverageBase> lstPartial = boRule.Positive ? lstCoverages : lstNegatives;
                    var boSchedule = m_oProxy.EntityManager.GetEntity<IBOSchedule>(boRule.Schedule);
                    if (boSchedule != null)
                        lstPartial.Add(CoverageSerializer.Deserialize(boSchedule.XmlData));
                }

                var all = new CoverageSet(lstCoverages);
                // Despite its name, approved holds the coverages of the negative rules.
                CoverageSet approved = new CoverageSet(lstNegatives);

                // Apply begining of day mecanism
                var context = new CoverageDateContext(dtQueryOnPACTimezone);

                // Passes the local query time and a one-day span to Substract, then tests whether
                // the remaining coverage covers the date context built from that time.
                return all.Substract(approved, dtQueryOnPACTimezone, new TimeSpan(1, 0, 0, 0)).IsTimeCovered(context);
            }

            #endregion

            /// <summary>
            /// Written only by Qualifies.
            /// </summary>
            private AccessPointType m_eAccessPointType;
        }


        #endregion Private classes
    }

    #region ComboItem

    /// <summary>
    /// This class allows for embeddable guids in the combo box.
    /// </summary>
    public class ComboItem : IComparable<ComboItem>
    {
        #region Properties

        /// <summary>
        /// An iconic image.
        /// </summary>
        public System.Windows.Media.ImageSource Image { get; set; }

        /// <summary>
        /// Guid.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// String.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Constructors without an order set it to -1, and CompareTo sorts by this value alone, so
        /// items with equal Order compare as equal whatever their Text.
        /// </summary>
        public int Order { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="guidAP">Guid.</param>
        /// <param name="sText">Label.</param>
        public ComboItem(Guid guidAP, string sText)
            : this(guidAP, sText, -1)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="guidAP">Guid.</param>
        /// <param name="sText">Label.</param>
        public ComboItem(Guid guidAP, string sText, int nOrder)
        {
            Guid = guidAP;
            Text = sText;
            Order = nOrder;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ComboItem(Guid guidAP, string sText, System.Windows.Media.ImageSource image): this(guidAP, sText, -1, image) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ComboItem(Guid guidAP, string sText, int nOrder, System.Windows.Media.ImageSource image)
            : this(guidAP, sText, nOrder)
        {
            Image = image;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returning Text makes combo boxes show the label.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        public int CompareTo(ComboItem other)
        {
            // Ascending by Order; Text and Guid play no part.
            return Order.CompareTo(other.Order);
        }

        #endregion
    }

    #endregion
}
