using System;
using System.IO;

namespace ServerHost
{
    /// <summary>
    /// ServerHost ROLE.dll|- DIRECTORY.xml [SCRIPT]: loads the role of the assembly (or none) on
    /// the servers of the Directory file, runs the commands of SCRIPT, or of standard input, one per
    /// line, and prints every reply, event and health message.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ServerHost ROLE.dll|- DIRECTORY.xml [SCRIPT]");
                return 2;
            }
            // The platform's traces are off below warnings, as a server runs by default;
            // LANTEDOR_TRACE=Debug|Information|... lowers the level (traces go to
            // System.Diagnostics.Trace: MONO_TRACE_LISTENER=Console.Out shows them).
            Lantedor.Diagnostics.Logging.LogLevel level;
            Lantedor.Diagnostics.Logging.GlobalLogManager.MinimumLevel = Enum.TryParse(Environment.GetEnvironmentVariable("LANTEDOR_TRACE"), true, out level)
                ? level : Lantedor.Diagnostics.Logging.LogLevel.Warning;
            using (var host = new ServerHost(args[0] == "-" ? null : args[0], args[1], Console.Out))
            using (var input = args.Length > 2 ? new StreamReader(args[2]) : Console.In)
            {
                string line;
                while ((line = input.ReadLine()) != null && host.Execute(line))
                {
                }
            }
            return 0;
        }
    }
}
