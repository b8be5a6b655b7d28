/*
 * Declares a contract for presenting a tile content group: it exposes description and time text
 * plus context menu controls. It also offers a support check for a group and two refresh calls
 * that take a workspace, one of them with a list of event update data.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Synergis.Tiles.Plugins.Tiles.ContentInfoPresenters
{
    public interface IContentInfoPresenter
    {
        string Description { get; }

        string Time { get; }

        IList<Control> ContextMenuItems { get; }

        void Invalidate(IWorkspace workspace, ITileContentGroup contentGroup, IList<EventUpdateData> eventDataList);

        bool IsSupported(ITileContentGroup contentGroup);

        bool Update(IWorkspace workspace, ITileContentGroup contentGroup);
    }
}
