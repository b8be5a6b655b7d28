// Written from its callers in 048 (Tile, TileLayout): the state of one tile of a monitoring page.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Remoting;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// The state of a tile. Setting a content asks the CoerceContent listeners first, stamps the time (the oldest
    /// tile is the one refilled), adds a new content to the history and raises ContentChanged and Modified. Cycling
    /// steps through the contents of the group shown.
    /// </summary>
    [DataContract(Name = "TileState")]
    public class TileState : ITileState, Lantedor.Workspace.IWorkspaceExtension
    {
        private readonly List<ITileContentGroup> m_history = new List<ITileContentGroup>();
        private ITileContentGroup m_content;
        private bool m_isSelected;

        public TileState()
        {
        }

        /// <param name="canSelect">False for a tile that is never selected (a tile shown in a map bubble).</param>
        public TileState(bool canSelect)
        {
            CanSelect = canSelect;
        }

        /// <summary>Gets or sets whether the tile can be selected; true by default.</summary>
        public bool CanSelect { get; set; } = true;
        private bool m_isExpanded;
        private bool m_isTracking;
        private bool m_isAlarmArmed;
        private bool m_isContentCycling;
        private bool m_isTailing;
        private Size m_size;

        public event EventHandler<CoerceContentEventArgs> CoerceContent;

        public event EventHandler ContentChanged;

        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        public event EventHandler<ModifiedEventArgs> Modified;

        public event EventHandler IsSelectedChanged;

        public event EventHandler IsExpandedChanged;

        public event EventHandler IsTrackingChanged;

        public event EventHandler IsAlarmArmedChanged;

        public event EventHandler IsTailingChanged;

        public event EventHandler SizeChanged;

        public event EventHandler IsContentCyclingChanged;

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public ITileContentGroup Content
        {
            get { return m_content; }
            set
            {
                var args = new CoerceContentEventArgs(value);
                CoerceContent?.Invoke(this, args);
                ITileContentGroup content = args.Content;
                if (ReferenceEquals(content, m_content))
                    return;

                m_content = content;
                m_isContentCycling = false;
                Timestamp = DateTime.Now;
                // Going back or forward sets a content the history holds: it stays where it is.
                if (content != null && IsHistoryEnabled && !m_history.Contains(content))
                {
                    m_history.Add(content);
                }

                ContentChanged?.Invoke(this, EventArgs.Empty);
                OnModified();
            }
        }

        public ITileContentGroup HomeContent { get; set; }

        public ITileContentGroup PreviousContent { get; set; }

        public ITileContentGroup PreviousEventContent { get; set; }

        public IList<ITileContentGroup> History { get { return m_history; } }

        public DateTime? Timestamp { get; private set; }

        [DataMember(Name = "IsHistoryEnabled")]
        public bool IsHistoryEnabled { get; set; }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (value && !CanSelect)
                {
                    return;
                }
                Set(ref m_isSelected, value, IsSelectedChanged);
            }
        }

        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set { Set(ref m_isExpanded, value, IsExpandedChanged); }
        }

        public bool ShouldExpand { get; set; }

        [DataMember(Name = "IsTracking")]
        public bool IsTracking
        {
            get { return m_isTracking; }
            set { Set(ref m_isTracking, value, IsTrackingChanged); }
        }

        [DataMember(Name = "IsAlarmArmed")]
        public bool IsAlarmArmed
        {
            get { return m_isAlarmArmed; }
            set { Set(ref m_isAlarmArmed, value, IsAlarmArmedChanged); }
        }

        public bool IsLocked { get; set; }

        public bool IsRecordingIncident { get; set; }

        public bool IsContentCycling
        {
            get { return m_isContentCycling; }
            set
            {
                if (m_isContentCycling == value)
                    return;
                m_isContentCycling = value;
                IsContentCyclingChanged?.Invoke(this, EventArgs.Empty);
                OnModified();
            }
        }

        public bool IsSerializable { get { return true; } }

        /// <summary>Gets or sets the size the tile was last drawn at.</summary>
        public Size Size
        {
            get { return m_size; }
            set
            {
                if (m_size == value)
                    return;
                m_size = value;
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Gets or sets whether the tile follows the live end of its video.</summary>
        public bool IsTailing
        {
            get { return m_isTailing; }
            set { Set(ref m_isTailing, value, IsTailingChanged); }
        }

        /// <summary>Gets or sets whether the tile stands alone, outside of a page of tiles.</summary>
        public bool IsStandalone { get; set; }

        /// <summary>Gets the plug-in context the tile last applied.</summary>
        public ITilePluginContext Context { get; private set; }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Takes note of the context the tile applied to its plug-ins.</summary>
        public void Update(ITilePluginContext context)
        {
            Context = context;
        }

        /// <summary>Whether the tile may show the content: not while it is locked.</summary>
        public bool IsContentSupported(ITileContentGroup content)
        {
            return !IsLocked || content == null;
        }

        /// <summary>The value IsSelected may take; the state takes it as it is.</summary>
        public bool OnIsSelectedCoerceValue(bool baseValue)
        {
            return baseValue;
        }

        /// <summary>Ends an incident recording started in the tile.</summary>
        public void CompleteIncidentRecording()
        {
            IsRecordingIncident = false;
        }

        public void ClearTileState()
        {
            Content = null;
            m_history.Clear();
            PreviousContent = null;
            PreviousEventContent = null;
        }

        public void ReloadContent(ITileContentGroup content)
        {
            m_content = null;
            Content = content;
        }

        public void ResetHistory(ITileContentGroup content)
        {
            m_history.Clear();
            if (content != null)
                m_history.Add(content);
        }

        public void GotoNextContentInTileCycle()
        {
            Step(1);
        }

        public void GotoPrevContentInTileCycle()
        {
            Step(-1);
        }

        public void StopTileCycling()
        {
            IsContentCycling = false;
        }

        public void ToggleStartStopTileCycling()
        {
            IsContentCycling = !m_isContentCycling;
        }

        public ITileState Clone()
        {
            var clone = (TileState)MemberwiseClone();
            clone.CoerceContent = null;
            clone.ContentChanged = null;
            clone.CommandExecuted = null;
            clone.Modified = null;
            clone.IsSelectedChanged = null;
            clone.IsExpandedChanged = null;
            clone.IsTrackingChanged = null;
            clone.IsAlarmArmedChanged = null;
            clone.IsTailingChanged = null;
            clone.SizeChanged = null;
            clone.IsContentCyclingChanged = null;
            return clone;
        }

        /// <summary>Reports a command that ran in the tile.</summary>
        public void OnCommandExecuted(CommandExecutedEventArgs args)
        {
            CommandExecuted?.Invoke(this, args);
        }

        /// <summary>Tells the listeners that the tile follows (or no longer follows) the live end of its video.</summary>
        public void OnIsTailingChanged()
        {
            IsTailingChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Step(int step)
        {
            if (m_content == null || m_content.Contents.Count == 0)
                return;
            int index = m_content.Contents.IndexOf(m_content.Current);
            int count = m_content.Contents.Count;
            m_content.Current = m_content.Contents[((index < 0 ? 0 : index) + step + count) % count];
            OnModified();
        }

        private void OnModified()
        {
            Modified?.Invoke(this, new ModifiedEventArgs());
        }

        private void Set(ref bool field, bool value, EventHandler changed)
        {
            if (field == value)
                return;
            field = value;
            changed?.Invoke(this, EventArgs.Empty);
            OnModified();
        }
    }
}
