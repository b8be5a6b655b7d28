/*
 * Declares an agent service that takes key, id and command triggers and lists its commands.
 */
using Lantedor.Archiver.Common.Interfaces;
using System.Collections.Generic;

namespace Lantedor.Archiver
{
    public interface ITestHook : IArchiverAgentService
    {
        bool Trigger(string key, string id, string cmd);

        List<string> GetAvailableCommands();
    }
}
