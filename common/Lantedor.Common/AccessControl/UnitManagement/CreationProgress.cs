using Lantedor.AccessControl.UnitManagement.UnitConnection;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.AccessControl.UnitManagement
{
    /// <summary>
    /// A step of a unit's enrolment or connection: its state, how far it is, and its text (Format:
    /// a resource id with FormatParameters, or the text itself).
    /// </summary>
    public class CreationProgress : ConnectionInProgressUpdate
    {
        public ManualUnitEnrollmentState State { get; set; }
        public int Percent { get; set; }
        /// <summary>The extension's own error code; 0 for none.</summary>
        public int Error { get; set; }
        public object Format { get; set; }
        public object[] FormatParameters { get; set; }
    }
}
