// Written from its caller in 048 (TileLayout): the debug console's loggers, by name.
using System.Collections.Generic;

namespace Lantedor.Synergis
{
    /// <summary>The names of the loggers the debug console can switch on.</summary>
    public static class TelnetDebugConsole
    {
        private static readonly HashSet<string> s_loggers = new HashSet<string>();

        public static void CreateLogger(string name)
        {
            lock (s_loggers)
                s_loggers.Add(name);
        }
    }
}
