using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// DataAccessObjectCached is a thread safe data access object
    /// </summary>
    /// <typeparam name="TDataObject">The type of the DataObject</typeparam>
    /// <typeparam name="TId">The type of the identity</typeparam>
    public class DataAccessObjectCached<TDataObject, TId> : IDataAccessObject, IDisposable
        where TDataObject : IDataObject, new()
    {
        #region events

        /// <summary>
        /// Occurs when [event added].
        /// </summary>
        public event EventHandler<System.EventArgs> EventAdded;

        /// <summary>
        /// Occurs when [event deleted].
        /// </summary>
        public event EventHandler<System.EventArgs> EventDeleted;

        /// <summary>
        /// Occurs when [event updated].
        /// </summary>
        public event EventHandler<System.EventArgs> EventUpdated;

        #endregion

        #region fields

        /// <summary>
        /// Lock used for collection thread safety
        /// </summary>
        protected readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        /// <summary>
        /// DataAccess object
        /// </summary>
        protected DataAccessObjectEx<TDataObject, TId> m_DAO;

        /// <summary>
        /// DataAccessContext object
        /// </summary>
        protected DataAccessContext m_dataAccessContext;

        /// <summary>
        /// Is disposed flag
        /// </summary>
        protected bool m_isDisposed = false;
        /// <summary>
        /// The logger
        /// </summary>
        protected ILogger m_Logger;

        /// <summary>
        /// collection used for in-memory cache
        /// </summary>
        protected Dictionary<TId, TDataObject> m_oValues = new Dictionary<TId, TDataObject>();

        #endregion

        #region guts

        /// <summary>
        /// Exposes the inner data access object for use within the assembly only.
        /// </summary>
        internal IDataAccessObject DataAccessObject
        {
            get { return m_DAO; }
        }

        /// <summary>
        /// Gets the number of cached data objects
        /// </summary>
        public int Count
        {
            get
            {
                // Every read of the dictionary takes the read lock, since Dictionary is not safe
                // with a concurrent writer.
                using (m_lock.ReadLock())
                {
                    return m_oValues.Count;
                }
            }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="dataAccessContext">The data access context</param>
        /// <param name="dataAccess">The data access</param>
        /// <param name="foreignKeyInfos">The foreign keys the data objects needs</param>
        public DataAccessObjectCached(DataAccessContext dataAccessContext, DataAccess dataAccess, IEnumerable<ForeignKeyTableInfo<IDataAccessObject>> foreignKeyInfos)
        {
            m_Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_dataAccessContext = dataAccessContext;
            m_DAO = new DataAccessObjectEx<TDataObject, TId>(dataAccessContext, dataAccess, foreignKeyInfos);
            // The whole table is loaded in the constructor; a duplicate identity makes
            // ToDictionary throw and the object is not created.
            var allObjects = m_DAO.GetAll(IsolationLevel.ReadCommitted);
            m_oValues = allObjects.ToDictionary(entry => (TId)entry.Identity, entry => entry);
        }
        #endregion

        #region interface implementation

        /// <summary>
        /// Releases all resources used by this class.
        /// </summary>
        public virtual void Dispose()
        {
            // The lock is disposed afterwards, so any call on this object after Dispose fails when
            // it tries to take the lock.
            m_isDisposed = true;
            // Free dictionary
            using (m_lock.WriteLock())
            {
                m_oValues.Clear();
                // Hooks run while the write lock is held, so overrides must not take m_lock again:
                // the lock uses NoRecursion and re-entry throws.
                OnClearAllLocked();
            }

            // free logger
            ((IDisposable)m_Logger).Dispose();

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_lock.Dispose();
            }
        }

        /// <summary>
        /// These handlers relay the inner object's events.
        /// </summary>
        private void OnObjectAdded(object sender, System.EventArgs args)
        {
            Raise(EventAdded, args);
        }

        private void OnObjectDeleted(object sender, System.EventArgs args)
        {
            Raise(EventDeleted, args);
        }

        private void OnObjectUpdated(object sender, System.EventArgs args)
        {
            Raise(EventUpdated, args);
        }

        /// <summary>
        /// Raises the specified theEvt.
        /// </summary>
        /// <param name="theEvt">The theEvt.</param>
        /// <param name="arg">The arg.</param>
        private void Raise<T>(EventHandler<T> theEvt, T arg)
        {
            // Listeners run on the calling thread after the write lock is released.
            if (theEvt != null)
            {
                theEvt(this, arg);
            }
        }

        #endregion

        #region operators on objects

        /// <summary>
        /// Gets the data object corresponding to the ID
        /// </summary>
        /// <param name="theID">The identity of te data object</param>
        /// <returns>The data object corresponding to the id</returns>
        public virtual TDataObject Get(TId theID)
        {
            using (m_lock.ReadLock())
            {
                TDataObject obj;
                // Null entries are treated as absent; a missing id returns default, which is null
                // for a class.
                return m_oValues.TryGetValue(theID, out obj) && obj != null
                    ? (TDataObject)obj.Clone() // We only return cloned items otherwise calling methods might mutate our internal collection.
                    : default(TDataObject);
            }
        }

        /// <summary>
        /// Get DataObject identities
        /// </summary>
        /// <returns>An IList of the identities</returns>
        public IList<TId> GetIds()
        {
            using (m_lock.ReadLock())
            {
                return m_oValues.Keys.ToList();
            }
        }

        /// <summary>
        /// return all data objects, as a list
        /// </summary>
        /// <returns>The data objects list</returns>
        public IList<TDataObject> GetAll()
        {
            using (m_lock.ReadLock())
            {
                return m_oValues.Select(pair => (TDataObject)pair.Value.Clone()).ToList();   // Clone the objects so that the caller can take their time to analyze them without fear any changes, since they are local only, won't be committed
            }
        }

        /// <summary>
        /// Get all the data objects matching the ids
        /// </summary>
        /// <param name="ids">The data objects IDs</param>
        /// <returns>The list of data objects</returns>
        public IList<TDataObject> GetIn(IEnumerable<TId> ids)
        {
            using (m_lock.ReadLock())
            {
                var result = new List<TDataObject>();
                // Ids not in the cache are skipped, so the result can be shorter than the input
                // and duplicate ids give duplicate copies.
                foreach (TId id in ids)
                {
                    TDataObject obj;
                    if (m_oValues.TryGetValue(id, out obj) && obj != null)
                    {
                        result.Add((TDataObject)obj.Clone());
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Get data objects with clause
        /// </summary>
        /// <param name="predicate">The predicate to meet to return a data object</param>
        /// <returns>Returns the table rows in DataObjects</returns>
        public IList<TDataObject> GetWhere(Predicate<TDataObject> predicate)
        {
            using (m_lock.ReadLock())
            {
                // The predicate runs under the read lock; it must not call back into a writing
                // method of this object or it throws.
                return m_oValues.Where(pair => predicate(pair.Value)).Select(pair => (TDataObject)pair.Value.Clone()).ToList();     // Clone the objects so that the caller can take their time to analyze them without fear any changes, since they are local only, won't be committed
            }
        }

        /// <summary>
        /// Delete the data object corresponding to the id passed in
        /// </summary>
        /// <param name="id">The ID of the item to be deleted</param>
        public void Delete(TId id)
        {
            m_Logger.Debug?.Trace($"Delete(id = {id}) dataobject: {typeof(TDataObject).Name}");

            // The database is changed first; if it throws, the cache and listeners are left
            // unchanged.
            m_DAO.Delete(id);
            using (m_lock.WriteLock())
            {
                TDataObject obj;
                if (m_oValues.TryGetValue(id, out obj) && obj != null)
                {
                    OnDeleteLocked(obj);
                }

                // Remove is harmless when the id is absent, so deleting an unknown id still raises
                // EventDeleted.
                m_oValues.Remove(id);
            }
            Raise(EventDeleted, System.EventArgs.Empty);
        }

        /// <summary>
        /// Deletes a collection of items identified by ids
        /// </summary>
        /// <param name="ids">the identities of the data objects to be removed</param>
        /// <returns>number of rows deleted</returns>
        public int Delete(ICollection<TId> ids)
        {
            var idsList = ids.ToList();
            m_Logger.Debug?.Trace($"Delete(ids = {string.Join(",", idsList)}) dataobject: {typeof(TDataObject).Name}");

            // The cache loop uses ids rather than idsList; rowsDeleted counts database rows, not
            // cache entries removed.
            int rowsDeleted = m_DAO.Delete(ids);
            using (m_lock.WriteLock())
            {
                foreach (TId id in ids)
                {
                    TDataObject obj;
                    if (m_oValues.TryGetValue(id, out obj) && obj != null)
                    {
                        OnDeleteLocked(obj);
                    }

                    m_oValues.Remove(id);
                }
            }
            Raise(EventDeleted, System.EventArgs.Empty);
            return rowsDeleted;
        }


        /// <summary>
        /// delete all the data objects
        /// </summary>
        public void DeleteAll()
        {
            m_Logger.Debug?.Trace($"DeleteAll() dataobject: {typeof(TDataObject).Name}");

            // Database first, then the cache; a failure in the database leaves the cache intact.
            m_DAO.DeleteAll();
            using (m_lock.WriteLock())
            {
                m_oValues.Clear();
                OnClearAllLocked();
            }
            Raise(EventDeleted, System.EventArgs.Empty);
        }

        /// <summary>
        /// Deletes the items where the column value is in the list of values passed in
        /// </summary>        
        /// <typeparam name="T">The type of the values which are going to be in the where clause</typeparam>
        /// <param name="columnName">The name of the column to delete from</param>
        /// <param name="columnValues">The values available in the in statement</param>
        /// <returns>The ids of the deleted DataObject</returns>
        public IList<object> DeleteWhereIn<T>(string columnName, IEnumerable<T> columnValues)
        {
            var columnValuesList = columnValues.ToList();
            m_Logger.Debug?.Trace($"DeleteWhereIn(column {columnName}, values {string.Join(",", columnValuesList)}) dataobject: {typeof(TDataObject).Name}");

            // try to remove the items from the database first
            IList<object> ids = m_DAO.DeleteWhereIn(columnName, columnValuesList);

            // A null result leaves the cache unchanged and raises no event.
            if (ids != null)
            {
                m_Logger.TraceDebug($"  delete where in found {ids.Count} ids to remove");
                // remove the data objects corresponding to the ids, only if the database operation succeeded
                using (m_lock.WriteLock())
                {
                    // Each object id is cast to TId, so the inner object must return ids of
                    // exactly that type or the cast throws.
                    foreach (TId id in ids.Select(id => (TId)id).Where(tId => tId != null))
                    {
                        TDataObject obj;
                        if (m_oValues.TryGetValue(id, out obj) && obj != null)
                        {
                            OnDeleteLocked(obj);
                        }

                        m_oValues.Remove(id);
                    }
                }
                Raise(EventDeleted, System.EventArgs.Empty);
            }

            return ids;
        }

        /// <summary>
        /// add the object to the database,
        /// and to the cache
        /// </summary>
        /// <param name="obj">The data object to add</param>
        public void Add(TDataObject obj)
        {
            // update the database first
            m_DAO.Add(obj);
            // Identity is read after the insert, so a value set by the database during Add is used
            // as the key.
            m_Logger.Debug?.Trace($"Add(id = {(TId)obj.Identity}) dataobject: {typeof(TDataObject).Name}");

            // then modify the cache
            using (m_lock.WriteLock())
            {
                // The caller's instance is stored without cloning, so later changes it makes show
                // up in the cache; an existing key is overwritten.
                m_oValues[(TId)obj.Identity] = obj;
                OnAddLocked(obj);
            }
            Raise(EventAdded, System.EventArgs.Empty);
        }

        /// <summary>
        /// add all the objects to the database,
        /// and to the cache
        /// </summary>
        /// <param name="objectCollection">The collection of objects to add</param>
        public void Add(ICollection<TDataObject> objectCollection)
        {
            // bulk operation first if supported
            m_DAO.Add(objectCollection);
            // The collection is enumerated again here and in the loop; it must not change between
            // the database call and the cache update.
            m_Logger.Debug?.Trace($"Add(id = {string.Join(",", objectCollection.Select(x => (TId)x.Identity))}) dataobject: {typeof(TDataObject).Name}");

            // then add them in the cache
            using (m_lock.WriteLock())
            {
                foreach (TDataObject obj in objectCollection)
                {
                    m_oValues[(TId)obj.Identity] = obj;
                    OnAddLocked(obj);
                }
            }
            Raise(EventAdded, System.EventArgs.Empty);
        }

        /// <summary>
        /// update the data object in the db
        /// and the cache too
        /// </summary>
        /// <param name="obj">data object to update</param>
        public void Update(TDataObject obj)
        {
            // update the database
            m_DAO.Update(obj);
            using (m_lock.WriteLock())
            {
                // Stored by reference like Add; if the id was not cached, Update adds it.
                m_oValues[(TId)obj.Identity] = obj;
                OnUpdateLocked(obj);
            }

            Raise(EventUpdated, System.EventArgs.Empty);
        }

        /// <summary>
        /// update the collection of object in the db
        /// and the cache too
        /// </summary>
        /// <param name="objectCollection">collection of objects to update</param>
        public void Update(ICollection<TDataObject> objectCollection)
        {
            // update the items in the database first using the bulk operation if available
            m_DAO.Update(objectCollection);

            using (m_lock.WriteLock())
            {
                foreach (TDataObject obj in objectCollection)
                {
                    m_oValues[(TId)obj.Identity] = obj;
                    OnUpdateLocked(obj);
                }
            }
            Raise(EventUpdated, System.EventArgs.Empty);
        }

        #endregion

        #region other

        /// <summary>
        /// Get Count of entries with specific statement
        /// </summary>
        /// <param name="statement">The last part of the statement is expected to contain a where clause</param>
        /// <param name="parameters">The parameters that will be used to execute the SQL query after a call to String.Format</param>
        /// <returns>The number of entries corresponding to the object matching the statement</returns>
        public int GetCountSpecific(string statement, params object[] parameters)
        {
            // Goes straight to the database and ignores the cache.
            return m_DAO.GetCountSpecific(statement, parameters);
        }

        #endregion

        #region virtual methods

        /// <summary>
        /// Called when an object is added, this method needs to always be called when overriding it to the base class.
        /// </summary>
        /// <param name="obj">The data object that was added locally</param>
        protected virtual void OnAddLocked(TDataObject obj)
        {

        }

        /// <summary>
        /// Called when an object is updated, this method needs to always be called when overriding it to the base class.
        /// </summary>
        /// <param name="obj">The data object that was updated locally</param>
        protected virtual void OnUpdateLocked(TDataObject obj)
        {

        }

        /// <summary>
        /// Called when an object is deleted, this method needs to always be called when overriding it to the base class.
        /// </summary>
        /// <param name="obj">The data object that was removed locally</param>
        protected virtual void OnDeleteLocked(TDataObject obj)
        {

        }

        /// <summary>
        /// Called when all the objects are deleted, this method needs to always be called when overriding it to the base class.
        /// </summary>
        protected virtual void OnClearAllLocked()
        {

        }

        #endregion
    }
}
