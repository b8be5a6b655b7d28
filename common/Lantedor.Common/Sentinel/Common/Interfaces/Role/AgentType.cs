
namespace Lantedor.Sentinel.Common.Interfaces.Role
{
    /// <summary>The kind of agent a role creates on its servers.</summary>
    public enum AgentType
    {
        NoAgent = 0,
    }
}
