namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>The progress of a unit's enrolment, as the creation wizard shows it.</summary>
    public interface ICreationProgressReport
    {
        /// <summary>A step, as a string id of the product's resources and its arguments.</summary>
        void ReportStep(int stringId, string[] arguments);

        void ReportFailure(string error);
    }
}
