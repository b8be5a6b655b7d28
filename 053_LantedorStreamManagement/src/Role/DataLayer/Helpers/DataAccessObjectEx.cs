using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.StreamManagement.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// DataAccessObject enhanced with events on adding delete and update
    /// </summary>
    /// <typeparam name="TDataObject">The type of the data object</typeparam>
    /// <typeparam name="TId">The type of the identity</typeparam>
    public class DataAccessObjectEx<TDataObject, TId> : DataAccessObject<TDataObject, TId>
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

        #region constructors

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="dataAccessContext">The data access context</param>
        /// <param name="dataAccess">The data access</param>
        /// <param name="foreignKeyInfos">The foreign keys the data objects needs</param>
        public DataAccessObjectEx(DataAccessContext dataAccessContext, DataAccess dataAccess, IEnumerable<ForeignKeyTableInfo<IDataAccessObject>> foreignKeyInfos)
            : base(dataAccessContext, dataAccess, foreignKeyInfos)
        {

        }

        #endregion

        #region methods

        /// <summary>
        /// Called when [object added].
        /// </summary>
        protected override void OnObjectAdded()
        {
            // Override hooks from the base data access object, turned into public events that
            // listeners can subscribe to.
            Raise(EventAdded, System.EventArgs.Empty);
        }

        /// <summary>
        /// Called when [object deleted].
        /// </summary>
        protected override void OnObjectDeleted()
        {
            Raise(EventDeleted, System.EventArgs.Empty);
        }

        /// <summary>
        /// Called when [object updated].
        /// </summary>
        protected override void OnObjectUpdated()
        {
            Raise(EventUpdated, System.EventArgs.Empty);
        }

        /// <summary>
        /// Raises the specified theEvt.
        /// </summary>
        /// <param name="theEvt">The theEvt.</param>
        /// <param name="arg">The arg.</param>
        public void Raise<T>(EventHandler<T> theEvt, T arg)
        {
            if (theEvt != null)
            {
                // The event arrives here as a parameter, so a listener removed after the call
                // began is still invoked this once.
                theEvt(this, arg);
            }
        }



        #endregion
    }
}
