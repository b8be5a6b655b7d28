using System.Runtime.Serialization;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Provides the current progress of the archive generation procedure.
    /// </summary>
    [DataContract]
    public class ArchiveGenerationProgress
    {
        #region Variables

        /// <summary>
        /// CurrentStepIndex field.
        /// </summary>
        [DataMember]
        readonly int m_currentStepIndex;

        /// <summary>
        /// TotalStepCount field.
        /// </summary>
        [DataMember]
        readonly int m_totalStepCount;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of the CurrentStepIndex property.
        /// </summary>
        public int CurrentStepIndex
        {
            // No range check ties the index to the total, so callers must not assume
            // CurrentStepIndex is below TotalStepCount.
            get { return m_currentStepIndex; }
        }

        /// <summary>
        /// Gets the value of the TotalStepCount property.
        /// </summary>
        public int TotalStepCount
        {
            get { return m_totalStepCount; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of an ArchiveGenerationProgress instance.
        /// </summary>
        /// <param name="currentStepIndex">The index of the archive generation step.</param>
        /// <param name="totalStepCount">The total number of archive generation steps.</param>
        public ArchiveGenerationProgress(int currentStepIndex, int totalStepCount)
        {
            // Save member variables
            m_currentStepIndex = currentStepIndex;
            // Both fields are readonly and set only here; the data contract fills them on
            // deserialization without running this constructor.
            m_totalStepCount = totalStepCount;
        }
        #endregion
    }
}
