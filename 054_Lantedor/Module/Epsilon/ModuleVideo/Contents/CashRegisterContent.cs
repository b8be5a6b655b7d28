// Written from its caller in 054 (the video content builder builds the content of a cash register's event).
using System;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;

namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    /// <summary>
    /// The content of a cash register named by an event's fields: the register as an entity, titled by its name. The
    /// point of sale module that shows a register's transactions is not in the checkout.
    /// </summary>
    public class CashRegisterContent : EntityContent
    {
        private CashRegisterContent()
        {
        }

        private CashRegisterContent(FieldsCollection data)
            : base(data)
        {
            EntityGuid = data.GetValueOrDefault<Guid>(FieldKeys.CashRegisterGuid);
        }

        /// <summary>A group holding the content of the register the fields name.</summary>
        public static ITileContentGroup Build(Lantedor.Workspace.IWorkspace workspace, FieldsCollection data)
        {
            return TileContentGroup.Build(workspace, new CashRegisterContent(data));
        }

        protected override void DetermineTitle()
        {
            ExtractGenericTitle(FieldKeys.CashRegisterGuid);
        }
    }
}
