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
        public string Error { get; set; }
        public object Format { get; set; }
        public object[] FormatParameters { get; set; }
    }
}
