// Written from its callers in 048 and the contents of 039 and 054 that derive from it.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// The base of a tile content: its title and icon, the commands it registered handlers for, and the state a
    /// layout saves of it. A dependency object, so that contents hold their state in dependency properties.
    /// </summary>
    public abstract class TileContent : DependencyObject, ITileContent, IContent, ICloneable
    {
        private readonly Dictionary<Guid, CommandHandler> m_commandHandlers = new Dictionary<Guid, CommandHandler>();

        /// <summary>The workspace the content was initialized with, as the contents use it (its Directory connection and privileges).</summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The Directory connection of the workspace, once initialized (054's sequential playback reads the incident through it).</summary>
        protected Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get { return (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy; }
        }

        public string Title { get; set; }

        public string FullPathTitle { get; set; }

        public System.Windows.Media.ImageSource ImageSource { get; set; }

        public int? LogicalId { get; set; }

        /// <summary>Gets the group the content belongs to (the group of an unpacked tile), or null.</summary>
        public ITileContentGroup ParentGroup { get; private set; }

        /// <summary>False when the content no longer shows anything (its entity is gone).</summary>
        public virtual bool IsValid
        {
            get { return true; }
        }

        /// <summary>True for a content that shows what happens now (live video, a monitor); false until the content says so.</summary>
        public virtual bool IsOnlineContent { get; protected set; }

        /// <summary>True when a layout saves the content (SerializeSurrogate).</summary>
        public virtual bool IsSerializable
        {
            get { return false; }
        }

        /// <summary>Takes the workspace, then initializes the content (its handlers, title and image).</summary>
        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
            Initialize();
            DetermineTitle();
            DetermineImage();
        }

        public virtual void UpdateParentGroup(ITileContentGroup group)
        {
            ParentGroup = group;
        }

        /// <summary>A content of the same type, given this one's state by CloneCore.</summary>
        public virtual ITileContent Clone()
        {
            var clone = (TileContent)Activator.CreateInstance(GetType(), true);
            CloneCore(clone);
            return clone;
        }

        object ICloneable.Clone() => Clone();

        /// <summary>Applies a value of the property given that a remote context sent; false when the content has no such property.</summary>
        public virtual bool ApplyRemoteValueOverride(Guid propertyId, object value) => false;

        /// <summary>The drill-downs the content offers; none by default.</summary>
        public virtual System.Collections.Generic.List<Lantedor.Epsilon.Common.Interfaces.Reporting.DrillDownDescriptor> ExtractDrillDowns()
            => new System.Collections.Generic.List<Lantedor.Epsilon.Common.Interfaces.Reporting.DrillDownDescriptor>();

        /// <summary>Finishes the setup of a content queued in a sequence.</summary>
        public virtual void SetupSequencing()
        {
        }

        public virtual ICollection<PrefetchQueryData> Prefetch()
        {
            return new List<PrefetchQueryData>();
        }

        /// <summary>Answers whether the command can run when the content registered a handler for it.</summary>
        public virtual void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            CommandHandler handler;
            if (command != null && m_commandHandlers.TryGetValue(command.Id, out handler) && handler.Evaluated != null)
            {
                handler.Evaluated(command, args);
            }
        }

        /// <summary>Runs the command when the content registered a handler for it.</summary>
        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            CommandHandler handler;
            if (command != null && m_commandHandlers.TryGetValue(command.Id, out handler) && handler.Executed != null)
            {
                handler.Executed(command, args);
            }
        }

        /// <summary>The state a layout saves of the content: its data class, filled.</summary>
        public virtual object SerializeSurrogate()
        {
            var data = new ContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <summary>Restores the content from the state a layout saved; returns the content.</summary>
        public virtual object DeserializeSurrogate(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, object obj)
        {
            ApplySerializationData(obj as ContentSerializationData);
            return this;
        }

        /// <summary>The state a drag and drop carries of the content.</summary>
        public virtual object SerializeDragDropSurrogate()
        {
            var data = new ContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        /// <summary>Registers the content's command handlers and sets up its state; called by Initialize.</summary>
        protected virtual void Initialize()
        {
            AddCommandHandlers();
        }

        /// <summary>Registers the content's command handlers.</summary>
        protected virtual void AddCommandHandlers()
        {
        }

        /// <summary>Handles the command while the content is the target of commands; a later handler replaces an earlier one.</summary>
        protected void AddCommandHandler(Guid commandId, Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluated, Action<IWorkspaceCommand, ExecuteCommandEventArgs> executed)
        {
            m_commandHandlers[commandId] = new CommandHandler(evaluated, executed);
        }

        /// <summary>Gives the clone this content's state.</summary>
        protected virtual void CloneCore(IContent clone)
        {
            var content = clone as TileContent;
            if (content != null)
            {
                content.Title = Title;
                content.FullPathTitle = FullPathTitle;
                content.ImageSource = ImageSource;
                content.LogicalId = LogicalId;
            }
        }

        /// <summary>Sets the title from what the content shows.</summary>
        protected virtual void DetermineTitle()
        {
        }

        /// <summary>Sets the image from what the content shows.</summary>
        protected virtual void DetermineImage()
        {
        }

        /// <summary>Writes the state a layout saves.</summary>
        protected virtual void FillSerializationData(ContentSerializationData data)
        {
        }

        /// <summary>Restores the state a layout saved.</summary>
        protected virtual void ApplySerializationData(ContentSerializationData data)
        {
        }

        /// <summary>Writes the state a drag and drop carries.</summary>
        protected virtual void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
        }

        /// <summary>Restores the state a drag and drop carried.</summary>
        protected virtual void ApplyDragDropSerializationData(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ContentSerializationDragDropData data)
        {
        }

        private sealed class CommandHandler
        {
            public CommandHandler(Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluated, Action<IWorkspaceCommand, ExecuteCommandEventArgs> executed)
            {
                Evaluated = evaluated;
                Executed = executed;
            }

            public Action<IWorkspaceCommand, EvaluateCommandEventArgs> Evaluated { get; private set; }

            public Action<IWorkspaceCommand, ExecuteCommandEventArgs> Executed { get; private set; }
        }

        /// <summary>The value of the content's field of this name; a content that keeps no fields by name (all but the video
        /// content) has none.</summary>
        public virtual object this[string name] => null;

        /// <summary>True when the content holds a field of this name; see the indexer.</summary>
        public virtual bool Contains(string name) => false;
    }
}
