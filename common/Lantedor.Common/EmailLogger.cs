using Lantedor.Diagnostics.Logging;

namespace Lantedor
{
    /// <summary>
    /// The logger whose entries the platform sends to the administrators' e-mail notifications;
    /// here it traces under its own name like any other logger.
    /// </summary>
    public static class EmailLogger
    {
        private static readonly ILogger s_instance = GlobalLogManager.GetClassLogger(typeof(EmailLogger));

        public static ILogger Instance
        {
            get { return s_instance; }
        }
    }
}
