// Written from its users in 054 (the tile, PTZ and camera widgets' buttons, each given its workspace commands).
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A button that runs workspace commands and is enabled while its command can run. Given one command, a click
    /// runs it; given a start and a stop command, pressing runs the first and releasing the second (PTZ moves);
    /// given a command and its "all tiles" form, a click with Ctrl held runs the second.
    /// </summary>
    public class WorkspaceCommandButton : Button, IDisposable
    {
        private Lantedor.Workspace.IWorkspace m_workspace;
        private Guid m_command;
        private Guid m_stopCommand;
        private Guid m_allCommand;
        private Guid m_allStopCommand;
        private bool m_isPressed;

        public Guid Command => m_command;

        /// <summary>A click runs the command.</summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace, Guid command)
        {
            Initialize(workspace, command, Guid.Empty, Guid.Empty, Guid.Empty);
        }

        /// <summary>Pressing runs the start command, releasing the stop command.</summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace, Guid startCommand, Guid stopCommand)
        {
            Initialize(workspace, startCommand, stopCommand, Guid.Empty, Guid.Empty);
        }

        /// <summary>A click runs the command, or its all-tiles form with Ctrl held.</summary>
        public void Initialize(Guid command, Guid allCommand, Lantedor.Workspace.IWorkspace workspace)
        {
            Initialize(workspace, command, Guid.Empty, allCommand, Guid.Empty);
        }

        /// <summary>Press and release, each with its all-tiles form with Ctrl held (push to talk).</summary>
        public void Initialize(Guid startCommand, Guid stopCommand, Guid allStartCommand, Guid allStopCommand, Lantedor.Workspace.IWorkspace workspace)
        {
            Initialize(workspace, startCommand, stopCommand, allStartCommand, allStopCommand);
        }

        private void Initialize(Lantedor.Workspace.IWorkspace workspace, Guid command, Guid stopCommand, Guid allCommand, Guid allStopCommand)
        {
            if (m_workspace != null && m_workspace.CommandManager != null)
                m_workspace.CommandManager.CommandInvalidated -= OnCommandInvalidated;
            m_workspace = workspace;
            m_command = command;
            m_stopCommand = stopCommand;
            m_allCommand = allCommand;
            m_allStopCommand = allStopCommand;
            if (m_workspace != null && m_workspace.CommandManager != null)
                m_workspace.CommandManager.CommandInvalidated += OnCommandInvalidated;
            Evaluate();
        }

        private bool IsAllTiles => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

        private void OnCommandInvalidated(object sender, CommandInvalidatedEventArgs e)
        {
            if (e.CommandId == m_command || e.CommandId == Guid.Empty)
                Dispatcher.BeginInvoke(new Action(Evaluate));
        }

        /// <summary>Enables the button while its command can run, evaluated as its click runs it: through the workspace
        /// (the registered commands, then the selected tile's content).</summary>
        public void Evaluate()
        {
            var manager = m_workspace?.CommandManager;
            IWorkspaceCommand command = manager != null && m_command != Guid.Empty ? manager[m_command] : null;
            if (command == null)
            {
                IsEnabled = false;
                return;
            }
            IsEnabled = manager.EvaluateCommand(m_command, null).CanExecute;
        }

        /// <summary>Re-evaluates the button's command (043's widgets call it when their area changes).</summary>
        public void Invalidate()
        {
            Evaluate();
        }

        /// <summary>Stops following the workspace's command invalidations.</summary>
        public void Dispose()
        {
            if (m_workspace != null && m_workspace.CommandManager != null)
                m_workspace.CommandManager.CommandInvalidated -= OnCommandInvalidated;
            m_workspace = null;
        }

        private void Run(Guid command)
        {
            if (command != Guid.Empty && m_workspace != null && m_workspace.CommandManager != null)
                m_workspace.CommandManager.ExecuteCommand(command);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (m_stopCommand != Guid.Empty && IsEnabled)
            {
                m_isPressed = true;
                Run(IsAllTiles && m_allCommand != Guid.Empty ? m_allCommand : m_command);
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            StopIfPressed();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            StopIfPressed();
        }

        private void StopIfPressed()
        {
            if (!m_isPressed)
                return;
            m_isPressed = false;
            Run(IsAllTiles && m_allStopCommand != Guid.Empty ? m_allStopCommand : m_stopCommand);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (m_stopCommand == Guid.Empty)
                Run(IsAllTiles && m_allCommand != Guid.Empty ? m_allCommand : m_command);
        }
    }
}
