// Written from its callers in 054.
using Lantedor.Epsilon.Common.Interfaces.Alarms;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media;
using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Platform.Interfaces.Commands;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Synergis.Common.Interfaces.Routables;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.VideoManagement;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Threading;
namespace Lantedor.Epsilon.ModuleVideo
{
    /// <summary>
    /// Declares the members of a controller that connects an entity to an analog monitor and
    /// reports what is connected; AnalogMonitor names the monitor it drives.
    /// </summary>
    public interface IAnalogMonitorController
    {

        // As its implementation in 054 declares it:
        IAnalogMonitorContent AnalogMonitorContent { get; set; }
        void Connect(Guid entity);
        /// <summary>
        /// The alarm instance is a uint, so it can never be negative.
        /// </summary>
        uint ConnectedAlarmInstance { get; }
        Guid ConnectedEntity { get; }
        Guid CurrentCamera { get; }
        void Disconnect();
        /// <summary>
        /// Dispose is declared here directly rather than inherited from IDisposable, so a using
        /// statement cannot take a variable of this interface type.
        /// </summary>
        void Dispose();
        /// <summary>
        /// The workspace type is fully qualified because this file also imports
        /// Lantedor.Epsilon.Common.Interfaces.Workspace, which declares its own IWorkspace, so the
        /// short name would be ambiguous.
        /// </summary>
        void Initialize(Lantedor.Workspace.IWorkspace workspace);
        /// <summary>
        /// Updated carries no data, so a listener must read the properties again to learn what
        /// changed.
        /// </summary>
        event EventHandler Updated;
        /// <summary>The analog monitor the controller drives (Guid.Empty for none); named by the CCTV keyboard service.</summary>
        Guid AnalogMonitor { get; set; }
        /// <summary>Runs a workspace command on the monitor (the CCTV keyboard's commands).</summary>
        void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args);
    }
}
