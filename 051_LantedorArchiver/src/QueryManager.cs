using System;
using System.Data;
using Lantedor.Archiver.ArchiveTransfer;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.Classes.DataSet;
using Lantedor.Archiver.Entities.Interfaces;
using Lantedor.Archiver.Entities.SingleTransaction;
using Lantedor.Archiver.Entities.SingleTransaction.Enums;
using Lantedor.ServiceModel.Commands;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.VideoSurveillance;
using Lantedor.VideoSurveillance.DataModel.DataSet;
using Lantedor.VideoSurveillance.Interfaces.Archiving;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.VideoSurveillance.PtzManagement;
using Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface;
using DataSet = System.Data.DataSet;

namespace Lantedor.Archiver
{
    /// <summary> Invoke queries on the underlying archiver. </summary>
    public class QueryManager : LantedorService, IQueryable
    {
        /// <summary>
        /// Receives motion queries and their cancellations.
        /// </summary>
        private IQueryable m_transferState;
        private IArchiverSqlManager m_sqlManager;

        #region Archive Transfer Manager

        /// <summary>
        /// Used only for transfer state queries; its completions arrive through
        /// TransferStateQueryUpdated rather than QueryCompleted.
        /// </summary>
        private ArchiveTransferManager m_archiveTransferManager;

        #endregion

        /// <summary> Gets a value indicating whether this object is valid. </summary>
        /// <value> True if this object is valid, false if not. </value>
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary> Gets a value indicating the unique identifier of the owner unit. </summary>
        public Guid AgentId { get; private set; }

        /// <summary> Gets or sets the worker thread. </summary>
        /// <value> The worker thread. </value>
        public IArchiverAgentWorkerThread WorkerThread { get; set; }

        /// <summary> Event queue for all listeners interested in QueryCompleted events. </summary>
        public event EventHandler<ArchiverQueryCompletedEventArgs> QueryCompleted;

        /// <summary> Raises the query completed event event. </summary>
        /// <param name="sender"> Source where the query finished. </param>
        /// <param name="args">   Event parameters. </param>
        public void OnQueryCompleted( object sender, ArchiverQueryCompletedEventArgs args )
        {
            // With no subscribers, the completion is neither logged nor forwarded.
            if ( QueryCompleted != null )
            {
                if ( args.QueryCompleted )
                {
                   ServiceLogger.TraceInformation("Query {0} completed", args.QueryContext);
                }

                // The sender is always this manager, not the backend that finished the query.
                QueryCompleted( this, args );
            }
        }

        /// <summary> Called when [dispose]. </summary>
        protected override void OnDispose()
        {
            if ( m_archiveTransferManager != null )
            {
                // Each backend is unsubscribed before its reference is cleared, so late
                // completions no longer reach this manager's listeners.
                m_archiveTransferManager.TransferStateQueryUpdated -= TransferStateQueryUpdated;
                m_archiveTransferManager = null;
            }

            if ( m_transferState != null )
            {
                m_transferState.QueryCompleted -= OnQueryCompleted;
                m_transferState = null;
            }

            if ( m_sqlManager != null )
            {
                m_sqlManager.QueryCompleted -= OnQueryCompleted;
                m_sqlManager = null;
            }
        }

        /// <summary> Cancels query. </summary>
        /// <param name="query"> The query to cancel. </param>
        public void CancelQuery( IArchiverQuery query )
        {
            // Valdate argument.
            if ( query == null )
            {
                // Argument validation is done on the caller's thread so the caller gets the
                // exception; failures inside the queued work are only logged.
                throw new ArgumentNullException( "query", "Query cannot be null." );
            }

            this.WorkerThread.Push(
                () =>
                {
                    try
                    {
                        if(query is IArchiverTransferStateQuery)
                        {
                            // Routing uses the same type test as LaunchQuery, so a query is
                            // cancelled on the backend that launched it.
                            m_archiveTransferManager.CancelQuery(query);
                        }
                        else if(query is IArchiverMotionQuery)
                        {
                            m_transferState.CancelQuery( query );
                        }
                        else
                        {
                            // Do the work.
                            m_sqlManager.CancelQuery( query );
                        }
                    }
                    catch ( Exception e )
                    {
                        ServiceLogger.TraceWarning( e, "Exception in CancelQuery" );
                    }
                } );
        }

