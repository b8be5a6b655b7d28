using System;

namespace Lantedor.Sdk.Entities.Intrusion
{
    /// <summary>An intrusion area of a panel.</summary>
    public interface IIntrusionArea : IDisposable
    {
        Guid EntityGuid { get; set; }
        string Name { get; set; }
        string UniqueId { get; set; }
    }
}
