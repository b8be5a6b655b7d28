// Written from its callers in 048 and 054.
namespace Lantedor.Workspace.SharedComponents
{
    /// <summary>Where one instance of a shared component is shared: in one monitor's session, or in the whole workspace.</summary>
    public enum SharedComponentScope
    {
        Session = 0,
        Global,
    }
}
