// Written from its callers (039's unit status page shows a unit's AC, battery and tamper troubles as checks).
namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data
{
    public static class SystemStatusHelper
    {
        /// <summary>True when the unit reports the trouble; a trouble it does not watch (null) is none.</summary>
        public static bool IsInTrouble(bool? trouble)
        {
            return trouble == true;
        }
    }
}
