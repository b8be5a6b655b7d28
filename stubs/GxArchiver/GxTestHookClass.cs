// Stand-in for the recording engine's test hook (a COM object that is not here): it lists the
// fault commands it takes and accepts a trigger only for a command it lists.
using System;
using System.Linq;

namespace Lantedor.Archiver.Entities
{
    public class GxTestHookClass
    {
        private static readonly string[] s_commands = { "MemoryError", "ArchiverError", "ArchiverException" };

        /// <summary>The commands, one a line.</summary>
        public string GetAvailableCommands()
        {
            return string.Join(Environment.NewLine, s_commands);
        }

        /// <summary>True when the key names a listed command and an id and command are given.</summary>
        public bool Trigger(string key, string id, string cmd)
        {
            return s_commands.Contains(key) && !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(cmd);
        }
    }
}
