// Written from its implementers (039's door and people-count viewers) and caller
// (NotificationBubbleHost): the content of a notification bubble on a map.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapNotificationView
    {
        Visibility Visibility { get; set; }

        /// <summary>Whether the bubble closes by itself.</summary>
        bool AutoHide { get; }

        bool IsAlarmNotification { get; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace, IMapObjectView view, IMapHost mapHost);

        /// <summary>Shows an event's fields.</summary>
        void Update(FieldsCollection content, IMapObjectView view);

        /// <summary>Shows the state of an entity.</summary>
        void Update(Guid id);

        void Cleanup();
    }
}
