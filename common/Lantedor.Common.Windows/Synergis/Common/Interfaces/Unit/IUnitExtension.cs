using System;

namespace Lantedor.Synergis.Common.Interfaces.Unit
{
    /// <summary>A unit extension installed on this machine: its type, name and configuration control.</summary>
    public interface IUnitExtension
    {
        Guid Id { get; }
        string Name { get; }
        IUnitExtensionConfiguration Configuration { get; }
    }
}