        /// <summary> Launch query. </summary>
        /// <exception cref="InvalidOperationException"> Thrown when the requested operation is
        /// invalid. </exception>
        /// <param name="query"> The query. </param>
        public void LaunchQuery( IArchiverQuery query )
        {
            // These checks run before the query is queued, so an unconfigured manager fails on the
            // caller's thread instead of inside the worker thread.
            if ( m_transferState == null )
            {
                throw new InvalidOperationException( "The m_transferState has not been set." );
            }

            if ( m_sqlManager == null )
            {
                throw new InvalidOperationException( "The IArchiverSqlManager has not been set." );
            }

            // Valdate argument.
            if ( query == null )
            {
                throw new ArgumentNullException( "query", "Query cannot be null." );
            }

            this.WorkerThread.Push(
                () =>
                {
                    try
                    {
                        // The type tests are checked in order, so a query that is both a transfer
                        // state query and a motion query goes to the transfer manager.
                        bool isTransferStateQuery = query is IArchiverTransferStateQuery;
                        bool isMotionQuery = query is IArchiverMotionQuery;

                        //Make sure we are querying the right class. If it's the transfer state query, use theh m_archiveTransferManager, else use the older object 
                        if(isTransferStateQuery)
                        {
                            ServiceLogger.TraceInformation("Querying is for archive transfer manager, passing query to archiveTransferManager.");

                            IArchiverTransferStateQuery transferStateQuery = query as IArchiverTransferStateQuery;
                            m_archiveTransferManager.BeginStateQuery(transferStateQuery);
                        }
                        else if(isMotionQuery)
                        {
                            ServiceLogger.TraceInformation("Querying is for motion, passing query to omnicastArchiver");
                            m_transferState.LaunchQuery(query);
                        }
                        else
                        {
                            // Any query that is neither a transfer state query nor a motion query
                            // goes to the SQL manager.
                            ServiceLogger.TraceInformation("Querying SQLManager first.");
                            // Do the work.
                            m_sqlManager.LaunchQuery( query );
                        }
                    }
                    catch ( Exception e )
                    {
                        ServiceLogger.TraceWarning( e, "Exception in LaunchQuery..." );
                    }
                } );
        }

        /// <summary>
        /// Must be called before LaunchQuery. transferManager is not null-checked, and a null value
        /// throws only after the other two backends have already been subscribed.
        /// </summary>
        public void SetOmnicastArchiver( Guid agentId, IQueryable transferState, IArchiverSqlManager sqlManager, ArchiveTransferManager transferManager )
        {
            if ( sqlManager == null )
            {
                throw new ArgumentNullException( "sqlManager", "Sql manager cannot be null." );
            }

            if ( transferState == null )
            {
                throw new ArgumentNullException( "transferState", "transferState cannot be null." );
            }

            this.AgentId = agentId;
            m_transferState = transferState;
            m_transferState.QueryCompleted += OnQueryCompleted;
            m_sqlManager = sqlManager;
            m_sqlManager.QueryCompleted += OnQueryCompleted;
            m_archiveTransferManager = transferManager;
            // OnDispose unsubscribes all three handlers, so a second call here without disposing
            // first adds duplicate subscriptions.
            m_archiveTransferManager.TransferStateQueryUpdated += TransferStateQueryUpdated; ;
        }

        /// <summary>
        /// Called for each update; fFinished tells listeners whether more results will follow.
        /// </summary>
        private void TransferStateQueryUpdated(IAsyncResult ar, bool fFinished)
        {
            // AsyncState is expected to carry the original query, so its source and context can be
            // copied into the event on both success and failure.
            IArchiverQuery archiverQuery = (IArchiverQuery)ar.AsyncState;

            try
            {
                // The cast on the next line assumes the transfer manager returns a
                // VideoTransferStateDataSet; any other type is reported through the error path.
                DataSet results = m_archiveTransferManager.EndStateQuery(ar);
                OnQueryCompleted(this, new TransferStateUpdatedEventArgs(archiverQuery.SourceApplication, archiverQuery.QueryContext, (VideoTransferStateDataSet)results, fFinished, false));
                                                                   
            }
            catch(Exception exception)
            {
                ServiceLogger.TraceError(exception, "An error occured while retreiving the transfer state results");
                // The last argument flags the failure, and the results are null so that listeners
                // still receive a completion for this query.
                OnQueryCompleted(this, new TransferStateUpdatedEventArgs(archiverQuery.SourceApplication, archiverQuery.QueryContext, null, fFinished, true));
            }
        }
    }
}
