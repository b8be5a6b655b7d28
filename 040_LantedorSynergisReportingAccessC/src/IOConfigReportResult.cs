/*
 * Adds readable columns to the IO configuration query's DataTable by resolving the id columns it
 * contains. MergeAssociatedColumns is called once per column. For UnitGuid, DeviceGuid,
 * AccessPointGuid and AccessPointGroupGuid it inserts new string columns named by IOConfigReport's
 * constants and fills them row by row from Proxy.EntityManager lookups. When an id resolves to no
 * entity, its new cells stay empty and the id is passed to EntityExist with true. Every column,
 * whether matched or not, ends in MergeCustomFieldsColumns, whose return value becomes this
 * method's result.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DataProviders.Resources;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.PlatformInterface.Common.Enumerations;
using Lantedor.Synergis.Reporting.Managers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.PlatformInterface.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Represents the result of the <see cref="IOConfigReport"/>.
    /// </summary>
    public class IOConfigReportResult : ProxyReportResult
    {
        #region Overriden methods
        /// <summary>
        /// Implementation of <see cref="ReportResult.MergeAssociatedColumns(System.Data.DataTable,System.Data.DataColumn)"/>. 
        /// </summary>
        /// <remarks>
        /// The false value is returned when there is no merge operation to do, <see cref="MergeResult"/> use
        /// the function to exclude column without processing.
        /// </remarks>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // A null column throws ArgumentNullException before any column is inserted.
            if (dataColumn == null)
            {
                throw new ArgumentNullException(nameof(dataColumn));
            }

            switch (dataColumn.ColumnName)
            {
                case "UnitGuid":
                    {
                        // The four unit columns are inserted before the row loop so their ordinals
                        // are valid while rows are filled; they are added only when the table
                        // actually has a UnitGuid column.
                        var unitNameColumn = InsertColumn(dataTable, IOConfigReport.UnitName, typeof(string));
                        var unitTypeColumn = InsertColumn(dataTable, IOConfigReport.UnitType, typeof(string));
                        var unitIPColumn = InsertColumn(dataTable, IOConfigReport.IP, typeof(string));
                        var unitAccessManager = InsertColumn(dataTable, IOConfigReport.AccessManager, typeof(string));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // Cells that do not hold a Guid, such as DBNull, are skipped and leave
                            // the new columns empty for that row.
                            object value = row[dataColumn.Ordinal];
                            if (value is Guid)
                            {
                                Guid gGuid = (Guid)value;
                                var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(gGuid);
                                if (unit != null)
                                {
                                    row[unitNameColumn.Ordinal] = unit.Name;

                                    // The unit type starts as the text for resource 708 and is
                                    // replaced only for the listed AccessControlUnitType values;
                                    // any other ExtensionType keeps that text. IPEBridge and
                                    // MSC1600 share resource 8544.
                                    string unitType = TLanguage.GetString(708);
                                    switch ((AccessControlUnitType)unit.ExtensionType)
                                    {
                                        case AccessControlUnitType.Controller:
                                            unitType = TLanguage.GetString(1865);
                                            break;
                                        case AccessControlUnitType.MinimalController:
                                            unitType = TLanguage.GetString(1866);
                                            break;
                                        case AccessControlUnitType.DataAppender:
                                            unitType = TLanguage.GetString(1867);
                                            break;
                                        case AccessControlUnitType.IPSecDataAppender:
                                            unitType = TLanguage.GetString(1868);
                                            break;
                                        case AccessControlUnitType.IPEBridge:
                                        case AccessControlUnitType.MSC1600:
                                            unitType = TLanguage.GetString(8544);
                                            break;
                                    }
                                    row[unitTypeColumn.Ordinal] = unitType;
                                    // The IP comes straight from the unit. The access manager is
                                    // the role referenced by unit.Owners.MasterRole, and its cell
                                    // stays empty when that role cannot be resolved.
                                    row[unitIPColumn.Ordinal] = unit.IPAddress;

                                    var accessManager = Proxy.EntityManager.GetEntity<IBORole>(unit.Owners.MasterRole);
                                    if (accessManager != null)
                                    {
                                        row[unitAccessManager.Ordinal] = accessManager.Name;
                                    }
                                }
                                else
                                {
                                    // An unresolved unit id is passed to EntityExist with true,
                                    // and the row keeps empty unit columns.
                                    Proxy.EntityManager.EntityExist(gGuid, true);
                                }
                            }
                        }
                    }
                    break;
                case "DeviceGuid":
                    {
                        // The three device columns are inserted once per merge, before any row is
                        // read.
                        var deviceNameColumn = InsertColumn(dataTable, IOConfigReport.DeviceName, typeof(string));
                        var interfaceNameColumn = InsertColumn(dataTable, IOConfigReport.InterfaceName, typeof(string));
                        var physicalNameColumn = InsertColumn(dataTable, IOConfigReport.PhysicalName, typeof(string));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            object value = row[dataColumn.Ordinal];
                            if (value is Guid)
                            {
                                Guid gGuid = (Guid)value;
                                var device = Proxy.EntityManager.GetEntity<IBODevice>(gGuid);
                                if (device != null)
                                {
                                    row[deviceNameColumn.Ordinal] = device.Name;
                                    row[physicalNameColumn.Ordinal] = device.PhysicalName;
                                    // The interface name is read through the IBOInterfaceModule
                                    // referenced by device.InterfaceModule and stays empty when
                                    // that module is not found; the device and physical names are
                                    // already set.
                                    var module = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(device.InterfaceModule);
                                    if (module != null)
                                    {
                                        row[interfaceNameColumn.Ordinal] = module.Name;
                                    }
                                }
                                else
                                {
                                    Proxy.EntityManager.EntityExist(gGuid, true);
                                }
                            }
                        }
                    }
                    break;
                case "AccessPointGuid":
                    {
                        // The role is resolved in priority order: access points under a door get
                        // the text for resource 499, floors under an elevator group get the text
                        // for resource 1924, and all others show the access point's own name.
                        var roleColumn = InsertColumn(dataTable, IOConfigReport.Role, typeof(string));

                        foreach (DataRow row in dataTable.Rows)
                        {
                            object value = row[dataColumn.Ordinal];
                            if (value is Guid)
                            {
                                Guid gGuid = (Guid)value;
                                // An empty id is first given the text for resource 499. The lookup
                                // still runs afterwards, and a found access point overwrites that
                                // text.
                                if (gGuid == Guid.Empty)
                                {
                                    row[roleColumn.Ordinal] = TLanguage.GetString(499);
                                }
                                var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(gGuid);
                                if (accessPoint != null)
                                {
                                    if (accessPoint.ParentAccessPointType == EntityType.Door)
                                    {
                                        row[roleColumn.Ordinal] = TLanguage.GetString(499);
                                    }
                                    else if (accessPoint.AccessPointType == AccessPointType.Floor && accessPoint.ParentAccessPointType == EntityType.ElevatorGroup)
                                    {
                                        row[roleColumn.Ordinal] = TLanguage.GetString(1924);
                                    }
                                    else
                                    {
                                        row[roleColumn.Ordinal] = accessPoint.Name;
                                    }
                                }
                                else
                                {
                                    Proxy.EntityManager.EntityExist(gGuid, true);
                                }
                            }
                        }
                    }
                    break;
                case "AccessPointGroupGuid":
                    {
                        // The text for an empty group id is fetched once, outside the row loop,
                        // and reused for every such row.
                        string accessPointGroupOut = TLanguage.GetString(702);
                        var workingGroupColumn = InsertColumn(dataTable, IOConfigReport.Controlling, typeof(string));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            object value = row[dataColumn.Ordinal];
                            if (value is Guid)
                            {
                                Guid gGuid = (Guid)value;
                                // As with the role column, an empty id receives the fixed text
                                // first, and a resolved group name replaces it.
                                if (gGuid == Guid.Empty)
                                {
                                    row[workingGroupColumn.Ordinal] = accessPointGroupOut;
                                }
                                var accessPointGroup = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(gGuid);
                                if (accessPointGroup != null)
                                {
                                    row[workingGroupColumn.Ordinal] = accessPointGroup.Name;
                                }
                                else
                                {
                                    Proxy.EntityManager.EntityExist(gGuid, true);
                                }
                            }
                        }
                    }
                    break;
            }
            // Runs for every column, including the id columns handled above, so the returned bool
            // always comes from MergeCustomFieldsColumns. Per the remarks, false tells MergeResult
            // that there was nothing to merge.
            return MergeCustomFieldsColumns(dataTable, dataColumn);
        }
        #endregion
    }
}
