// Written from its callers in 039 (the I/O zone page): a zone's formula as the user writes it names the zone's inputs
// by variables (i1, i2, ...) given again on every load; as the zone keeps it, it names their devices (each device's id
// in its 32-digit "N" form), which ExpressionEval takes as variable names.
using System;
using System.Collections;
using System.Text;

namespace Lantedor.Sentinel.SedUI.PropertyPages
{
    public static class ZoneHelper
    {
        /// <summary>The formula with each variable of the table (variable to device id) replaced by its device's id; a
        /// name that is not in the table is left as it is (evaluating it then tells it is unknown).</summary>
        public static string CompileFormula(string source, Hashtable variableToDevice)
        {
            return ReplaceNames(source, name => variableToDevice.ContainsKey(name) ? ((Guid)variableToDevice[name]).ToString("N") : null);
        }

        /// <summary>The kept formula with each device id of the table (device id to variable) replaced by its variable.</summary>
        public static string DecompileFormula(string source, Hashtable deviceToVariable)
        {
            return ReplaceNames(source, name =>
            {
                Guid device;
                return Guid.TryParseExact(name, "N", out device) && deviceToVariable.ContainsKey(device) ? (string)deviceToVariable[device] : null;
            });
        }

        private static string ReplaceNames(string source, Func<string, string> replacement)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }
            var result = new StringBuilder(source.Length);
            int i = 0;
            while (i < source.Length)
            {
                if (char.IsLetterOrDigit(source[i]) || source[i] == '_')
                {
                    int start = i;
                    while (i < source.Length && (char.IsLetterOrDigit(source[i]) || source[i] == '_'))
                    {
                        i++;
                    }
                    string name = source.Substring(start, i - start);
                    result.Append(replacement(name) ?? name);
                }
                else
                {
                    result.Append(source[i++]);
                }
            }
            return result.ToString();
        }
    }
}
