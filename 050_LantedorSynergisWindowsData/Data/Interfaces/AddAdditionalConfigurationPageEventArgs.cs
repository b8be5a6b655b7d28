// Written from its callers: 039's module adds the unit extension's pages of an access-control unit.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.Synergis.Windows.Data.Interfaces
{
    /// <summary>The entity whose configuration tabs are being built, and the pages modules add to them.</summary>
    public class AddAdditionalConfigurationPageEventArgs : EventArgs
    {
        public AddAdditionalConfigurationPageEventArgs(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IBOEntity entity)
        {
            Workspace = workspace;
            Entity = entity;
        }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; }

        public IBOEntity Entity { get; }

        public IList<IEntityConfigurationPage> ConfigurationPages { get; } = new List<IEntityConfigurationPage>();
    }
}
