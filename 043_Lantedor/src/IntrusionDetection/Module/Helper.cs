/*
 * Builds a call-chain string from the current stack for diagnostics. The public methods capture a
 * StackTrace and choose how many frames to include, clamping the depth to the frames available.
 * The private overload then walks from the outermost requested frame down to frame 1, the
 * immediate caller, so the text reads outermost first and is joined with "->". Frames without a
 * declaring type, or from System. or MS. namespaces, are dropped.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Lantedor.IntrusionDetection.Module
{
    public class Helper
    {
        public static string GetAllCallers()
        {
            var st = new StackTrace();
            return GetCaller(st, st.FrameCount - 1);
        }

        public static string GetCaller(int depth = 1)
        {
            var st = new StackTrace();
            var truly_allowed_depth = st.FrameCount - 1 < depth ? st.FrameCount - 1 : depth;
            return GetCaller(st, truly_allowed_depth);
        }

        private static string GetCaller(StackTrace st, int depth = 1)
        {
            var methods = new List<string>(depth);
            for (var d = depth; d > 0; --d)
            {
                var mb = st.GetFrame(d).GetMethod();
                var method = mb.Name;
                var @class = mb.DeclaringType;
                if (@class == null)
                    continue;
                var nsClass = @class.FullName;
                if (nsClass.StartsWith("System.") || nsClass.StartsWith("MS."))
                    continue;
                // Keeps only the last two dotted segments, e.g.
                // "Lantedor.IntrusionDetection.Module.Helper" becomes "Module.Helper"; a name
                // without a dot stays whole.
                var match = Regex.Match(nsClass, @"[^.]+?\.[^.]+$");
                var shortClass = match.Success ? match.Value : nsClass;
                methods.Add(shortClass + "::" + method);
            }

            var b = new StringBuilder(methods.First());
            foreach (var m in methods.Skip(1))
                b.Append(string.Format("->{0}", m));

            return b.ToString();
        }
    }
}
