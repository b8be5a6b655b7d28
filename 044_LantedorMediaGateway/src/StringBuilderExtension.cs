/*
 * Prefixes the line with tabCount tab characters, e.g. 2 gives two tabs, before format and args.
 */
using System.Text;

namespace Lantedor.Media.Gateway
{
    static class StringBuilderExtension
    {
        public static void AppendLine(this StringBuilder sb, int tabCount, string format, params object[] args)
        {
            sb.AppendLine($"{new string('\t',tabCount)}{format}", args);
        }
    }
}
