// The contextual action contracts, written from their callers in 049 (ContextualActions/*, the entity browser menu).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.SystemStatus.Providers;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Shape = Lantedor.Sentinel.Common.Enumerations.Images.Shape;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    /// <summary>Where a contextual action is asked for: a tile, the entity browser, a configuration page, ...</summary>
    public interface IContextualActionContext
    {
        /// <summary>Gets the id of the kind of context; actions list the ids they support.</summary>
        Guid Id { get; }

        /// <summary>Gets the element the menu is shown for.</summary>
        UIElement Target { get; }
    }

    /// <summary>An action offered in the context menus of the workspace.</summary>
    public interface IContextualAction : ICloneable
    {
        /// <summary>Gets the unique identifier of the action.</summary>
        Guid Id { get; }

        /// <summary>Gets the ids of the contexts the action supports.</summary>
        IList<Guid> SupportedContexts { get; }

        /// <summary>Gets the group that owns the action, or Guid.Empty.</summary>
        Guid Group { get; }

        /// <summary>Gets the action icon.</summary>
        ImageSource Icon { get; }

        /// <summary>Gets the shape drawn for the action when pictures are not used.</summary>
        Shape Shape { get; }

        /// <summary>Gets the name of the action.</summary>
        string Name { get; }

        /// <summary>Gets the priority (menu order) of the action.</summary>
        int Priority { get; }

        /// <summary>Initializes the action with the workspace it runs in.</summary>
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);

        /// <summary>Builds the menu item that runs the action in the given context.</summary>
        MenuItem BuildMenuItem(IContextualActionContext context);

        /// <summary>Indicates whether the action can run in the given context.</summary>
        bool CanExecute(IContextualActionContext context);

        /// <summary>Runs the action; true when it has been completely executed.</summary>
        bool Execute(IContextualActionContext context);

        /// <summary>Clones the action.</summary>
        new IContextualAction Clone();
    }

    /// <summary>A group of contextual actions, shown as a sub-menu.</summary>
    public interface IContextualActionGroup
    {
        /// <summary>Gets the unique identifier of the group; actions name it in their attribute.</summary>
        Guid Id { get; }

        /// <summary>Gets the actions of the group.</summary>
        IList<IContextualAction> Actions { get; }

        /// <summary>Gets the group icon.</summary>
        ImageSource Icon { get; }

        /// <summary>Gets the name of the group.</summary>
        string Name { get; }

        /// <summary>Gets the priority (menu order) of the group.</summary>
        int Priority { get; }

        /// <summary>Initializes the group with the workspace it runs in.</summary>
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);

        /// <summary>Builds the sub-menu item of the group.</summary>
        MenuItem BuildMenuItem(IContextualActionContext context);
    }

    /// <summary>The context of a configuration page (the configuration task).</summary>
    public interface IConfigurationContextualActionContext : IContextualActionContext
    {
        /// <summary>Gets the configuration page the action is run from.</summary>
        Lantedor.Synergis.Common.Interfaces.Pages.IConfigurationPage Page { get; }

        /// <summary>Gets the entities selected in the page.</summary>
        IList<Guid> SelectedEntities { get; }
    }

    /// <summary>The context of the add entity page.</summary>
    public interface IAddEntityContextualActionContext : IContextualActionContext
    {
        /// <summary>Gets the entities selected in the page.</summary>
        IList<Guid> SelectedEntities { get; }
    }

    /// <summary>The context of an entity browser.</summary>
    public interface IEntityBrowserContextualActionContext : IContextualActionContext
    {
        /// <summary>Gets the entities selected in the browser.</summary>
        IList<Guid> SelectedEntities { get; }
    }

    /// <summary>The context of a tile.</summary>
    public interface ITileContextualActionContext : IContextualActionContext
    {
        /// <summary>Gets the state of the tile: what it shows.</summary>
        ITileState State { get; }
    }

    /// <summary>The context of the system status page.</summary>
    public interface ISystemStatusContextualActionContext : IContextualActionContext
    {
        /// <summary>Gets the provider of the rows shown, or null.</summary>
        ISystemStatusProvider Provider { get; }

        /// <summary>Gets the entities selected in the page.</summary>
        IList<Guid> SelectedEntities { get; }
    }

    /// <summary>An action of the system status page.</summary>
    public interface ISystemStatusContextualAction : IContextualAction
    {
    }
}

