using System.Text;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>Where a [DebugMethod] writes its answer to the diagnostic console that called it (per thread).</summary>
    public static class DebugMethodContext
    {
        [System.ThreadStatic]
        private static StringBuilder s_output;

        /// <summary>The answer of the call running on this thread.</summary>
        public static StringBuilder Output
        {
            get { return s_output ?? (s_output = new StringBuilder()); }
        }

        /// <summary>Starts a call: its output is empty.</summary>
        public static void Begin()
        {
            s_output = new StringBuilder();
        }
    }
}
