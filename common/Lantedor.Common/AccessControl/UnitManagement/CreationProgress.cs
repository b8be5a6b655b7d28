
namespace Lantedor.AccessControl.UnitManagement
{
    /// <summary>A step of a unit's enrolment or connection, as it is reported.</summary>
    public class CreationProgress
    {
    }
}
