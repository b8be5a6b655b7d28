namespace Lantedor.Archiver
{
    using System;
    using System.Data;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using Lantedor.VideoSurveillance.DataModel.DataSet;

    /// <summary>
    /// Args for the event fired by ArchiverAgent when ArchiverLibrary reports a change in the transfer state
    /// </summary>
    [DataContract]
    public class TransferStateUpdatedEventArgs : ArchiverQueryCompletedEventArgs
    {
        /// <summary>
        /// The session results
        /// </summary>
        public VideoTransferStateDataSet Results { get; private set; }

        /// <summary>
        /// Result set of the query
        /// </summary>
        public override System.Data.DataSet ResultSet
        {
            get
            {
                return Results;
            }
            set
            {
                // A DataSet of any other type throws InvalidCastException here; null passes and
                // clears the results.
                Results = (VideoTransferStateDataSet)value;
            }
        }

        /// <summary>
        /// Serialized result
        /// </summary>
        [DataMember]
        private byte[] RawResults
        {
            get
            {
                if (Results == null)
                {
                    return null;
                }

                using (var ms = new MemoryStream())
                {
                    // DiffGram keeps row states and original values, so the receiver sees the same
                    // pending changes rather than a flat snapshot.
                    Results.WriteXml(ms, XmlWriteMode.DiffGram);
                    return ms.ToArray();
                }
            }
            set
            {
                if (value == null)
                {
                    Results = null;
                    return;
                }

                var results = new VideoTransferStateDataSet();
                // DTD processing is prohibited and no resolver is set, so the received bytes
                // cannot pull in external entities or documents while being parsed.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(new MemoryStream(value), settings))
                {
                    // The read mode must match the DiffGram write mode of the getter, or row
                    // states are lost on the round trip.
                    results.ReadXml(reader, XmlReadMode.DiffGram);
                }
                // Results is assigned only after a full read, so a parse failure leaves the
                // previous value in place.
                Results = results;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferStateUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="sourceApplication">The source application.</param>
        /// <param name="queryContext">The query context.</param>
        /// <param name="results">The results.</param>
        /// <param name="queryCompleted">if set to <c>true</c> [query completed].</param>
        /// <param name="hasTimedOut">True if the query has timed out.</param>
        public TransferStateUpdatedEventArgs(Guid sourceApplication, uint queryContext, VideoTransferStateDataSet results, bool queryCompleted, bool hasTimedOut)
            : base(Entities.ArchiverQueryType.GetVideoTransferStates, sourceApplication, queryContext, queryCompleted, hasTimedOut ? Entities.ArchiverQueryError.Timeout : Entities.ArchiverQueryError.None)
        {
            // A timed-out query is reported as ArchiverQueryError.Timeout; otherwise the error is
            // None.
            Results = results;
        }
    }
}
