using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Interfaces.Events
{
    /// <summary>A control that edits a conditional trigger, held as XML; Modified is raised on each edit.</summary>
    public interface IConditionalTriggerControl
    {
        bool IsStateValid { get; }

        string XmlConditionalTrigger { get; }

        event EventHandler Modified;

        void Initialize(IWorkspace workspace, string xmlConditionalTrigger);

        /// <summary>Called when the entity whose events fire the trigger changes.</summary>
        void OnSourceEntityChanged(Guid sourceEntity);
    }
}
