using System;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>What a database layer needs from the state machine it drives.</summary>
    public interface IDatabaseStateMachine : IDisposable
    {
        SqlServerDatabaseType DatabaseType { get; }
        Guid OwnerGuid { get; set; }
    }
}
