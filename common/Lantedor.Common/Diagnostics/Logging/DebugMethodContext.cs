using System;
using System.Text;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>The output of the debug method running on this thread, which the debugging console shows once it returns.</summary>
    public static class DebugMethodContext
    {
        [ThreadStatic]
        private static StringBuilder t_output;

        public static StringBuilder Output
        {
            get { return t_output ?? (t_output = new StringBuilder()); }
        }

        /// <summary>Takes the output written so far and starts a new one.</summary>
        public static string TakeOutput()
        {
            var text = t_output == null ? string.Empty : t_output.ToString();
            t_output = null;
            return text;
        }
    }
}
