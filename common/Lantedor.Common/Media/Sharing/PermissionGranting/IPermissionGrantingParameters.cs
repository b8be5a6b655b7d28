// Written from its callers in 054 (the temporary video permission dialog grants, for each camera, its video over a
// range of time).
namespace Lantedor.Media.Sharing.PermissionGranting
{
    /// <summary>A grant of temporary permission on a camera's video over a range of time.</summary>
    public interface IPermissionGrantingParameters
    {
        /// <summary>The camera.</summary>
        System.Guid EntityGuid { get; }

        /// <summary>The time range the permission covers.</summary>
        Lantedor.IDateTimeRange GrantingRange { get; }
    }
}
