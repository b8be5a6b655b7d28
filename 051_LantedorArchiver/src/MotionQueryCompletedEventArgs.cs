/*
 * Carries the results of a GetMotion query as a SequenceDataSet. The data set itself is not a data
 * member; the private RawResults property turns it into DiffGram XML bytes when serialized and
 * rebuilds it when deserialized, while ResultSet exposes the same object as a base DataSet.
 */
namespace Lantedor.Archiver
{
    using System;
    using System.Data;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using Lantedor.Archiver.DataSets;
    using Lantedor.Archiver.Entities;

    /// <summary>
    /// Args for the event fired by ArchiverAgent when ArchiverLibrary reports a change in the session
    /// </summary>
    [DataContract]
    public class MotionQueryCompletedEventArgs : ArchiverQueryCompletedEventArgs
    {
        /// <summary>
        /// The session results
        /// </summary>
        public SequenceDataSet Results { get; private set; }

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
                // The cast throws InvalidCastException for any non-null DataSet that is not a
                // SequenceDataSet.
                Results = (SequenceDataSet)value;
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
                // Null results serialize as null, and the setter turns null back into null
                // results.
                if (Results == null)
                {
                    return null;
                }

                using (var ms = new MemoryStream())
                {
                    // DiffGram keeps each row's state and original values, so the receiving side
                    // gets the same added, modified and deleted rows.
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

                var results = new SequenceDataSet();
                // DTDs are refused and no resolver is set, so the incoming bytes cannot make the
                // reader fetch external resources.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(new MemoryStream(value), settings))
                {
                    results.ReadXml(reader, XmlReadMode.DiffGram);
                }
                // Results is replaced only after ReadXml finishes; if reading throws, the previous
                // value stays.
                Results = results;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionQueryCompletedEventArgs"/> class.
        /// </summary>
        public MotionQueryCompletedEventArgs(Guid sourceApplication, uint queryContext, SequenceDataSet results, bool queryCompleted)
            : base(ArchiverQueryType.GetMotion, sourceApplication, queryContext, queryCompleted, ArchiverQueryError.None)
        {
            // Results may be null; the base class gets GetMotion as the query type and None as the
            // error.
            Results = results;
        }
    }
}
