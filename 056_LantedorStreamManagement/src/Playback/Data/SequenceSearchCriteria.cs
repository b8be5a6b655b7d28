using System;
using System.Xml.Serialization;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A class used to search for sequences files which are chronological sets of archived video snippets ie G64 files
    /// </summary>
    [XmlRoot("SequenceSearchCriteria2")]
    public class SequenceSearchCriteria : DateTimeSearchCriteria
    {
        private bool m_mergeResults;
        private SequenceSearchEncryptionFlags m_encryption;
        private int m_searchRangeHoursExpansion;

        /// <summary>
        /// Gets or sets a value indicating whether the results are merged.
        /// </summary>
        /// <value><c>true</c> to merge the results.</value>
        [XmlIgnore]
        public bool MergeResults
        {
            get { return m_mergeResults; }
            set { m_mergeResults = value; }
        }
        
        /// <summary>
        /// Gets or sets a value representing the number of hours to be added/removed to the date used for the search.
        /// Zero (the default) is no expansion.
        /// </summary>
        /// <value>The number of hours.</value>
        [XmlIgnore]
        public int SearchRangeHoursExpansion
        {
            get{return m_searchRangeHoursExpansion;}
            set{m_searchRangeHoursExpansion = value;}
        }

        /// <summary>
        /// Gets or sets which encrypted data to include in the search results. Defaults to NotEncrypted.
        /// </summary>
        public SequenceSearchEncryptionFlags Encryption
        {
            get { return m_encryption; }
            set
            {
                m_encryption = value;
                // Choosing All always clears merging. Setting Encryption before MergeResults lets
                // a later MergeResults = true override this.
                if (m_encryption == SequenceSearchEncryptionFlags.All)
                {
                    m_mergeResults = false;
                }
            }
        }
      

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceSearchCriteria"/> class.
        /// </summary>
        public SequenceSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null)
            : base(sourceColl,filter)
        {
            // This constructor never sets MergeResults, so it keeps the default false. The other
            // two constructors set it to true.
            Encryption = SequenceSearchEncryptionFlags.NotEncrypted;
            SearchRangeHoursExpansion = 0;
        }

        public SequenceSearchCriteria(QueryCriteria copy) : base(copy)
        {
            Encryption = SequenceSearchEncryptionFlags.NotEncrypted;
            // Sequences from a copied criteria are merged by default.
            MergeResults = true;
            SearchRangeHoursExpansion = 0;
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer; it has the same defaults as the copy
        /// constructor.
        /// </summary>
        internal SequenceSearchCriteria() : base(Guid.Empty, null)
        {
            Encryption = SequenceSearchEncryptionFlags.NotEncrypted;
            MergeResults = true;
            SearchRangeHoursExpansion = 0;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("SequenceSearch - {0} - {1} to {2}", SourceCollection, StartTime.ToLogTime(), EndTime.ToLogTime());
        }
    }
}