namespace Lantedor.Platform.Interfaces.SystemStatus.Providers
{
    /// <summary>Provides the rows of one kind of entity to the system status page; actions tell providers apart by type.</summary>
    public interface ISystemStatusProvider
    {
        /// <summary>The user whose rights the page's rows and actions are read with; empty for the logged-on user.</summary>
        System.Guid UserToImpersonate { get; }
    }
}

namespace Lantedor.Platform.Interfaces.Services
{
    using Lantedor.Platform.Interfaces.ContextualActions;

    /// <summary>The workspace service that gathers the contextual actions of every module.</summary>
    public interface IContextualActionsService
    {
        /// <summary>Builds the menu items of the actions (and groups) that support the context.</summary>
        IList<MenuItem> BuildMenuItems(IContextualActionContext context);

        /// <summary>Builds the menu items of the actions whose priority lies between the bounds (both included).</summary>
        IList<MenuItem> BuildMenuItems(IContextualActionContext context, int minimumPriority, int maximumPriority);
    }
}

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>Something the workspace can display in a tile (built from an entity by ITileContentBuilderService).</summary>
    public interface IContent
    {
        /// <summary>The entities the content will need, to load ahead; null when it needs none.</summary>
        System.Collections.Generic.ICollection<Lantedor.Epsilon.Common.Interfaces.Pages.PrefetchQueryData> Prefetch();

        /// <summary>Takes the workspace the content is shown in (054's analog monitor content builder).</summary>
        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        /// <summary>The value of the content's field of this name (054's camera widget reads a video's archive source so), or null.</summary>
        object this[string name] { get; }

        /// <summary>True when the content holds a field of this name (039's asset viewer and door widget look for their entity's).</summary>
        bool Contains(string name);
    }
}

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    using Lantedor.Synergis.Common.Interfaces.Contents;

    /// <summary>Builds the tile content that displays an entity.</summary>
    public interface ITileContentBuilderService
    {
        /// <summary>The content for the entity, or null when it cannot be displayed.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(Guid entityGuid);

        /// <summary>The content of the given type for the fields (of an event), or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields, ContentTypes type);

        /// <summary>The content for the fields of an event, of the type the event calls for, or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields);

        /// <summary>The content a text describes (an entity's id or a content's XML), or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(string content);

        /// <summary>The contents shown with an event's content for another entity of the event (an area's cameras), or null.</summary>
        System.Collections.Generic.IList<Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent> BuildSubContents(Guid source, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields);

        /// <summary>The content of the given type for the entity (054's analog monitor and tailing contents), or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(Guid entityGuid, ContentTypes type);

        /// <summary>The content for any input a content builder takes (054's vault: a video file by its path), or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(object input);

        /// <summary>The content of the given type for the entity (054's matrix commands: a camera or a sequence), or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup Build(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity entity, ContentTypes type);

        /// <summary>What a drag of the entity from the source element carries (its content, for a tile to show), or null when it cannot be shown.</summary>
        object BuildDraggableObject(Guid entityGuid, object source);

        /// <summary>What a drag of the entity from the source element carries, its content of the given type, or null.</summary>
        object BuildDraggableObject(Guid entityGuid, object source, ContentTypes type);

        /// <summary>The contents shown with a content group for another entity (a door's cameras), built for the parent; current is the one to show first (039's door and access-control contents), or null.</summary>
        System.Collections.Generic.IList<Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent> BuildSubContents(Guid source, Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup parent, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields, out Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent current);
    }
}
