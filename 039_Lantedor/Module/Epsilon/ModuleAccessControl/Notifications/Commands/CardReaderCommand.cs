using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands
{
    /// <summary>
    /// A task the card reader tray's popup offers for the credential just read (open the cardholder, check a visitor
    /// out, return the card, ...): its image and text, the entity it acts on, and whether and how it runs.
    /// </summary>
    public abstract class CardReaderCommand
    {
        protected CardReaderCommand(IWorkspace workspace, Guid entity)
        {
            Workspace = workspace;
            Entity = entity;
        }

        public IWorkspace Workspace { get; }

        /// <summary>The cardholder, visitor or credential the task acts on; empty when it acts on none.</summary>
        public Guid Entity { get; }

        public ImageSource ImageSource { get; protected set; }

        public string Text { get; protected set; }

        /// <summary>The workspace's page service, which opens the task pages the commands lead to; null when none is registered.</summary>
        protected IPageService PageService => Workspace?.Services?.Get<IPageService>();

        /// <summary>Whether the task may run; a task runs only where its command allows it.</summary>
        public virtual bool CanExecute()
        {
            return false;
        }

        public abstract void Execute();

        public override string ToString()
        {
            return Text;
        }
    }
}
