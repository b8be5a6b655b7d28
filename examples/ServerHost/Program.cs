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
