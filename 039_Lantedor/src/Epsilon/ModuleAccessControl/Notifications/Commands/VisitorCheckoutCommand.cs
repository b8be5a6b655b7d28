/*
 * A card-reader command that checks out the visitor whose GUID is given at construction by
 * deleting the visitor entity. CanExecute needs the CheckOutVisitors privilege on that entity and
 * a loaded visitor that is both deletable and marked as imported from an external system. Execute
 * checks again, asks for confirmation with the visitor's name, and only then removes the entity
 * and saves.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands
{
    using System;

    using CommonImages = Lantedor.Sentinel.Common.Enumerations.Images;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Windows.Controls;

    public class VisitorCheckoutCommand : CardReaderCommand
    {
        public VisitorCheckoutCommand(IWorkspace workspace, Guid cardholderGuid)
            : base(workspace, cardholderGuid)
        {
            ImageSource = ImageProvider.GetImageSource(CommonImages.SmallImage.TbIconVisitorCheckOut);
            Text = "Check-out visitor";
        }

        public override bool CanExecute()
        {
            // The privilege is checked against this visitor's entity, and the entity is loaded
            // only when that check passes.
            var canExecute = this.Workspace.Privileges.HasPrivilege(Entity, Privilege.CheckOutVisitors);
            if (canExecute)
            {
                var visitor = this.Workspace.Proxy.EntityManager.GetEntity<IBOVisitor>(Entity);
                canExecute = visitor != null && visitor.IsDeletable && visitor.IsImportedFromExternalSystem;
            }

            return canExecute;
        }

        public override void Execute()
        {
            if (!CanExecute())
            {
                return;
            }

            var visitor = this.Workspace.Proxy.EntityManager.GetEntity<IBOVisitor>(Entity);
            // The visitor is loaded again after CanExecute, and Execute returns quietly if it is
            // no longer found.
            if (visitor == null)
            {
                return;
            }

            var result = EmoMessageBox.Show(
                string.Format(TLanguage.GetString(4783), visitor.Name),
                string.Empty,
                TLanguage.GetString(4126),
                TLanguage.GetString(18),
                EmoMessageBoxImage.Question);
            // Only a result whose Input is 0 removes the visitor; any other answer leaves it
            // unchanged.
            if (result.Input == 0)
            {
                this.Workspace.Proxy.EntityManager.RemoveEntity(Entity);
                // The removal is kept only once SafeUpdateDS writes it to the data store.
                this.Workspace.Proxy.EntityManager.SafeUpdateDS();
            }
        }
    }
}
