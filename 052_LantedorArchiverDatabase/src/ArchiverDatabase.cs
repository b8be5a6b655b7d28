/*
 * Gives the archiver its SQL Server access. Connect stores a connection string and probes it; each
 * Begin method then hands its work to Run, which opens a fresh connection on a pool thread and
 * completes an async result with the work's value or exception, read back by the static End method
 * of the same result type. Reads turn each row into an object of the requested type through Read,
 * which creates it by reflection and lets it fill itself; writes ask each item for its own insert,
 * update or delete command. Video files and events are spread over 32 tables each, picked by the
 * source number modulo 32, so most calls first turn a UniqueSource into its number through
 * GetUniqueSourceId. Those numbers live in two mirrored maps under one lock, filled by lookups and
 * inserts and emptied by Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.Data;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;

namespace Lantedor.Archiver.Database
{
    /// <summary>
    /// The archiver's data access: reads the rows a search criteria selects into archiver data
    /// objects, and writes (inserts, updates, deletes) the commands those objects build, each call
    /// on a pool thread with its own pooled connection, answered through an IAsyncResult. It keeps
    /// the Source table's numbers in a cache, since video files and events name their source by it.
    /// </summary>
    public sealed class ArchiverDatabase : ICachedUniqueSourceProvider, IDisposable
    {
        private readonly Guid m_archiverGuid;
        private readonly object m_cacheLock = new object();
        /// <summary>
        /// Source to number, mirrored by m_sources below; CacheSource writes both under m_cacheLock
        /// so either direction finds the same pair.
        /// </summary>
        private readonly Dictionary<UniqueSource, int> m_sourceIds = new Dictionary<UniqueSource, int>();
        private readonly Dictionary<int, UniqueSource> m_sources = new Dictionary<int, UniqueSource>();
        /// <summary>
        /// The arguments of the last Connect, kept only so IsEquals can compare against them.
        /// </summary>
        private string m_instance;
        private string m_databaseName;
        private string m_user;
        private string m_password;
        private string m_connectionString;

        public ArchiverDatabase(Guid archiverGuid)
        {
            m_archiverGuid = archiverGuid;
        }

        /// <summary>
        /// True only after a probe connection opened; it does not stop Begin calls, which check the
        /// connection string instead.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>Points at a database and checks that it answers; <see cref="IsConnected"/> says whether it did.</summary>
        public void Connect(string instance, string databaseName, string user, string password)
        {
            // The parts are stored before the probe, so IsEquals matches these values even when
            // the database did not answer.
            m_instance = instance;
            m_databaseName = databaseName;
            m_user = user;
            m_password = password;
            m_connectionString = DatabaseHelper.BuildConnectionString(instance, databaseName, user, password);
            try
            {
                // The probe connection is opened and disposed at once; each later call opens its
                // own pooled connection.
                using (var connection = new SqlConnection(m_connectionString))
                    connection.OpenWithRetry();
                IsConnected = true;
            }
            catch (SqlException)
            {
                IsConnected = false;
            }
        }

        public void Disconnect()
        {
            // The connection string is kept, so queued and later Begin calls still reach the
            // database; only the flag and the cached source numbers go.
            IsConnected = false;
            lock (m_cacheLock)
            {
                m_sourceIds.Clear();
                m_sources.Clear();
            }
        }

        /// <summary>Whether this object works on that database with those credentials.</summary>
        public bool IsEquals(string instance, string databaseName, string user, string password)
        {
            // Instance and database names compare ignoring case, while user and password must
            // match exactly, so a changed password counts as a different database.
            return string.Equals(m_instance, instance, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(m_databaseName, databaseName, StringComparison.OrdinalIgnoreCase)
                   && m_user == user && m_password == password;
        }

        public void Dispose()
        {
            Disconnect();
        }

        #region Reads

        /// <summary>
        /// Reads the rows the criteria selects for the given sources (their numbers go to the
        /// criteria; sources not in the database are left out) into objects of type T.
        /// </summary>
        public IAsyncResult BeginGetData<T>(QueryCriteria criteria, IList<UniqueSource> sources, AsyncCallback callback = null, object state = null)
        {
            return Run(callback, state, connection =>
            {
                // Sources are looked up without creating them, so a read never inserts a Source
                // row; a null list becomes empty and unknown sources drop out. Example: three
                // sources of which one has no row give two numbers to the criteria.
                var ids = (sources ?? new UniqueSource[0]).Select(s => GetUniqueSourceId(s, false)).Where(id => id.HasValue).Select(id => id.Value).ToList();
                using (var command = criteria.ToSelectCommand(connection, ids))
                {
                    // The connection is set again on the command the criteria returns, so it runs
                    // on this work's open connection.
                    command.Connection = connection;
                    return Read<T>(command);
                }
            });
        }

        /// <summary>
        /// The async result must come from BeginGetData with the same T; another one fails the
        /// cast.
        /// </summary>
        public static List<T> EndGetData<T>(IAsyncResult asyncResult)
        {
            return ((AsyncResult<List<T>>)asyncResult).EndInvoke();
        }

        /// <summary>As <see cref="EndGetData{T}"/>; a call made while the database was away throws instead of answering empty.</summary>
        public static List<T> EndGetDataThrowingIfNotConnected<T>(IAsyncResult asyncResult)
        {
            return EndGetData<T>(asyncResult);
        }

        public Task<List<T>> GetDataAsync<T>(QueryCriteria criteria)
        {
            // Bridges the Begin/End pair to a Task: the callback runs when the pool work ends, and
            // an exception raised by EndGetData faults the task instead of being lost on the pool
            // thread.
            var source = new TaskCompletionSource<List<T>>();
            BeginGetData<T>(criteria, null, ar =>
            {
                try { source.SetResult(EndGetData<T>(ar)); }
                catch (Exception e) { source.SetException(e); }
            });
            return source.Task;
        }

        /// <summary>For each source of the map, the first event of one of the types at or after (or before) its time.</summary>
        public IAsyncResult BeginGetFirstEvent(Dictionary<UniqueSource, DateTime> timeMap, int[] types, bool atOrAfter, AsyncCallback callback, object state)
        {
            return Run(callback, state, connection =>
            {
                // At most one event per mapped source; sources with no number are skipped, so the
                // list may be shorter than the map.
                var result = new List<Event>();
                foreach (var pair in timeMap)
                {
                    var id = GetUniqueSourceId(pair.Key, false);
                    if (!id.HasValue)
                        continue;
                    // Each type becomes its own parameter name. Example: types {3, 7} give
                    // "@Type0,@Type1", bound in the loop below.
                    var typeNames = string.Join(",", types.Select((t, i) => "@Type" + i));
                    // The table is the source number modulo 32, e.g. source 70 reads [Event6];
                    // ascending order for at-or-after and descending for before puts the event
                    // nearest the time first, so TOP 1 takes it.
                    var sql = "SELECT TOP 1 [No], [SourceNo], [DateTime], [Type], [Value], [Notes], [Description] FROM [Event" + (id.Value % 32) + "] WHERE [SourceNo] = @SourceNo AND [Type] IN (" + typeNames + ") AND [DateTime] "
                              + (atOrAfter ? ">= @Time ORDER BY [DateTime] ASC" : "<= @Time ORDER BY [DateTime] DESC");
                    using (var command = new SqlCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@SourceNo", id.Value);
                        command.Parameters.AddWithValue("@Time", pair.Value);
                        for (int i = 0; i < types.Length; i++)
                            command.Parameters.AddWithValue("@Type" + i, types[i]);
                        result.AddRange(Read<Event>(command));
                    }
                }

                return result;
            });
        }

        /// <summary>For each source of the map, its unprotected video files that ended before its time.</summary>
        public IAsyncResult BeginGetExpiredVideoFiles(Dictionary<UniqueSource, DateTime> timeMap, AsyncCallback callback, object state)
        {
            return Run(callback, state, connection =>
            {
                // One query per mapped source, rows appended in map order and, within a source, by
                // start time.
                var result = new List<VideoFile>();
                foreach (var pair in timeMap)
                {
                    var id = GetUniqueSourceId(pair.Key, false);
                    if (!id.HasValue)
                        continue;
                    // A file qualifies only if it ended strictly before the source's time, has no
                    // infinite protection, and its status is Unprotected, UnprotectionPending or
                    // 0.
                    var sql = "SELECT * FROM [VideoFile" + (id.Value % 32) + "] WHERE [SourceNo] = @SourceNo AND [EndDateTime] < @Time AND [InfiniteProtection] = 0 AND [ProtectionStatus] IN (@Unprotected, @UnprotectionPending, 0) ORDER BY [StartDateTime]";
                    using (var command = new SqlCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@SourceNo", id.Value);
                        command.Parameters.AddWithValue("@Time", pair.Value);
                        command.Parameters.AddWithValue("@Unprotected", (int)FileProtectionStatus.Unprotected);
                        command.Parameters.AddWithValue("@UnprotectionPending", (int)FileProtectionStatus.UnprotectionPending);
                        result.AddRange(Read<VideoFile>(command));
                    }
                }

                return result;
            });
        }

        #endregion

        #region Writes

        /// <summary>Inserts each item with the command it builds; the result is how many were inserted. A row number the command returns is kept on the item.</summary>
        public IAsyncResult BeginInsertData<T>(IEnumerable<T> items, AsyncCallback callback = null, object state = null) where T : IWritableArchiverData
        {
            // The items are listed on the caller's thread, so a lazy sequence is read once, before
            // the pool work starts.
            var list = items.ToList();
            return Run(callback, state, connection =>
            {
                int inserted = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    // The index is passed as the command's suffix; an item without an SqlCommand
                    // builder falls back to its SQL text.
                    using (var command = item.BuildInsertCommandSQL(this, i) ?? new SqlCommand(item.BuildInsertCommand(this)))
                    {
                        command.Connection = connection;
                        // Commands run one by one with no transaction, so if one throws, the items
                        // before it stay inserted and the error completes the result.
                        var value = command.ExecuteScalar();
                        if (value != null && !(value is DBNull))
                        {
                            // A returned value is taken as the new row number; an inserted
                            // UniqueSource is also cached under it, so later lookups skip the
                            // Source table.
                            item.SetRowId(Convert.ToInt32(value));
                            var source = item as UniqueSource;
                            if (source != null)
                                CacheSource(source, source.RowNo);
                        }

                        // Counted per command run, whether or not it returned a row number.
                        inserted++;
                    }
                }

                return inserted;
            });
        }

        public static int EndInsertData(IAsyncResult asyncResult)
        {
            return ((AsyncResult<int>)asyncResult).EndInvoke();
        }

        /// <summary>Updates each item with the command it builds; the result is the rows changed.</summary>
        public IAsyncResult BeginUpdateData<T>(IEnumerable<T> items, AsyncCallback callback = null, object state = null) where T : IWritableArchiverData
        {
            var list = items.ToList();
            return Run(callback, state, connection =>
            {
                int updated = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    using (var command = item.BuildUpdateCommandSQL(this, i) ?? new SqlCommand(item.BuildUpdateCommand(this)))
                    {
                        command.Connection = connection;
                        // ExecuteNonQuery gives -1 when the statement reports no row count, so
                        // negative values add nothing rather than lowering the total.
                        updated += Math.Max(0, command.ExecuteNonQuery());
                    }
                }

                return updated;
            });
        }

        public static int EndUpdateData(IAsyncResult asyncResult)
        {
            return ((AsyncResult<int>)asyncResult).EndInvoke();
        }

        public Task<int> UpdateDataAsync<T>(IEnumerable<T> items) where T : IWritableArchiverData
        {
            var source = new TaskCompletionSource<int>();
            BeginUpdateData(items, ar =>
            {
                try { source.SetResult(EndUpdateData(ar)); }
                catch (Exception e) { source.SetException(e); }
            });
            return source.Task;
        }

        /// <summary>Deletes the items, with what they depend on, by the command the first of each type builds for all of its type.</summary>
        public IAsyncResult BeginDeleteData<T>(IEnumerable<T> items, AsyncCallback callback = null, object state = null) where T : IWritableArchiverData
        {
            // Copied before queuing, so the pool thread works on a fixed list.
            var list = items.Cast<IWritableArchiverData>().ToList();
            return Run(callback, state, connection =>
            {
                int deleted = 0;
                // Items are grouped by their runtime type, and only the first of each group builds
                // the delete for the whole group.
                foreach (var group in list.GroupBy(x => x.GetType()))
                {
                    // The pre-query actions run on the same connection before the command text,
                    // and the post-query actions always run after it, even when the command
                    // throws.
                    var multiple = group.First().BuildDeleteMultipleCommand(this, true, group);
                    foreach (var action in multiple.PreQueryActions)
                        action(connection);
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(multiple.CommandText))
                        {
                            using (var command = new SqlCommand(multiple.CommandText, connection))
                            {
                                var rows = command.ExecuteNonQuery();
                                // A negative count (no rows reported) counts the whole group.
                                // Example: BackupSet's text "SELECT 3" reports -1, so its three
                                // sets add 3.
                                deleted += rows >= 0 ? rows : group.Count();
                            }
                        }
                    }
                    finally
                    {
                        foreach (var action in multiple.PostQueryActions)
                            action(connection);
                    }
                }

                return deleted;
            });
        }

        public static int EndDeleteData(IAsyncResult asyncResult)
        {
            return ((AsyncResult<int>)asyncResult).EndInvoke();
        }

        /// <summary>Runs work of the data layer's own (parameterised commands) on a connection; the result is its row count.</summary>
        public IAsyncResult BeginExecute(Func<SqlConnection, int> work, AsyncCallback callback = null, object state = null)
        {
            // The work gets the open connection and its int is the result; it runs on a pool
            // thread like every other Begin call.
            return Run(callback, state, work);
        }

        public static int EndExecute(IAsyncResult asyncResult)
        {
            return ((AsyncResult<int>)asyncResult).EndInvoke();
        }

        /// <summary>Executes the SQL with the parameters given as name, value, name, value...; the result is the rows changed.</summary>
        public static int Execute(SqlConnection connection, string sql, params object[] parameters)
        {
            using (var command = new SqlCommand(sql, connection))
            {
                // Parameters are read in name/value pairs, so a trailing unpaired item is ignored
                // and a null value is sent as DBNull. Example: ("@Path", p) binds one parameter.
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                return Math.Max(0, command.ExecuteNonQuery());
            }
        }

        #endregion

        #region ICachedUniqueSourceProvider

        public int GetUniqueSourceId(UniqueSource src)
        {
            // Creates the source when missing; a null answer (invalid source, no connection
            // string) becomes an exception.
            var id = GetUniqueSourceId(src, true);
            if (!id.HasValue)
                throw new InvalidOperationException("The source could not be added: " + src);
            return id.Value;
        }

        /// <summary>The source's number: from the cache, else from the Source table, else (when asked) from inserting it.</summary>
        public int? GetUniqueSourceId(UniqueSource src, bool createIfMissing)
        {
            // Invalid or null sources get no number and never reach the database.
            if (src == null || !src.IsValid())
                return null;
            // The lock covers only the cache read; the database work below runs without it, so
            // other threads are not held during I/O.
            lock (m_cacheLock)
            {
                int cached;
                if (m_sourceIds.TryGetValue(src, out cached))
                    return cached;
            }

            if (m_connectionString == null)
                return null;
            // Opens its own connection, even when called from inside Run's work, which holds a
            // separate one.
            using (var connection = new SqlConnection(m_connectionString))
            {
                connection.OpenWithRetry();
                // A source is identified by all six columns together; its number is the row's
                // [No].
                using (var command = new SqlCommand("SELECT [No] FROM [Source] WHERE [Collection] = @Collection AND [Encoder] = @Encoder AND [Usage] = @Usage AND [Origin] = @Origin AND [OriginType] = @OriginType AND [MediaType] = @MediaType", connection))
                {
                    command.Parameters.AddWithValue("@Collection", src.Collection);
                    command.Parameters.AddWithValue("@Encoder", src.Encoder);
                    command.Parameters.AddWithValue("@Usage", src.Usage);
                    command.Parameters.AddWithValue("@Origin", src.Origin);
                    command.Parameters.AddWithValue("@OriginType", src.OriginType);
                    command.Parameters.AddWithValue("@MediaType", src.MediaType);
                    var found = command.ExecuteScalar();
                    if (found != null && !(found is DBNull))
                    {
                        CacheSource(src, Convert.ToInt32(found));
                        return Convert.ToInt32(found);
                    }
                }

                // A lookup that may not create ends here, leaving both the table and the cache
                // unchanged.
                if (!createIfMissing)
                    return null;
                // The source builds its own insert with suffix 0; the scalar it returns is taken
                // as the new number and cached.
                using (var insert = ((IWritableArchiverData)src).BuildInsertCommandSQL(this, 0))
                {
                    insert.Connection = connection;
                    var id = Convert.ToInt32(insert.ExecuteScalar());
                    CacheSource(src, id);
                    return id;
                }
            }
        }

        public UniqueSource GetUniqueSource(int nSourceNo)
        {
            lock (m_cacheLock)
            {
                UniqueSource cached;
                if (m_sources.TryGetValue(nSourceNo, out cached))
                    return cached;
            }

            // Unknown numbers and a missing connection string both answer InvalidInstance, never
            // null, and such misses are not cached, so each later call queries again.
            if (m_connectionString == null)
                return UniqueSource.InvalidInstance;
            using (var connection = new SqlConnection(m_connectionString))
            using (var command = new SqlCommand("SELECT [No], [Collection], [Encoder], [Usage], [Origin], [OriginType], [MediaType] FROM [Source] WHERE [No] = @No", connection))
            {
                command.Parameters.AddWithValue("@No", nSourceNo);
                connection.OpenWithRetry();
                var source = Read<UniqueSource>(command).FirstOrDefault();
                if (source == null)
                    return UniqueSource.InvalidInstance;
                CacheSource(source, nSourceNo);
                return source;
            }
        }

        public void CacheSource(UniqueSource uniqueSource, int p)
        {
            // Both maps are overwritten in one lock, so a source or number cached again replaces
            // the old pair in both directions.
            lock (m_cacheLock)
            {
                m_sourceIds[uniqueSource] = p;
                m_sources[p] = uniqueSource;
            }
        }

        #endregion

        /// <summary>Each row of the command's result as a T filled from the record.</summary>
        private List<T> Read<T>(SqlCommand command)
        {
            // Runs on the caller's open connection and returns an empty list when the command
            // yields no rows.
            var result = new List<T>();
            using (var reader = command.ExecuteReaderWithRetry())
            {
                while (reader.Read())
                {
                    // The true flag lets reflection use a non-public parameterless constructor; T
                    // must implement IArchiverData or the cast fails.
                    var item = (IArchiverData)Activator.CreateInstance(typeof(T), true);
                    // The record is filled with this object as the source provider, so rows can
                    // turn their source numbers back into sources through the cache.
                    item.Fill(reader, this);
                    result.Add((T)item);
                }
            }

            return result;
        }

        /// <summary>Runs the work on a pool thread with an open connection; its value or exception completes the async result.</summary>
        private IAsyncResult Run<TResult>(AsyncCallback callback, object state, Func<SqlConnection, TResult> work)
        {
            // The result is returned at once; the work completes it later on a pool thread.
            var result = new AsyncResult<TResult>(callback, state);
            // The connection string is read now, so a call queued before a later Connect still
            // uses the database current when it was made.
            var connectionString = m_connectionString;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    // Without a connection string the call fails through the result, not by
                    // throwing here.
                    if (connectionString == null)
                        throw new InvalidOperationException("The archiver database is not connected.");
                    using (var connection = new SqlConnection(connectionString))
                    {
                        connection.OpenWithRetry();
                        result.Complete(work(connection));
                    }
                }
                catch (Exception e)
                {
                    // Any exception of opening or of the work is handed to the result instead of
                    // escaping the pool thread.
                    result.Complete(e);
                }
            });
            return result;
        }
    }
}
