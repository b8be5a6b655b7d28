// Written from its callers in 048 (TileLayout): a remote command or a tile's command that ran, to repeat elsewhere.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Remoting
{
    /// <summary>A command (by id, with its arguments) that ran on a page or tile, and where to repeat it.</summary>
    public class CommandExecutedEventArgs : EventArgs
    {
        public CommandExecutedEventArgs(object source, Guid command, object[] arguments, RemotingScope scope)
        {
            Source = source;
            Command = command;
            Arguments = arguments;
            Scope = scope;
        }

        public object Source { get; private set; }

        public Guid Command { get; private set; }

        public object[] Arguments { get; private set; }

        public RemotingScope Scope { get; private set; }

        /// <summary>Gets or sets the index of the tile the command ran in.</summary>
        public int Index { get; set; }
    }
}
