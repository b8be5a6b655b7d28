/*
 * Names loggers for the VertX layer before creating them through the global log manager. The name
 * is the VertXLogger's name and a dot when such a log is given, then the chosen name, then the
 * unit's short MAC in brackets when it is known.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.Diagnostics.Logging;

namespace EtwLog
{
    /// <summary>Creates the loggers of the VertX layer: named after the log, the owner and the unit's MAC address.</summary>
    public static class LogManager
    {
        public static ILogger NullLogger => GlobalLogManager.NullLogger;

        public static ILogger CreateInstanceLogger<T>(object owner, string name, T log, IMacAddressProvider unit) where T : class
        {
            var vertXLog = log as VertXLogger;
            return GlobalLogManager.CreateInstanceLogger(owner, (vertXLog == null ? string.Empty : vertXLog.Name + ".") + name + MacOf(unit));
        }

        public static ILogger CreateInstanceLogger(object owner, VertXLogger log, IMacAddressProvider unit)
        {
            // Uses the owner's runtime type name, so a subclass logs under its own name.
            return CreateInstanceLogger(owner, owner.GetType().Name, log, unit);
        }

        private static string MacOf(IMacAddressProvider unit)
        {
            var mac = unit?.ShortMacAddress;
            return string.IsNullOrEmpty(mac) ? string.Empty : "[" + mac + "]";
        }
    }
}
