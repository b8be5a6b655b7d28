namespace Lantedor.Platform.Windows.Controls
{
    #region

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Lantedor.Workspace.Commands;

    #endregion

    /// <summary>
    /// A menu item that runs a workspace command (by id) with a parameter. It is enabled while the command can
    /// run, evaluated again each time the command manager invalidates the command. Written from its callers in 049
    /// (PageListItemContextMenu, EntityBrowserDefaultMenuProvider) and 048 (the tile's context menu).
    /// </summary>
    public class WorkspaceCommandMenuItem : MenuItem, IDisposable
    {
        #region Fields

        /// <summary>The id of the command run by the item.</summary>
        public static readonly DependencyProperty CommandIdProperty =
            DependencyProperty.Register("CommandId", typeof(Guid), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(Guid.Empty, OnCommandPropertyChanged));

        /// <summary>The parameter given to the command.</summary>
        public static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter", typeof(object), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnCommandPropertyChanged));

        /// <summary>What the command runs for (a tile's content), or null for what is selected.</summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(object), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnCommandPropertyChanged));

        private ICommandManager m_commandManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="WorkspaceCommandMenuItem"/>; it stays disabled until it is
        /// initialized with a workspace that has its command.
        /// </summary>
        public WorkspaceCommandMenuItem()
        {
            if (Application.Current != null)
            {
                Style = Application.Current.Resources[typeof(MenuItem)] as Style;
            }

            IsEnabled = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the id of the command run by the item.
        /// </summary>
        public Guid CommandId
        {
            get { return (Guid)GetValue(CommandIdProperty); }
            set { SetValue(CommandIdProperty, value); }
        }

        /// <summary>
        /// Gets/sets the parameter given to the command.
        /// </summary>
        public object Parameter
        {
            get { return GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        /// <summary>
        /// Gets/sets what the command runs for (a tile's content); null for what is selected.
        /// </summary>
        public object Context
        {
            get { return GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether the item shows the command's key gesture; while false the gesture text is hidden.
        /// </summary>
        public bool IsInputGestureTextDisplayed
        {
            get { return m_isInputGestureTextDisplayed; }
            set
            {
                m_isInputGestureTextDisplayed = value;
                if (!value)
                {
                    InputGestureText = string.Empty;
                }
            }
        }

        private bool m_isInputGestureTextDisplayed = true;

        /// <summary>
        /// Gets/sets who handles the command when the item runs it.
        /// </summary>
        public Lantedor.Workspace.Commands.CommandScope Scope { get; set; }

        #endregion

        #region Operations

        /// <summary>
        /// Initializes the item with the workspace whose commands it runs; a new workspace replaces the previous one.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            DetachCommandManager();
            m_commandManager = workspace != null ? workspace.CommandManager : null;
            if (m_commandManager != null)
            {
                m_commandManager.CommandInvalidated += OnCommandInvalidated;
            }

            UpdateFromCommand();
        }

        /// <summary>
        /// Initializes the item with the workspace and the id of the command it runs.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace, Guid commandId)
        {
            CommandId = commandId;
            Initialize(workspace);
        }

        /// <summary>
        /// Stops following the command manager.
        /// </summary>
        public void Dispose()
        {
            DetachCommandManager();
        }

        /// <summary>
        /// Runs the command when the item is clicked.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            IWorkspaceCommand command = GetCommand();
            if (command != null && Context != null)
            {
                command.Execute(new ExecuteCommandEventArgs(Parameter, Context));
            }
            else if (command != null)
            {
                m_commandManager.ExecuteCommand(command.Id, Parameter);
            }
        }

        #endregion

        #region Private operations

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as WorkspaceCommandMenuItem;
            if (item != null)
            {
                item.UpdateFromCommand();
            }
        }

        /// <summary>
        /// An invalidation of this command, for any parameter or for this item's, evaluates it again on the item's thread.
        /// </summary>
        private void OnCommandInvalidated(object sender, CommandInvalidatedEventArgs e)
        {
            if (e.CommandId != CommandId || (e.Parameter != null && !Equals(e.Parameter, Parameter)))
            {
                return;
            }

            if (Dispatcher.CheckAccess())
            {
                UpdateFromCommand();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(UpdateFromCommand));
            }
        }

        private IWorkspaceCommand GetCommand()
        {
            if (m_commandManager == null || CommandId == Guid.Empty)
            {
                return null;
            }

            return m_commandManager[CommandId];
        }

        /// <summary>
        /// Takes the command's name and icon where the item has none, and enables the item while the command can run.
        /// </summary>
        private void UpdateFromCommand()
        {
            IWorkspaceCommand command = GetCommand();
            if (command == null)
            {
                IsEnabled = false;
                return;
            }

            if (Header == null)
            {
                Header = command.Name;
            }

            if (Icon == null && command.Icon != null)
            {
                Icon = new Image { Source = command.Icon, Stretch = Stretch.Uniform, MaxHeight = 16, MaxWidth = 16 };
            }

            var args = new EvaluateCommandEventArgs(Parameter);
            command.Evaluate(args);
            IsEnabled = args.CanExecute;
        }

        private void DetachCommandManager()
        {
            if (m_commandManager != null)
            {
                m_commandManager.CommandInvalidated -= OnCommandInvalidated;
                m_commandManager = null;
            }
        }

        #endregion
    }
}
