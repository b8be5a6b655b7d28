// Part of the Directory server stand-in: the IO configuration query (IIOConfigurationManager, what 040's IO configuration
// report calls), which the Access Manager roles answer from their units; here answered from the Directory file's units:
// one row per input, output and reader a unit lists (its Devices), with the access point wired to it and that access point's door or
// elevator (Guid.Empty when none), in the columns the report's result reads.
using System;
using System.Data;
using System.Linq;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Directory.StandIn
{
    internal sealed class IOConfigurationManager : IIOConfigurationManager
    {
        private readonly DirectoryServer m_server;
        private readonly Action<Action> m_answer;

        /// <summary>The manager of a connection, which raises the queries' answers (answer: DirectoryProxy.Answer).</summary>
        public IOConfigurationManager(DirectoryServer server, Action<Action> answer)
        {
            m_answer = answer;
            m_server = server;
        }

        public event VoidDelegate<int, bool, DataTable, SystemError> EventIOConfigQueryCompleted;

        /// <summary>Runs the query; its rows come by EventIOConfigQueryCompleted with the id returned.</summary>
        public int BeginIOConfigQuery(IOConfigReportQuery query)
        {
            var id = m_server.NextQueryId();
            m_answer(() => EventIOConfigQueryCompleted?.Invoke(id, true, Rows(query), null));
            return id;
        }

        /// <summary>The devices of the file's units, those the query lists (all when it lists none) and whose access point's
        /// door or elevator is one of the query's groups (any when it names none).</summary>
        private DataTable Rows(IOConfigReportQuery query)
        {
            var table = new DataTable();
            foreach (var column in new[] { "UnitGuid", "DeviceGuid", "AccessPointGuid", "AccessPointGroupGuid" })
                table.Columns.Add(column, typeof(Guid));
            var accessPoints = m_server.FindAll(EntityType.AccessPoint).OfType<BOAccessPoint>().ToList();
            foreach (var unit in m_server.FindAll(EntityType.Unit).OfType<BOAccessControlUnit>())
            {
                foreach (var device in unit.Devices.Select(m_server.Find).OfType<BODevice>())
                {
                    if (device.Deleted || !new[] { DeviceType.Input, DeviceType.Output, DeviceType.Reader }.Contains(device.DeviceType) || (query.Devices != null && !query.Devices.Contains(device.EntityGuid)))
                        continue;
                    var accessPoint = accessPoints.FirstOrDefault(ap => ap.Device == device.EntityGuid);
                    var group = accessPoint?.GetParentAPG() ?? Guid.Empty;
                    if (query.AccessPointGroups != null && query.AccessPointGroups.Count > 0 && !query.AccessPointGroups.Contains(group))
                        continue;
                    if (query.MaxResultsCount > 0 && table.Rows.Count == query.MaxResultsCount)
                        return table;
                    table.Rows.Add(unit.EntityGuid, device.EntityGuid, accessPoint?.EntityGuid ?? Guid.Empty, group);
                }
            }
            return table;
        }
    }
}
