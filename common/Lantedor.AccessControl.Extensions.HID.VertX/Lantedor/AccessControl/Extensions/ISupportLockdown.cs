using System.Threading.Tasks;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>A unit extension that can lock down all of its doors.</summary>
    public interface ISupportLockdown
    {
        /// <summary>True when the lockdown state was sent to the unit.</summary>
        Task<bool> EngageLockdownAsync(bool engage, bool onlyIfDifferent);

        bool EngageLockdown(bool engage, bool onlyIfDifferent);
    }
}
