// Written from its subclasses and callers (MotionQueryCompletedEventArgs,
// TransferStateUpdatedEventArgs, ArchiverSqlManager.ReturnQueryResult, QueryManager).
namespace Lantedor.Archiver
{
    using System;
    using System.Data;
    using System.Runtime.Serialization;
    using Lantedor.Archiver.Entities;

    /// <summary>
    /// The answer to an archiver query, sent back to the application and context that asked; a
    /// query answered in several parts gets QueryCompleted false until its last one.
    /// </summary>
    [DataContract]
    public class ArchiverQueryCompletedEventArgs : EventArgs
    {
        public ArchiverQueryCompletedEventArgs()
        {
        }

        public ArchiverQueryCompletedEventArgs(ArchiverQueryType queryType, Guid sourceApplication, uint queryContext, bool queryCompleted, ArchiverQueryError error)
        {
            QueryType = queryType;
            SourceApplication = sourceApplication;
            QueryContext = queryContext;
            QueryCompleted = queryCompleted;
            Error = error;
        }

        [DataMember]
        public ArchiverQueryType QueryType { get; set; }

        [DataMember]
        public Guid SourceApplication { get; set; }

        [DataMember]
        public uint QueryContext { get; set; }

        [DataMember]
        public bool QueryCompleted { get; set; }

        [DataMember]
        public ArchiverQueryError Error { get; set; }

        /// <summary>The results; subclasses hold them in their own data set type.</summary>
        public virtual DataSet ResultSet { get; set; }
    }
}
