/*
 * Runs an I/O configuration report. The operator's device and access-point-group choices become an
 * IOConfigReportQuery, which is sent to the proxy's IOConfigurationManager, and the completed
 * DataTable is merged into the result. Execute fills the query that CreateReportQuery built and
 * keeps the returned cookie. OnProxyQueryCompleted, hooked up in SubscribeProxy, ignores any
 * completion whose cookie does not verify; otherwise it merges the data or raises an error, then
 * signals completion. GetDevices and GetExcludedDevices expand selected units and interface
 * modules into individual device ids, and BuildField and CreateField map the column-name constants
 * to report fields.
 */
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.PlatformInterface.Common.Enumerations;
using Lantedor.Synergis.Reporting.Data;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Windows.Data.Fields;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Strings = Lantedor.Synergis.Windows.Resources.Strings;
using SecuritySentinel = Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Represents a IO Config Report.
    /// </summary>
    [TaskConfiguration(new ApplicationType[] { ApplicationType.SecurityDesk, ApplicationType.ConfigTool })]
    [ExportFullReport(false)]
    [ReportPageLayout(PageLayout.Landscape)]
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    [PrivilegeSecurity(new string[] { "{954CE185-0804-4c49-9F8A-115DB58C9425}" })]
    [Report("{CD1A9546-9297-4980-BBA3-C8504EFF2355}", 2669, "{340CEF30-B673-48de-A568-5C5E7FD6770B}", Sentinel.Common.Enumerations.Images.SmallImage.IOConfiguration, Sentinel.Common.Enumerations.Images.LargeImage.IOConfiguration,
              2830, 7073, TechnologyType.AccessControl)]
    public class IOConfigReport : ProxyReport
    {
        /// <summary>
        ///  Represents the unit name.
        /// </summary>
        public const String UnitName = "UnitName";

        /// <summary>
        /// Represents the type of unit.
        /// </summary>
        public const String UnitType = "UnitType";

        /// <summary>
        /// Represent the interface name.
        /// </summary>
        public const String InterfaceName = "InterfaceName";

        /// <summary>
        /// Represent the device name.
        /// </summary>
        public const String DeviceName = "DeviceName";

        /// <summary>
        /// Represent the physical name.
        /// </summary>
        public const String PhysicalName = "PhysicalName";

        /// <summary>
        /// Represent the role.
        /// </summary>
        public const String Role = "Role";

        /// <summary>
        /// Represent the controlling access point group.
        /// </summary>
        public const String Controlling = "Controlling";

        /// <summary>
        /// Represent the access manager.
        /// </summary>
        public const String AccessManager = "AccessManager";

        /// <summary>
        /// Represent the IP address.
        /// </summary>
        public const String IP = "IP";

        // Column names ending in Guid hold entity ids in the query's DataTable;
        // IOConfigReportResult matches these names and adds readable columns beside them.
        public const String UnitGuid = "UnitGuid";

        public const String DeviceGuid = "DeviceGuid";

        public const String AccessPointGuid = "AccessPointGuid";

        // The value is "AccessPointGroupGuid", not the constant's own name; IOConfigReportResult
        // switches on that literal to fill the Controlling column.
        public const String AccessPointGroup = "AccessPointGroupGuid";

        public const String ApplicationGuid = "ApplicationGuid";

        /// <summary>
        /// Instantiates a static field. 
        /// </summary>
        /// <param name="workspace">The workspace where the report is being instantiated.</param>
        /// <param name="fieldName">The field to be constructed.</param>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            // Only the unit id and the nine display columns are built here; DeviceGuid,
            // AccessPointGuid, AccessPointGroup, ApplicationGuid and any other name go to
            // ProxyReport.BuildField through the default case.
            switch (fieldName)
            {
                case UnitGuid:
                    // The unit id is a Guid field that is not sortable and is marked
                    // FieldSecurity.Hidden, unlike every display column below.
                    return new Field(UnitGuid, typeof(Guid), false)
                    {
                        Security = FieldSecurity.Hidden
                    };
                case UnitName:
                    // Each display column is a sortable string field with its own resourceId.
                    return new Field(UnitName, typeof(String), sortable: true, resourceId: 1794);

                case UnitType:
                    return new Field(UnitType, typeof(String), sortable: true, resourceId: 1901);

                case InterfaceName:
                    return new Field(InterfaceName, typeof(String), sortable: true, resourceId: 9890);

                case DeviceName:
                    return new Field(DeviceName, typeof(String), sortable: true, resourceId: 99);

                case PhysicalName:
                    return new Field(PhysicalName, typeof(String), sortable: true, resourceId: 2134);

                case Role:
                    return new Field(Role, typeof(String), sortable: true, resourceId: 93);

                case Controlling:
                    return new Field(Controlling, typeof(String), sortable: true, resourceId: 2670);

                case IP:
                    return new Field(IP, typeof(String), sortable: true, resourceId: 2301);

                case AccessManager:
                    return new Field(AccessManager, typeof(String), sortable: true, resourceId: 662);

                default:
                    return ProxyReport.BuildField(workspace, fieldName);
            }
        }

        /// <summary>
        /// When overridden in a derrived class, creates a new <see cref="IField"/> from the supplied parameters.
        /// </summary>
        public override IField CreateField(string fieldName)
        {
            // The static builder is tried first; base.CreateField is consulted only when
            // BuildField, including ProxyReport.BuildField in its default case, returns null.
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        /// See <see cref="IReportTask.Execute"/>.	
        /// </summary>		
        public override void Execute()
        {
            // The base step runs before the query is filled; Filter and ReportQuery are then cast
            // to the types that CreateReportFilter and CreateReportQuery create.
            base.Execute();

            IOConfigReportFilter filter = Filter as IOConfigReportFilter;
            IOConfigReportQuery reportQuery = ReportQuery as IOConfigReportQuery;
            // A null Devices criterion, which is what IOConfigReportFilter's constructor sets,
            // leaves the query's device list untouched; otherwise the included units, modules and
            // devices are flattened into device ids.
            if (filter.Devices != null)
            {
                reportQuery.Devices = GetDevices(filter);
            }

            if (filter.AccessPointGroups != null)
            {
                // Only IncludedEntities are copied, as given and without expansion into member
                // entities.
                reportQuery.AccessPointGroups = new Collection<Guid>(filter.AccessPointGroups.IncludedEntities);
            }

            // The query must be fully populated before this call. The returned cookie is stored so
            // that OnProxyQueryCompleted can ignore completions belonging to other queries.
            Cookie = Proxy.IOConfigurationManager.BeginIOConfigQuery(reportQuery);
        }

        protected override IQuery CreateReportQuery()
        {
            // The query is built for access points and capped at MaximumResultCount; Execute later
            // adds the device and group lists to this same object.
            var reportQuery = new IOConfigReportQuery(IOConfigurationQueryType.AccessPoints)
            {
                MaxResultsCount = MaximumResultCount
            };
            return reportQuery;
        }

        /// <summary>
        /// See <see cref="IReportTask.GetField"/>.
        /// </summary>
        /// <param name="fieldName">The field to be constructed.</param>
        public override IField GetField(string fieldName)
        {
            // Returns null for any name that ContainsField rejects, rather than passing it to
            // base.GetField.
            IField field = null;

            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }

            return field;
        }

        /// <summary>
        /// See <see cref="TaskBase.SubscribeProxy"/>.
        /// </summary>		
        protected override void SubscribeProxy()
        {
            // The handler is added only when a proxy exists, and UnsubscribeProxy removes the same
            // delegate under the same check; keeping the pair symmetric avoids duplicate or
            // leftover subscriptions.
            base.SubscribeProxy();

            if (Proxy != null)
            {
                Proxy.IOConfigurationManager.EventIOConfigQueryCompleted += OnProxyQueryCompleted;
            }
        }

        /// <summary>
        /// See <see cref="TaskBase.UnsubscribeProxy"/>.
        /// </summary>		
        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();

            if (Proxy != null)
            {
                Proxy.IOConfigurationManager.EventIOConfigQueryCompleted -= OnProxyQueryCompleted;
            }
        }

        // Builds the query's device list from Devices.IncludedEntities. Example: including unit U
        // (devices D1, D2, D3) and excluding D2 gives D1 and D3. Including D1 and excluding U
        // (devices D1, D2) gives D1, because GetExcludedDevices skips devices that are named in
        // IncludedEntities.
        private Collection<Guid> GetDevices(IOConfigReportFilter filter)
        {
            Collection<Guid> queryDevices = new Collection<Guid>();
            // Each included id is resolved through Proxy.EntityManager. Ids with no entity are
            // dropped, and entity types other than unit, interface module and device add nothing.
            foreach (IBOEntity boEntity in filter.Devices.IncludedEntities.Select(guidEntity => Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity))
                                                                          .Where(boEntity => boEntity != null))
            {
                switch (boEntity.Type)
                {
                    case EntityType.Unit:
                        if (boEntity is IBOAccessControlUnit boUnit)
                        {
                            // An expanded device is skipped when it is already in the list or
                            // excluded by id, so overlapping selections add each device once.
                            foreach (var device in boUnit.Devices.Where(device => !queryDevices.Contains(device) && !filter.Devices.ExcludedEntities.Contains(device)))
                            {
                                queryDevices.Add(device);
                            }
                        }
                        break;
                    case EntityType.InterfaceModule:
                        if (boEntity is IBOInterfaceModule boModule)
                        {
                            foreach (var device in boModule.Devices.Where(device => !queryDevices.Contains(device) && !filter.Devices.ExcludedEntities.Contains(device)))
                            {
                                queryDevices.Add(device);
                            }
                        }
                        break;
                    case EntityType.Device:
                        // A directly selected device is added even if its id is also excluded; the
                        // exclusion pass below then removes it.
                        if (!queryDevices.Contains(boEntity.EntityGuid))
                        {
                            queryDevices.Add(boEntity.EntityGuid);
                        }
                        break;
                    default:
                        break;
                }
            }

            // Removal runs after all inclusions, so devices excluded through an excluded unit or
            // module are dropped even when another included container brought them in.
            foreach (var deviceToExclude in GetExcludedDevices(filter))
            {
                if (queryDevices.Contains(deviceToExclude))
                {
                    queryDevices.Remove(deviceToExclude);
                }
            }

            // An empty list is replaced by a single Guid.Empty entry, so the query always receives
            // at least one device id whenever Devices is set.
            if (queryDevices.Count == 0)
            {
                queryDevices.Add(Guid.Empty);
            }

            return queryDevices;
        }

        // Mirrors GetDevices over Devices.ExcludedEntities. Excluded units and modules expand to
        // their devices, except devices that are explicitly included by id; excluded devices are
        // taken as they are.
        private Collection<Guid> GetExcludedDevices(IOConfigReportFilter filter)
        {
            Collection<Guid> excludedDevices = new Collection<Guid>();

            foreach (IBOEntity boEntity in filter.Devices.ExcludedEntities.Select(guidEntity => Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity))
                                                                          .Where(boEntity => boEntity != null))
            {
                switch (boEntity.Type)
                {
                    case EntityType.Unit:
                        if (boEntity is IBOAccessControlUnit boUnit)
                        {
                            foreach (var device in boUnit.Devices.Where(device => !excludedDevices.Contains(device) && !filter.Devices.IncludedEntities.Contains(device)))
                            {
                                excludedDevices.Add(device);
                            }
                        }
                        break;
                    case EntityType.InterfaceModule:
                        if (boEntity is IBOInterfaceModule boModule)
                        {
                            foreach (var device in boModule.Devices.Where(device => !excludedDevices.Contains(device) && !filter.Devices.IncludedEntities.Contains(device)))
                            {
                                excludedDevices.Add(device);
                            }
                        }
                        break;
                    case EntityType.Device:
                        if (!excludedDevices.Contains(boEntity.EntityGuid))
                        {
                            excludedDevices.Add(boEntity.EntityGuid);
                        }
                        break;
                    default:
                        break;
                }
            }

            return excludedDevices;
        }

        /// <summary>
        /// See <see cref="ReportTaskBase.CreateReportFilter"/>.
        /// </summary>        
        protected override ReportFilterBase CreateReportFilter()
        {
            return new IOConfigReportFilter();
        }

        /// <summary>
        /// Implementation of <see cref="ProxyReport.CreateReportResult"/>
        /// </summary>
        protected override ReportResultBase CreateReportResult()
        {
            return new IOConfigReportResult();
        }

        /// <summary>
        /// Inserts the default fields of the report. See <see cref="ProxyReport.InsertDefaultFields"/>
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // The nine display columns are inserted with true; UnitGuid is inserted after them
            // without that argument.
            InsertField(UnitName, true);
            InsertField(UnitType, true);
            InsertField(InterfaceName, true);
            InsertField(DeviceName, true);
            InsertField(PhysicalName, true);
            InsertField(Role, true);
            InsertField(Controlling, true);
            InsertField(IP, true);
            InsertField(AccessManager, true);
            InsertField(UnitGuid);

            // Custom-field columns for the Unit entity type are added after the built-in columns.
            AddCorrespondingCustomFields(EntityType.Unit);

            // Rows start out sorted by unit name in ascending order.
            Result.SortDescriptions.Add(new SortDescription(IOConfigReport.UnitName, ListSortDirection.Ascending));
        }

        /// <summary>
        /// Responds to the result returned by the OnProxyQueryCompleted event.
        /// This method communicates the result to the task sink and the attached listeners.
        /// </summary>
        /// <param name="cookie">The reference number of the query</param>
        /// <param name="result">
        /// The result of the query is successful or not
        /// <c>True</c>: successful operation
        /// <c>False</c>: Error occured and dataTable is null
        /// </param>
        /// <param name="dataTable">Datatable to populate the local custom query. This parametter is null in case of error.</param>
        /// <param name="error">The error if available</param>
        private void OnProxyQueryCompleted(int cookie, bool result, DataTable dataTable, Lantedor.Synergis.Common.SystemError error)
        {
            // Completions whose cookie fails VerifyCookie are ignored entirely, so they never
            // complete this report.
            if (!VerifyCookie(cookie))
                return;

            if (result)
            {
                // A successful completion may carry no table; DataReceived is still raised and the
                // report completes with nothing merged.
                if (dataTable != null)
                {
                    Result.MergeResult(dataTable);
                    // The table is disposed right after merging, so Result.MergeResult must have
                    // taken everything it needs before it returns.
                    dataTable.Dispose();
                }
                DataReceivedEventArgs dr = new DataReceivedEventArgs();
                OnDataReceived(dr);
            }
            else
            {
                // The error text comes from error.Origin first, then from the localized string for
                // ResourceId. When ResourceId is -1 and there is no Origin, the text stays empty.
                string strError = string.Empty;

                if (error.Origin != null)
                {
                    strError = error.Origin.ToString();
                }
                else if (error.ResourceId != -1)
                {
                    strError = Lantedor.Sentinel.Resources.TLanguage.GetString(error.ResourceId);
                }
                ThrowError(new ReportQueryError(ReportError.DataNotAvailable, strError));
            }
            // Reached after both branches, so completion is signalled on success and, when
            // ThrowError returns, on failure.
            OnCompleted();
        }
    }

}
