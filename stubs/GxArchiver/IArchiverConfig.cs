// Stand-in for the recording engine's interop assembly (a COM engine that is not here): the
// configuration the agent hands the engine, as 051's GxArchiverConfig implements it.
using System;

namespace Lantedor.Archiver.Entities
{
    /// <summary>What the recording engine is configured with: its settings XML, telnet console and dump settings.</summary>
    public interface IArchiverConfig
    {
        Guid AgentId { get; }
        string ArchiverXmlConfiguration { get; }
        bool TelnetConsoleEnabled { get; }
        string TelnetConsolePassword { get; }
        int TelnetConsolePort { get; }
        string TelnetGreetingMessage { get; }
        bool Dump { get; }
        string DumpPath { get; }
        int DumpMinFreeSpace { get; }
        object UIProxy { get; }
    }
}
