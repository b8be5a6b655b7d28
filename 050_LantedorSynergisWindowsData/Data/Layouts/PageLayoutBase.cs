// The base of the workspace's pages, written from its subclass in 049 (ConfigurationPage).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Windows.Data.Layouts
{
    /// <summary>
    /// The state of a page that its layout saves: its name. A page keeps more in a nested subclass of this
    /// class, which the page creates and fills when it is saved.
    /// </summary>
    [DataContract(Name = "PageLayoutBaseSerializationData")]
    public class PageLayoutBaseSerializationData
    {
        [DataMember(Name = "Name")]
        public string Name
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A page of the workspace: it is initialized with the workspace, builds its view once, and handles the
    /// workspace commands it registered while it is the target of commands; its saved state is the subclasses' hook.
    /// </summary>
    public abstract class PageLayoutBase : DependencyObject, Lantedor.Workspace.IWorkspaceExtension, ICommandThunk, IDisposable
    {
        // Moved here from FieldLayout: 039's management pages show and hide the selector pane of any page layout.
        public static readonly DependencyProperty IsSelectorPaneVisibleProperty =
            DependencyProperty.Register("IsSelectorPaneVisible", typeof(bool), typeof(PageLayoutBase), new PropertyMetadata(true));

        public bool IsSelectorPaneVisible
        {
            get { return (bool)GetValue(IsSelectorPaneVisibleProperty); }
            set { SetValue(IsSelectorPaneVisibleProperty, value); }
        }

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(PageLayoutBase), new PropertyMetadata(string.Empty, null, OnPropertyNameCoerceValue));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(PageLayoutBase), new PropertyMetadata(false, OnPropertyIsActiveChanged));

        private readonly Dictionary<Guid, CommandHandler> m_commandHandlers = new Dictionary<Guid, CommandHandler>();

        private UIElement m_view;

        private bool m_isDisposed;

        /// <summary>Gets the workspace the page was initialized with, or null before initialization.</summary>
        public IWorkspace Workspace
        {
            get;
            private set;
        }

        /// <summary>Gets whether Initialize has completed.</summary>
        public bool IsInitialized
        {
            get;
            private set;
        }

        /// <summary>Gets or sets the page's name, as its tab shows it; renames go through OnNameCoerceValue.</summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>Gets or sets whether the page is the one shown in its monitor.</summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>Gets whether the user may rename the page.</summary>
        public virtual bool IsRenamable => true;

        /// <summary>Gets whether the page's state is saved with the monitor's layout.</summary>
        public virtual bool IsSerializable => false;

        /// <summary>True for a page the workspace may dispose when it is closed.</summary>
        public virtual bool IsDisposable => false;

        /// <summary>Called when the page is shown on the monitor.</summary>
        public virtual void OnActivated(Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor monitor)
        {
        }

        /// <summary>Gets the page's view, created on first use.</summary>
        public UIElement View
        {
            get
            {
                if (m_view == null)
                {
                    m_view = CreateView();
                }
                return m_view;
            }
        }

        /// <summary>Keeps the workspace and initializes the page; the page counts as initialized only afterwards.</summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as IWorkspace;
            Initialize();
            IsInitialized = true;
        }

        /// <summary>Applies the default resources and registers the page's command handlers.</summary>
        public virtual void Initialize()
        {
            ApplyDefaultResources();
            AddCommandHandlers();
        }

        /// <summary>Indicates whether the page may close; false when OnClosing vetoes it.</summary>
        public bool CanClose()
        {
            return !OnClosing();
        }

        /// <summary>Answers whether the command can run when the page registered a handler for it.</summary>
        public virtual void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            CommandHandler handler;
            if (command != null && m_commandHandlers.TryGetValue(command.Id, out handler) && handler.Evaluated != null)
            {
                handler.Evaluated(command, args);
            }
        }

        /// <summary>Runs the command when the page registered a handler for it.</summary>
        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            CommandHandler handler;
            if (command != null && m_commandHandlers.TryGetValue(command.Id, out handler) && handler.Executed != null)
            {
                handler.Executed(command, args);
            }
        }

        public void Dispose()
        {
            if (!m_isDisposed)
            {
                Dispose(true);
                m_isDisposed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>Whether the page was disposed (a subclass's Dispose(bool) returns at once when it was).</summary>
        protected bool IsDisposed
        {
            get { return m_isDisposed; }
        }

        /// <summary>Drops the command handlers; subclasses release their own resources and call the base.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_commandHandlers.Clear();
                m_view = null;
            }
        }

        /// <summary>Creates the page's view; called once.</summary>
        protected abstract UIElement CreateView();

        /// <summary>Registers the page's command handlers; called by Initialize.</summary>
        protected virtual void AddCommandHandlers()
        {
        }

        /// <summary>Handles the command while the page is the target of commands; a later handler replaces an earlier one.</summary>
        protected void AddCommandHandler(Guid commandId, Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluated, Action<IWorkspaceCommand, ExecuteCommandEventArgs> executed)
        {
            m_commandHandlers[commandId] = new CommandHandler(evaluated, executed);
        }

        /// <summary>Gives the page its default name (the class's DisplayName, else its type name) when it has none.</summary>
        protected virtual void ApplyDefaultResources()
        {
            if (string.IsNullOrEmpty(Name))
            {
                var displayName = (DisplayNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DisplayNameAttribute), true);
                Name = displayName != null && !string.IsNullOrEmpty(displayName.DisplayName) ? displayName.DisplayName : GetType().Name;
            }
        }

        /// <summary>The state the layout saves of the page (what [SerializationServiceSurrogate] names): its data class, filled.</summary>
        public virtual object SerializeSurrogate()
        {
            var data = new PageLayoutBaseSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <summary>Restores the page from the state the layout saved; returns the page.</summary>
        public virtual object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            ApplySerializationData(obj as PageLayoutBaseSerializationData);
            return this;
        }

        /// <summary>Restores the state the layout saved.</summary>
        protected virtual void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            if (data != null && !string.IsNullOrEmpty(data.Name))
            {
                Name = data.Name;
            }
        }

        /// <summary>Writes the state the layout saves.</summary>
        protected virtual void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            if (data != null)
            {
                data.Name = Name;
            }
        }

        /// <summary>Called when IsActive changes.</summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>Called before the page closes; true vetoes the closing.</summary>
        protected virtual bool OnClosing()
        {
            return false;
        }

        /// <summary>Gives the name the page takes when it is renamed to the proposed one.</summary>
        protected virtual string OnNameCoerceValue(string proposedName)
        {
            return proposedName;
        }

        private static object OnPropertyNameCoerceValue(DependencyObject d, object baseValue)
        {
            var page = d as PageLayoutBase;
            if (page != null)
            {
                return page.OnNameCoerceValue(baseValue as string);
            }
            return baseValue;
        }

        private static void OnPropertyIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as PageLayoutBase;
            if (page != null)
            {
                page.OnIsActiveChanged();
            }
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

        /// <summary>Creates the page's view now if it is not created yet (039's management pages do on activation).</summary>
        protected void EnsureViewIsCreated()
        {
            var view = View;
        }

        /// <summary>Gets or sets whether the page changed since it was saved (moved up from the field layout: 039's access-control page clears it too).</summary>
        public bool IsDirty { get; set; }
    }
}
