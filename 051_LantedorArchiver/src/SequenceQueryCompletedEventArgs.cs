// The completion of a sequence query (ArchiverSqlManager.ArchiverSequenceQuery), in the form of
// MotionQueryCompletedEventArgs beside it.
namespace Lantedor.Archiver
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using Lantedor.Archiver.DataSets;
    using Lantedor.Archiver.Entities;

    /// <summary>
    /// DataContract serialization carries only the members marked DataMember. Here that is
    /// RawResults, so the typed data set travels as bytes and Results is rebuilt from them on the
    /// receiving side.
    /// </summary>
    [DataContract]
    public class SequenceQueryCompletedEventArgs : ArchiverQueryCompletedEventArgs
    {
        /// <summary>
        /// Fixes QueryType to GetSequences, so a receiver can tell this answer apart from the other
        /// query completions.
        /// </summary>
        public SequenceQueryCompletedEventArgs()
        {
            QueryType = ArchiverQueryType.GetSequences;
        }

        public SequenceDataSet Results { get; private set; }

        public override System.Data.DataSet ResultSet
        {
            get { return Results; }
            // The cast throws InvalidCastException for any data set that is not a SequenceDataSet;
            // null passes through and clears Results.
            set { Results = (SequenceDataSet)value; }
        }

        [DataMember]
        private byte[] RawResults
        {
            get
            {
                if (Results == null)
                    return null;
                using (var ms = new MemoryStream())
                {
                    // DiffGram writes both current and original row values with their row states,
                    // so the copy read back keeps pending changes as they were.
                    Results.WriteXml(ms, System.Data.XmlWriteMode.DiffGram);
                    return ms.ToArray();
                }
            }
            set
            {
                // Null stays null in both directions, so an answer without results round-trips as
                // one.
                if (value == null)
                {
                    Results = null;
                    return;
                }
                var results = new SequenceDataSet();
                // DTD processing is prohibited and no resolver is set, so the incoming bytes
                // cannot pull in external entities or documents.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(new MemoryStream(value), settings))
                    results.ReadXml(reader, System.Data.XmlReadMode.DiffGram);
                // Results is assigned only after the read finishes, so a read that throws leaves
                // the previous value in place.
                Results = results;
            }
        }
    }
}
