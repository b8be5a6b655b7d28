/*
 * Parses a chain's discovery text into boards held in arrival order, at most one per interface id,
 * and can print them back in the same form. Merge and Clone reuse AddInterface, so a board found
 * again under its id always replaces the earlier one. Parsing stops at the first malformed entry
 * and records that entry in Outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>
    /// The interface boards of a gateway, parsed from a chain's discovery text: boards separated by
    /// '|', each "type,id,inputs,outputs,readers" (type by name).
    /// </summary>
    public class DiscoverInterfaces : ICloneable
    {
        private readonly List<InterfaceBoard> m_boards = new List<InterfaceBoard>();

        public DiscoverInterfaces(string text)
        {
            // Starts as InputTerminatorNotFound with an empty message, and only a malformed board
            // replaces it.
            Outcome = new InterfaceBoardParsingOutcome(InterfaceBoardParsingOutcomeCode.InputTerminatorNotFound, string.Empty);
            // Null counts as empty text, and empty entries are dropped, so "a||b|" gives two
            // entries.
            foreach (var entry in (text ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = entry.Split(',');
                BoardType type;
                byte id;
                int inputs, outputs, readers;
                // Needs exactly five fields and an id from 0 to 255, as in "R2,1,4,2,2".
                // Enum.TryParse also accepts a number in place of the type name.
                if (fields.Length != 5 || !Enum.TryParse(fields[0], out type) || !byte.TryParse(fields[1], out id)
                    || !int.TryParse(fields[2], out inputs) || !int.TryParse(fields[3], out outputs) || !int.TryParse(fields[4], out readers))
                {
                    Outcome = new InterfaceBoardParsingOutcome(InterfaceBoardParsingOutcomeCode.MalformedBoard, $"Malformed board \"{entry}\"");
                    // Boards parsed before the bad entry are kept.
                    return;
                }
                AddInterface(new InterfaceBoard { BoardFound = true, BoardType = type, InterfaceID = id, InputCount = inputs, OutputCount = outputs, ReaderCount = readers });
            }
        }

        public IEnumerable<InterfaceBoard> InterfaceBoards => m_boards;

        public InterfaceBoardParsingOutcome Outcome { get; private set; }

        /// <summary>Adds a board; one found again under its id replaces the first.</summary>
        public void AddInterface(InterfaceBoard board)
        {
            // The replacing board goes to the end of the list.
            m_boards.RemoveAll(b => b.InterfaceID == board.InterfaceID);
            m_boards.Add(board);
        }

        public void Merge(DiscoverInterfaces other)
        {
            foreach (var board in other.InterfaceBoards)
                AddInterface(board);
        }

        public object Clone()
        {
            // The clone starts empty and receives the same board objects, not copies, so a change
            // to a board shows in both.
            var clone = new DiscoverInterfaces(string.Empty);
            clone.Merge(this);
            return clone;
        }

        public override string ToString()
        {
            return string.Join("|", m_boards.Select(b => b.ToString()));
        }
    }
}
