/*
 * Builds a card database from a text list of cards in a fresh temporary folder and dumps it back,
 * then parses interface board chains and alarm strings. Folder writes the input and a one-format
 * Formats file, Build runs the builder there with fixed file names, and each card test reads the
 * Ident, Access, Dump and log files left behind.
 */
using System;
using System.IO;
using System.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;
using Lantedor.Sentinel.DeviceExtension;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>The VertX layer's rules (038): the card database it builds, the boards it reads, the events it parses.</summary>
    public class VertXRulesTests
    {
        /// <summary>
        /// Two cardholder ids; input lines are id, facility code, card number.
        /// </summary>
        const string Ada = "0d1e2f30-4152-4637-8849-5a6b7c8d9e01", Alan = "0d1e2f30-4152-4637-8849-5a6b7c8d9e02";

        /// <summary>
        /// Each call gets its own folder named after a new GUID, so tests never see each other's
        /// files.
        /// </summary>
        static string Folder(params string[] input)
        {
            var folder = Path.Combine(Path.GetTempPath(), "vertx-cards-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Called with no arguments, it writes an empty InputCard.
            File.WriteAllLines(Path.Combine(folder, "InputCard"), input);
            File.WriteAllText(Path.Combine(folder, "Formats"), "H10301,26,8,16\n");
            return folder;
        }

        static int Build(string folder)
        {
            // Returns the builder's exit code: 0 for a completed build, 2 when one card belongs to
            // two cardholders.
            return new VertXCardBuilder().BuildCards(folder, "InputCard", "Ident", "Access", "Formats", "CardSets", "Build.log", 1);
        }

        [Fact]
        public void CardsAreIndexedInOrderAndReadBackAsTheyWereGiven()
        {
            // Ident is sorted by facility code, then card number, so the third line (3,7) becomes
            // index 0 and the first (12,1002) index 2.
            var folder = Folder(Alan + ",12,1002", Ada + ",12,1001", Ada + ",3,7");
            Assert.Equal(0, Build(folder));
            Assert.Equal(new[] { "H10301,3,7,0", "H10301,12,1001,1", "H10301,12,1002,2" }, File.ReadAllLines(Path.Combine(folder, "Ident")));
            Assert.Equal(new[] { "0," + Ada, "1," + Ada, "2," + Alan }, File.ReadAllLines(Path.Combine(folder, "Access")));
            Assert.Equal(0, new VertXCardBuilder().DumpCards(folder, "Ident", "Access", "Formats", "CardSets", "Dump", "Dump.log", 1));
            // The dump joins Ident and Access by index, so cards come back in index order with the
            // format name last.
            Assert.Equal(new[] { Ada + ",3,7,H10301", Ada + ",12,1001,H10301", Alan + ",12,1002,H10301" }, File.ReadAllLines(Path.Combine(folder, "Dump")));
        }

        [Fact]
        public void OneCardOfTwoCardholdersFailsTheBuild()
        {
            var folder = Folder(Ada + ",12,1001", Alan + ",12,1001");
            // Both lines carry 12,1001, so the whole build fails, no Ident is written, and the log
            // line names both cardholders.
            Assert.Equal(2, Build(folder));
            Assert.False(File.Exists(Path.Combine(folder, "Ident")));
            Assert.Contains(File.ReadAllLines(Path.Combine(folder, "Build.log")), l => l.Contains(Ada) && l.Contains(Alan));
        }

        [Fact]
        public void ACardItsFormatCannotHoldOrThatCannotBeReadIsLeftOut()
        {
            // Facility 256 and card 65536 are refused, while 255 and 65535 are kept.
            var folder = Folder(Ada + ",256,1", Alan + ",1,65536", "not a card", Alan + ",255,65535");
            Assert.Equal(0, Build(folder));
            Assert.Equal(new[] { "H10301,255,65535,0" }, File.ReadAllLines(Path.Combine(folder, "Ident")));
            // One log line for each rejected input line, and the build still returns 0.
            Assert.Equal(3, File.ReadAllLines(Path.Combine(folder, "Build.log")).Length);
        }

        [Fact]
        public void ADumpOfADatabaseWhoseIndexNamesNoCardholderFails()
        {
            var folder = Folder();
            // Ident refers to index 0 while Access defines only index 1.
            File.WriteAllText(Path.Combine(folder, "Ident"), "H10301,12,1001,0\n");
            File.WriteAllText(Path.Combine(folder, "Access"), "1," + Ada + "\n");
            Assert.Equal(3, new VertXCardBuilder().DumpCards(folder, "Ident", "Access", "Formats", "CardSets", "Dump", "Dump.log", 1));
        }

        [Fact]
        public void BoardsOfAChainAreReadAndABoardFoundAgainReplacesTheFirst()
        {
            // Boards are separated by '|'. The first board is read even though the outcome reports
            // a missing terminator.
            var chain0 = new DiscoverInterfaces("V100,1,8,4,2|R2,2,2,2,2");
            Assert.Equal(InterfaceBoardParsingOutcomeCode.InputTerminatorNotFound, chain0.Outcome.Code);
            chain0.Merge(new DiscoverInterfaces("EH400,2,4,2,0"));
            Assert.Equal(new[] { "V100,1,8,4,2", "EH400,2,4,2,0" }, chain0.InterfaceBoards.Select(b => b.ToString()));
            // One short board makes the whole string malformed, and no board is kept.
            var garbage = new DiscoverInterfaces("V100,1,8|R2,2,2,2,2");
            Assert.Equal(InterfaceBoardParsingOutcomeCode.MalformedBoard, garbage.Outcome.Code);
            Assert.Empty(garbage.InterfaceBoards);
        }

        [Fact]
        public void AlarmsAreParsedByTheirClass()
        {
            const string middle = "200;20:35:32 UTC 12/13/2026;00:06:8E:40:50:01";
            // The reader is found by matching this address against the one inside the alarm.
            var readers = new[] { new ReaderDescriptor("00:06:8E:40:50:01", 0, 1, BoardType.V100) };
            var granted = EventLogMessage.Build(new Alarm(TimeSpan.Zero, "1060;000001;1;20;2;20;" + middle + ";0;1;7"), readers) as ReaderEventLogMessage;
            // Unlike the granted alarm, the sixth field is 24 and the second-to-last field is 0,
            // and the message comes without a reader.
            var denied = EventLogMessage.Build(new Alarm(TimeSpan.Zero, "1060;000002;1;20;2;24;" + middle + ";0;0;7"), readers) as ReaderEventLogMessage;
            Assert.True(granted.Granted);
            Assert.Same(readers[0], granted.Reader);
            Assert.False(denied.Granted);
            Assert.Null(denied.Reader);
            Assert.Equal(new DateTime(2026, 12, 13, 20, 35, 32, DateTimeKind.Utc), granted.MessageTime);

            // The third field selects the class: 1 gives a reader event, 19 an input/output event
            // and 11 an interface status event.
            var input = (IOEventLogMessage)EventLogMessage.Build(new Alarm(TimeSpan.Zero, "1060;000003;19;20;6;2;" + middle + ";0;0;1002;1"), readers);
            Assert.True(input.IsInput && input.Active);
            Assert.Equal(1002, input.IOEventNumber);
            var board = (InterfaceStatusEventLogMessage)EventLogMessage.Build(new Alarm(TimeSpan.Zero, "1060;000004;11;20;3;122;" + middle + ";0;1"), readers);
            Assert.Equal(1, board.Status);
            // An unreadable time and address still yield a message, but one marked invalid.
            Assert.False(EventLogMessage.Build(new Alarm(TimeSpan.Zero, "1060;000005;19;20;6;2;200;yesterday;mac;0;0;1002;1"), readers).IsValid);
        }
    }
}
