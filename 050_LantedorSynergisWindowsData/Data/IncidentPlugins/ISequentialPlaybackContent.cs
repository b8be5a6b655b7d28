// Written from its callers in 054.
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.IncidentPlugins;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
namespace Lantedor.Synergis.Windows.Data.IncidentPlugins
{
    public interface ISequentialPlaybackContent
    {

        // As its implementation in 054 declares it:
        List<IncidentDataEntry> AttachedData { get; }
        void BeginSeek();
        int CurrentSequence { get; set; }
        void EndSeek(int position, DateTime seekTime);
        void LoadSequence(int position);
        void NextSequence();
        void PreviousSequence();
        DateTime VideoTime { get; }
        event EventHandler VideoTimeChanged;
        /// <summary>True when the last clip in the play direction ended (and the clip does not loop).</summary>
        bool EndReached { get; }
    }
}
