using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder
{
    /// <summary>
    /// The card databases of a VertX unit. The input lists one card a line:
    /// "cardholder guid,facility code,card number[,format]". The identification database maps each
    /// card (format, facility, number) to its index, sorted so that the unit can search it; the
    /// access database maps each index to its cardholder. Each formats file line is
    /// "format,total bits,facility bits,card bits"; a card that its format cannot hold is refused
    /// (logged, not built), and two cardholders with one card make the build fail.
    /// </summary>
    public class VertXCardBuilder : IVertXCardBuilder
    {
        public const string DefaultFormat = "H10301";

        public int BuildCards(string folder, string inputFile, string identFile, string accessFile, string formatFile, string cardSetFile, string logFile, int logLevel)
        {
            var log = new List<string>();
            var formats = ReadFormats(Path.Combine(folder, formatFile));
            var cards = new List<Tuple<string, int, long, Guid>>();
            var lineNumber = 0;
            foreach (var line in File.ReadAllLines(Path.Combine(folder, inputFile)))
            {
                lineNumber++;
                if (line.Trim().Length == 0)
                    continue;
                var fields = line.Split(',');
                Guid cardholder;
                int facility;
                long number;
                var format = fields.Length > 3 && fields[3].Length > 0 ? fields[3] : DefaultFormat;
                Tuple<int, int> bits;
                if (fields.Length < 3 || !Guid.TryParse(fields[0], out cardholder) || !int.TryParse(fields[1], out facility) || !long.TryParse(fields[2], out number))
                {
                    log.Add($"line {lineNumber}: unreadable card \"{line}\"");
                    continue;
                }
                if (!formats.TryGetValue(format, out bits))
                {
                    log.Add($"line {lineNumber}: unknown format {format}");
                    continue;
                }
                if (facility < 0 || number < 0 || facility >= 1L << bits.Item1 || number >= 1L << bits.Item2)
                {
                    log.Add($"line {lineNumber}: card {facility}/{number} does not fit format {format}");
                    continue;
                }
                cards.Add(Tuple.Create(format, facility, number, cardholder));
            }

            var duplicates = cards.GroupBy(c => Tuple.Create(c.Item1, c.Item2, c.Item3)).Where(g => g.Select(c => c.Item4).Distinct().Count() > 1).ToList();
            foreach (var duplicate in duplicates)
                log.Add($"card {duplicate.Key.Item2}/{duplicate.Key.Item3} ({duplicate.Key.Item1}) belongs to {string.Join(" and ", duplicate.Select(c => c.Item4))}");
            if (logLevel > 0 || duplicates.Count > 0)
                File.WriteAllLines(Path.Combine(folder, logFile), log);
            if (duplicates.Count > 0)
                return 2;

            var sorted = cards.GroupBy(c => Tuple.Create(c.Item1, c.Item2, c.Item3)).Select(g => g.First())
                .OrderBy(c => c.Item1, StringComparer.Ordinal).ThenBy(c => c.Item2).ThenBy(c => c.Item3).ToList();
            File.WriteAllLines(Path.Combine(folder, identFile), sorted.Select((c, i) => string.Join(",", c.Item1, c.Item2, c.Item3, i)));
            File.WriteAllLines(Path.Combine(folder, accessFile), sorted.Select((c, i) => i.ToString(CultureInfo.InvariantCulture) + "," + c.Item4));
            return 0;
        }

        /// <summary>The databases back as the input they were built from, in index order.</summary>
        public int DumpCards(string folder, string identFile, string accessFile, string formatFile, string cardSetFile, string outputFile, string logFile, int logLevel)
        {
            var identPath = Path.Combine(folder, identFile);
            var accessPath = Path.Combine(folder, accessFile);
            if (!File.Exists(identPath) || !File.Exists(accessPath))
                return 1;
            var cardholders = File.ReadAllLines(accessPath).Where(l => l.Length > 0).Select(l => l.Split(',')).ToDictionary(f => f[0], f => f[1]);
            var output = new List<string>();
            foreach (var fields in File.ReadAllLines(identPath).Where(l => l.Length > 0).Select(l => l.Split(',')))
            {
                string cardholder;
                if (!cardholders.TryGetValue(fields[3], out cardholder))
                    return 3;
                output.Add(string.Join(",", cardholder, fields[1], fields[2], fields[0]));
            }
            File.WriteAllLines(Path.Combine(folder, outputFile), output);
            return 0;
        }

        /// <summary>The formats (facility and card bits by name); the 26-bit one when the file is missing.</summary>
        private static Dictionary<string, Tuple<int, int>> ReadFormats(string path)
        {
            var formats = new Dictionary<string, Tuple<int, int>>();
            if (File.Exists(path))
            {
                foreach (var fields in File.ReadAllLines(path).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')))
                    formats[fields[0]] = Tuple.Create(int.Parse(fields[2]), int.Parse(fields[3]));
            }
            if (formats.Count == 0)
                formats[DefaultFormat] = Tuple.Create(8, 16);
            return formats;
        }
    }
}
