// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// Recording states, numbered implicitly from zero in declaration order, so Continuous is 0 and
    /// Undetermined 17.
    /// </summary>
    public enum RecordingState
    {
        Continuous,
        DetectionsOnly,
        DetectionsOrSchedule,
        Disabled,
        Inactive,
        Manual,
        NoLicense,
        /// <summary>
        /// None is 7, not zero, so a default RecordingState reads as Continuous.
        /// </summary>
        None,
        NotRecording,
        Recording,
        Requested,
        Schedule,
        Started,
        Starting,
        Stop,
        Stopped,
        Stopping,
        /// <summary>
        /// Inserting a member above here renumbers every later one, including Motion, which is 18.
        /// </summary>
        Undetermined,
        /// <summary>Recording started by motion (047).</summary>
        Motion,
    }
}
