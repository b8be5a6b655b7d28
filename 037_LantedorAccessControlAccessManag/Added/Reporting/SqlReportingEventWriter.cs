/*
 * Writes each custom event as one parameterized INSERT to SQL Server, opening a new connection for
 * every call and closing it before returning. BuildInsert is public and static, so the command can
 * be built without a connection. Because the row is already written when LogCustomEvent returns,
 * the backpressure members have nothing to wait for and complete at once.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Lantedor.AccessControl.AccessManager.Logging;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.AccessControl.Reporting
{
    /// <summary>
    /// Writes the role's custom events to the activity log's database (SQL Server), one row a
    /// call, as the call is made; so it never holds messages back.
    /// </summary>
    public class SqlReportingEventWriter : IReportingEventWriter, IExtensionEventProcessingServiceBackpressureInjector
    {
        /// <summary>
        /// The parameter names here must match those added in BuildInsert, one for each column.
        /// </summary>
        public const string InsertCustomEvent =
            "INSERT INTO CustomEvent (Timestamp, SourceEntity, EventType, Unit, AccessPointGroup, Device, AccessPoint, Cardholder, Credential, CredentialUniqueId, AccessRule) " +
            "VALUES (@Timestamp, @SourceEntity, @EventType, @Unit, @AccessPointGroup, @Device, @AccessPoint, @Cardholder, @Credential, @CredentialUniqueId, @AccessRule)";

        private readonly string m_connectionString;

        public SqlReportingEventWriter(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public void LogCustomEvent(CustomEvent customEvent, Guid? unit, Guid? accessPointGroup, Guid? device, Guid? accessPoint,
            Guid? cardholder, Guid? credential, string credentialUniqueId, Guid? accessRule)
        {
            // The connection is opened and disposed within each call, so nothing is shared between
            // calls or threads.
            using (var connection = new SqlConnection(m_connectionString))
            using (var command = BuildInsert(customEvent, unit, accessPointGroup, device, accessPoint, cardholder, credential, credentialUniqueId, accessRule))
            {
                connection.Open();
                // The command is built before the connection exists and attached only after it is
                // opened.
                command.Connection = connection;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The insert of one custom event, its values as parameters (null for those not given).</summary>
        public static SqlCommand BuildInsert(CustomEvent customEvent, Guid? unit, Guid? accessPointGroup, Guid? device, Guid? accessPoint,
            Guid? cardholder, Guid? credential, string credentialUniqueId, Guid? accessRule)
        {
            var command = new SqlCommand(InsertCustomEvent);
            // DateTime2 keeps the full range and precision of a .NET DateTime.
            command.Parameters.Add("@Timestamp", SqlDbType.DateTime2).Value = customEvent.Timestamp;
            command.Parameters.Add("@SourceEntity", SqlDbType.UniqueIdentifier).Value = customEvent.SourceEntity;
            // The event type is stored as the integer value of its enum.
            command.Parameters.Add("@EventType", SqlDbType.Int).Value = (int)customEvent.Type;
            Add(command, "@Unit", unit);
            Add(command, "@AccessPointGroup", accessPointGroup);
            Add(command, "@Device", device);
            Add(command, "@AccessPoint", accessPoint);
            Add(command, "@Cardholder", cardholder);
            Add(command, "@Credential", credential);
            // A null unique id is stored as DBNull; the parameter is declared with a length of
            // 256.
            command.Parameters.Add("@CredentialUniqueId", SqlDbType.NVarChar, 256).Value = (object)credentialUniqueId ?? DBNull.Value;
            Add(command, "@AccessRule", accessRule);
            return command;
        }

        private static void Add(SqlCommand command, string name, Guid? value)
        {
            // A Guid? without a value becomes DBNull, so the column receives NULL.
            command.Parameters.Add(name, SqlDbType.UniqueIdentifier).Value = value.HasValue ? (object)value.Value : DBNull.Value;
        }

        /// <summary>
        /// The cookie is always 0, since no write is ever pending.
        /// </summary>
        public Task<int> GetCookieAsync() => Task.FromResult(0);

        /// <summary>
        /// Completes immediately for any cookie, because every row was written synchronously.
        /// </summary>
        public Task WaitForMessagesCompletedAsync(int cookie) => Task.FromResult(true);
    }
}
