using System;
using System.IO;

namespace DriverHost
{
    /// <summary>
    /// DriverHost DRIVER.dll [SCRIPT]: runs the commands of SCRIPT, or of standard input, one per
    /// line, against the driver, and prints every reply and event.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DriverHost DRIVER.dll [SCRIPT]");
                return 2;
            }
            using (var host = new DriverHost(args[0], Console.Out))
            using (var input = args.Length > 1 ? new StreamReader(args[1]) : Console.In)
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
