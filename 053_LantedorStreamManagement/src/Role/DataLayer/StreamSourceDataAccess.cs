/*
 * Reads and writes StreamSource rows, mostly through the column-name helpers inherited from
 * DataAccessObject. Lookups by source path first filter on SourcePathHash and then narrow by full
 * identity when several rows share a hash. A row whose Association is set is replaced by the
 * source that association points to. A few methods build SQL by hand to read or update only some
 * columns. Others go through the StreamOwner and LantedorServer data-access objects to resolve
 * owners into RTSP endpoints or a subnet. Dispose does nothing.
 */
namespace Lantedor.StreamManagement.Role.DataLayer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Net.Streaming;
    using Lantedor.StreamManagement.Role.DataLayer.Helpers;
    using Lantedor.Synergis.Common.Enumerations;

    public class StreamSourceDataAccess : DataAccessObject<StreamSource, long>, IDisposable
    {
        public StreamSourceDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess) : base(dataAccessContext, dataAccess)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Removes every row whose SourceID appears in the given list.
        /// </summary>
        public void DeleteBySourceId(IEnumerable<Guid> sourceIds)
        {
            DeleteWhereIn("SourceID", sourceIds);
        }

        public void DeleteIfNotPresent(IEnumerable<Guid> sourceIds)
        {
            DeleteWhereIn("SourceID", sourceIds, true);
        }

        public IList<StreamSource> Get(IEnumerable<Guid> streamSourceIds)
        {
            return GetWhereIN("SourceID", streamSourceIds);
        }

        /// <summary>
        /// Returns one pair per requested source, in request order, holding the request and its
        /// stored match or null. With resetLastRegisteredInfo set, the same query also writes
        /// DateTime.MinValue into LastRegistered of the matched rows and returns the listed
        /// columns.
        /// </summary>
        public IList<Tuple<StreamSource, StreamSource>> Get(IEnumerable<StreamSource> streamSources, bool resetLastRegisteredInfo = false)
        {
            var results = new List<Tuple<StreamSource, StreamSource>>();
            // Lazy, so streamSources is enumerated here during the query and again in the loop
            // below.
            var hashes = streamSources.Select(streamSource => streamSource.SourcePathHash);

            // ToLookup groups rows that share a hash, so the dictionary never sees a duplicate
            // key; each value is the group of all rows with that hash.
            var candidatesByHash = (resetLastRegisteredInfo
                    ? UpdateAndGetUpdatedWhereIN("SourcePathHash", hashes,
                        new Dictionary<string, object> { { "LastRegistered", DateTime.MinValue } },
                        new List<string>
                        {
                            "Association",
                            "Id",
                            "MulticastIP",
                            "MulticastPort",
                            "Sdp",
                            "SourceId",
                            "SourcePathHash",
                            "StreamingMode",
                            "ElementaryId",
                            "StreamType",
                            "StreamOwners",
                            "Transport",
                            "LastRegistered"
                        })
                    : GetWhereIN("SourcePathHash", hashes))
                .ToLookup(streamSource => streamSource.SourcePathHash)
                .ToDictionary(y => y.Key);

            foreach (var requestedStreamSource in streamSources)
            {
                StreamSource candidate = null;
                int sourcePathHash = requestedStreamSource.SourcePathHash;
                IGrouping<int, StreamSource> sourceCandidates;
                
                // A hash with no stored rows leaves candidate null, which is added to the result
                // as "not found".
                if (candidatesByHash.TryGetValue(sourcePathHash, out sourceCandidates) && (sourceCandidates != null))
                {
                    // Hashes can collide, so the identity comparison picks the row that really
                    // matches. For example, if requests A and B both hash to 42 and two rows have
                    // hash 42, each request gets the row whose four identity fields equal its own.
                    candidate = sourceCandidates.FirstOrDefault(x => x.Equals(requestedStreamSource));
                }
                results.Add(new Tuple<StreamSource, StreamSource>(requestedStreamSource, candidate));
            }
            return results;
        }

        /// <summary>
        /// Zero rows for the hash returns null. More than one row means a collision or a duplicate,
        /// so the lookup is repeated with all four identity columns. A single row is returned after
        /// following its association.
        /// </summary>
        public StreamSource Get(IFusionUriPath sourcePath)
        {
            int sourcePathHash = StreamSourceIdentity.GetHashCodeFromSourcePath(sourcePath);

            IList<StreamSource> resultStreams = GetMultipleWhere("SourcePathHash", sourcePathHash);

            if (resultStreams.Count == 0)
            {
                return null;
            }
            if (resultStreams.Count > 1)
            {
                return Get(sourcePath.StreamingMode, sourcePath.CollectionId, sourcePath.ElementaryId, sourcePath.MediaType);
            }
            return GetAssociatedSource(resultStreams[0]);
        }

        public IList<StreamSource> Get(StreamingMode streamingMode)
        {
            return GetMultipleWhere("StreamingMode", (byte)streamingMode);
        }

        public IList<StreamSource> Get(StreamingMode streamingMode, Guid sourceId)
        {
            return GetWhere(new Dictionary<string, object>
            {
                {"SourceId", sourceId},
                {"StreamingMode", (byte)streamingMode}
            });
        }

        public IList<StreamSource> Get(Dictionary<string, object> clauses)
        {
            return GetWhere(clauses);
        }

        /// <summary>
        /// Queries on all four identity columns together. More than one match is logged through
        /// Assert, and the first row is used.
        /// </summary>
        public StreamSource Get(StreamingMode streamingMode, Guid collectionId, Guid elementId, Guid mediaType)
        {
            IList<StreamSource> resultStreams = GetWhere(new Dictionary<string, object>
            {
                {"SourceId", collectionId},
                {"ElementaryId", elementId},
                {"StreamType", mediaType},
                {"StreamingMode", (byte)streamingMode}
            });

            if (resultStreams.Count == 0)
            {
                return null;
            }
            if (resultStreams.Count != 1)
            {
                // If multiple results, we log an error, but we'll continue with the first instance anyway.
                Context.Logger.Assert(resultStreams.Count == 1, string.Format("Multiple stream sources for mode:{0} sourceId:{1} type:{2} id:{3}", streamingMode, collectionId, elementId, mediaType));
            }

            // Follows Association when set, so the caller may get a different row than the one
            // matched.
            return GetAssociatedSource(resultStreams[0]);
        }
        
        /// <summary>
        /// Parses the text into a URI path and then uses the hash-based lookup above.
        /// </summary>
        public StreamSource Get(string sourcePath)
        {
            return Get(new UriPathBuilder(sourcePath).Build());
        }

        public IList<StreamSource> GetFromHash(IEnumerable<int> hashes)
        {
            return GetWhereIN("SourcePathHash", hashes);
        }

        public StreamSource GetFromHash(int sourcePathHash)
        {
            return GetWhere("SourcePathHash", sourcePathHash);
        }

        public IList<StreamSource> GetFromElementaryId(IEnumerable<Guid> ElementaryIds)
        {
            return GetWhereIN("ElementaryId", ElementaryIds);
        }

        /// <summary>
        /// Maps each owner id to the endpoints formed from its server's private addresses and the
        /// owner's RtspPort. ToDictionary throws if the owner query returns the same Id twice.
        /// </summary>
        public Dictionary<Guid, IEnumerable<IPEndPoint>> GetRtspServers(StreamSource streamSource)
        {
            // Find defined server for given stream owner
            var streamOwnerGuids = streamSource.GetStreamOwnerGuids();
            var owners = DataAccess.StreamOwner.GetIn(streamOwnerGuids).ToDictionary(owner => owner.Id);
            var rtspServers = new Dictionary<Guid, IEnumerable<IPEndPoint>>(FairGuidComparer.Default);

            foreach (var streamOwner in owners.Values)
            {
                LantedorServer myServer = DataAccess.LantedorServer.Get(streamOwner.LantedorServer);
                StreamOwner rtspOwner = streamOwner;
                var endPoint = myServer.PrivateAddressList.GetIpEndPoints(rtspOwner.RtspPort);
                rtspServers.Add(streamOwner.Id, endPoint);
            }
            return rtspServers;
        }

        /// <summary>
        /// The N format writes the guid as 32 hex digits without hyphens; with % on both sides the
        /// LIKE matches any owners string that contains the guid in that form.
        /// </summary>
        public ICollection<StreamSource> GetSourcesFromOwner(Guid owner)
        {
            // the right wild card for sql is '%' to finish the string
            string wildcard = string.Format("%{0:N}%", owner);

            return GetWhere(new Dictionary<string, object> { {"StreamOwners", wildcard}}, SqlJoinCondition.And, SqlEqualityOperator.Like);
        }

        /// <summary>
        /// Reads only Id, SourceId, StreamOwners and LastRegistered; the other properties of the
        /// returned objects keep their defaults, such as a null Sdp and Association.
        /// </summary>
        public ICollection<StreamSource> GetSourcesSpecificColumnsFromOwner(Guid owner)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                Stopwatch chrono = StartChrono();
                var columnsToFill = new List<string>
                {
                    "Id",
                    "SourceId",
                    "StreamOwners",
                    "LastRegistered",
                };

                var wildcard = string.Format("%{0:N}%", owner);
                var where = new Dictionary<string,object>
                {
                    { "StreamOwners", wildcard },
                };
                // Produces clauses such as "StreamOwners LIKE @param1"; the index plus one
                // numbering must match the parameter names built below.
                IEnumerable<string> equalities = where.Keys.Select((key, index) => string.Format("{0} {1} {2}", key, "LIKE", "@param" + (index + 1)));
                string joinKW = string.Format(" {0} ", SqlJoinCondition.And);

                // The statement builder returns a format string whose placeholder receives the
                // joined WHERE clauses.
                string sqlStatment = string.Format(
                    s_sqlStatements.BuildSelectAllSpecificColumnsWhere(columnsToFill),
                    string.Join(joinKW, equalities));

                SqlParameter[] sqlParameters = where.Values
                    .Select((value, index) => new SqlParameter("@param" + (index + 1), value))
                    .ToArray();

                using (var connection = Context.GetConnection())
                {
                    using (var command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, sqlStatment, sqlParameters))
                    {
                        IList<StreamSource> requestedStreamSources = new List<StreamSource>();
                        using (SqlDataReader reader = ExecuteReader(command))
                        {
                            var sqlReader = new SqlDataObjectReader(reader);
                            while (reader.Read())
                            {
                                // Reader indexes 0 to 3 follow the order of columnsToFill, so the
                                // two lists must change together.
                                var streamSource = new StreamSource()
                                {
                                    Id = sqlReader.GetInt64(0),
                                    SourceId = sqlReader.GetGuid(1),
                                    StreamOwners = sqlReader.GetString(2),
                                    LastRegistered = sqlReader.GetDateTime(3)
                                };

                                requestedStreamSources.Add(streamSource);
                            }
                        }
                        // The command was created with a ReadCommitted transaction, so it is
                        // committed only after the reader has been closed.
                        CommitTransaction(command);

                        if (Context.Logger.IsPerformanceEnabled)
                        {
                            Context.Logger.TracePerformance(new TraceEntry("GetWhere on table {0}, ({1} row(s)): {2} ms.", s_sqlStatements.TableName, requestedStreamSources.Count, StopChrono(chrono)).SetDetailedMessage(command.CommandText));
                        }
                        return requestedStreamSources;
                    }
                }
            });
        }

        /// <summary>
        /// With the default LessThan, returns rows whose LastRegistered is earlier than
        /// timeoutValue; callers may pass another operator.
        /// </summary>
        public ICollection<StreamSource> GetExpiredSources(DateTime timeoutValue, SqlEqualityOperator equalityOperator = SqlEqualityOperator.LessThan)
        {
            return GetWhere(new Dictionary<string, object> { {"LastRegistered", timeoutValue}}, SqlJoinCondition.And, equalityOperator);
        }

        /// <summary>
        /// Resolves the owner, then its server; a missing owner or missing server both give
        /// Guid.Empty rather than an exception.
        /// </summary>
        public Guid GetSubnet(Guid streamOwnerId)
        {
            StreamOwner owner = DataAccess.StreamOwner.Get(streamOwnerId);
            if (owner == null)
            {
                return Guid.Empty;
            }

            LantedorServer server = DataAccess.LantedorServer.Get(owner.LantedorServer);
            if (server == null)
            {
                return Guid.Empty;
            }

            return server.Subnet;
        }

        /// <summary>
        /// True only when a stored row has both the same IP text and the same port.
        /// </summary>
        public bool IsMulticastEndPointAssigned(IPEndPoint multicastEndPoint)
        {
            return GetWhere("MulticastIP", multicastEndPoint.Address.ToString(), "MulticastPort", multicastEndPoint.Port, SqlJoinCondition.And).Count > 0;
        }

        /// <summary>
        /// Duplicates are removed by the SQL only when distinct is true; otherwise one id is
        /// returned per row.
        /// </summary>
        public ICollection<Guid> GetAllSourceIds(bool distinct, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                Stopwatch chrono = StartChrono();
                string sqlStatment = s_sqlStatements.BuildSelectAllSpecificColumns(new List<string> { "SourceId" }, distinct);

                using (var connection = Context.GetConnection())
                {
                    using (var command = connection.CreateSqlTextCommandNoParam(isolationLevel, sqlStatment))
                    {
                        var uniqueGuids = new List<Guid>();
                        using (SqlDataReader reader = ExecuteReader(command))
                        {
                            var sqlReader = new SqlDataObjectReader(reader);
                            while (reader.Read())
                            {
                                Guid id = sqlReader.GetGuid(0);
                                uniqueGuids.Add(id);
                            }
                        }
                        CommitTransaction(command);

                        if (Context.Logger.IsPerformanceEnabled)
                        {
                            Context.Logger.TracePerformance(new TraceEntry("GetAllSourceIds on table {0} ({1} rows): {2} ms.", s_sqlStatements.TableName, uniqueGuids.Count, StopChrono(chrono)));
                        }
                        return uniqueGuids;
                    }
                }
            });
        }

        /// <summary>
        /// Builds one parameterized UPDATE and runs it once per object, changing only StreamOwners
        /// and LastRegistered for the row with that Id.
        /// </summary>
        public void UpdateSpecificColumns(ICollection<StreamSource> objectCollection)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                // An empty collection returns before any connection is opened, so OnObjectUpdated
                // is not raised.
                if (objectCollection.Count == 0)
                {
                    return;
                }
                Stopwatch chrono = StartChrono();
                // The parameters are addressed below by position 0 to 2, so the order @param1
                // (owners), @param2 (LastRegistered), @id must be kept.
                IList<SqlParameter> sqlParameters = new List<SqlParameter>();
                sqlParameters.Add(new SqlParameter("@param" + 1, SqlDbType.NVarChar));
                sqlParameters.Add(new SqlParameter("@param" + 2, SqlDbType.DateTime));
                sqlParameters.Add(new SqlParameter("@id", SqlDbType.BigInt));

                var updatedFields = new Dictionary<string, object>
                {
                    { "StreamOwners", null },
                    { "LastRegistered", null }
                };

                using (var connection = Context.GetConnection())
                {
                    using (var command = connection.CreateSqlTextCommand(
                        IsolationLevel.ReadCommitted,
                        s_sqlStatements.BuildUpdateAllStatementWhereId(updatedFields), sqlParameters))
                    {
                        foreach (var stream in objectCollection)
                        {
                            if (stream.StreamOwners == null)
                            {
                                command.Parameters[0].Value = DBNull.Value;
                            }
                            else
                            {
                                command.Parameters[0].Value = stream.StreamOwners;
                            }

                            // Stores DateTime.MinValue as NULL, matching how FillDataRow writes
                            // LastRegistered.
                            if (stream.LastRegistered == DateTime.MinValue)
                            {
                                command.Parameters[1].Value = DBNull.Value;
                            }
                            else
                            {
                                command.Parameters[1].Value = stream.LastRegistered;
                            }
                            command.Parameters[2].Value = stream.Identity;
                            ExecuteNonQuery(command);
                        }
                        // All row updates are committed together after the loop, and
                        // OnObjectUpdated fires once per batch, not per row.
                        CommitTransaction(command);
                        OnObjectUpdated();

                        if (Context.Logger.IsPerformanceEnabled)
                        {
                            Context.Logger.TracePerformance(new TraceEntry("Update on table {0} ({1} rows): {2} ms.", s_sqlStatements.TableName, objectCollection.Count, StopChrono(chrono)));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The association is parsed as a stream URI and looked up by path, which again goes
        /// through GetAssociatedSource, so chained associations are followed until a row without
        /// one is reached.
        /// </summary>
        private StreamSource GetAssociatedSource(StreamSource source)
        {
            if (!string.IsNullOrEmpty(source.Association))
            {
                return Get(FusionStreamUriBuilder.Create(source.Association).Build().Path);
            }
            return source;
        }
    }
}
