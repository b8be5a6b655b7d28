// Written from its caller in 054 (the video content logs a failure to tag a snapshot through it): the log manager as
// an instance, handing out the same class loggers as GlobalLogManager.
using System;

namespace Lantedor.Diagnostics.Logging.Core
{
    public sealed class LogManager
    {
        private LogManager()
        {
        }

        public static LogManager Instance { get; } = new LogManager();

        /// <summary>The logger named after the class (GlobalLogManager's).</summary>
        public ILogger GetClassLogger(Type type)
        {
            return GlobalLogManager.GetClassLogger(type);
        }
    }
}
