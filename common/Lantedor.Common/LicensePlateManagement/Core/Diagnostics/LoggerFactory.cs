// Written from its callers in 045/046 (the LPR modules' loggers).
using Lantedor.Diagnostics.Logging;

namespace Lantedor.LicensePlateManagement.Core.Diagnostics
{
    /// <summary>Makes the instance logger of one object of the LPR modules.</summary>
    public static class LoggerFactory
    {
        public static IInstanceLogger Build(object owner)
        {
            return GlobalLogManager.CreateInstanceLogger(owner);
        }
    }
}
