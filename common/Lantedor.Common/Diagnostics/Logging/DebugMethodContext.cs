using System;
using System.Text;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>
    /// The output of the debug method running on this thread: a console that calls a
    /// <see cref="DebugMethodAttribute"/> method reads what it appended here.
    /// </summary>
    public static class DebugMethodContext
    {
        [ThreadStatic]
        private static StringBuilder s_output;

        public static StringBuilder Output
        {
            get { return s_output ?? (s_output = new StringBuilder()); }
        }

        /// <summary>Returns what was written on this thread and starts a new output.</summary>
        public static string TakeOutput()
        {
            var text = Output.ToString();
            s_output = null;
            return text;
        }
    }
}
