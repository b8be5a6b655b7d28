using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Common.Interfaces.Unit
{
    /// <summary>The settings of a unit extension as a role keeps them (its XML), edited in the Config Tool.</summary>
    public interface IUnitExtensionConfiguration
    {
        string SpecificXml { get; set; }
        /// <summary>The XML of the extension's settings when a role starts supporting it.</summary>
        string CreateDefaultConfiguration();
        void Initialize(IWorkspace workspace);
        /// <summary>Raised when the user edits the settings.</summary>
        event EventHandler Modified;
    }
}
