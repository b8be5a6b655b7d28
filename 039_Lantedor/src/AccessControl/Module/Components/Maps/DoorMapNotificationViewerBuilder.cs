using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Plugins;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using System;
using System.Windows.Media;

namespace Lantedor.AccessControl.Module.Components.Maps
{
    /// <summary>
    /// Represents a class that build a door map notification viewer.
    /// </summary>
    public sealed class DoorMapNotificationViewerBuilder : MapNotificationViewerBuilder
    {
        #region Properties

        /// <summary>
        /// Gets the name of the built component category.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Door map notification viewer";
            }
        }

        /// <summary>
        /// Gets the component builder's priority. This is used to determine which builder to use in case multiple plugins' target the same type or event.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Gets the unique identifier assoicated to this plugin.
        /// </summary>
        public override Guid UniqueId
        {
            get
            {
                // Fixed identity of this plugin; changing it registers it as a different plugin.
                return new Guid("{6E264052-6B61-462F-8683-61F616511A18}");
            }
        }
        #endregion

        #region MapNotificationViewerBuilder Methods

        /// <summary>
        /// Creates an instance of the map notification view.
        /// </summary>
        /// <param name="mapObjectView">The map object view.</param>
        /// <param name="mapHost">The associated map.</param>
        /// <returns>An instance of <see cref="IMapNotificationView"/>.</returns>
        public override IMapNotificationView CreateView(IMapObjectView mapObjectView, IMapHost mapHost)
        {
            var view = new DoorMapNotificationViewer();
            view.Initialize(Workspace, mapObjectView, mapHost);
            return view;
        }

        /// <summary>
        /// Returns true if the specified arguments are supported.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <returns>'True' is supported, otherwise 'false'.</returns>
        public override bool IsSupported(FieldsCollection fields)
        {
            // Incident and alarm events are refused so only plain door events produce this pop-up.
            if (fields == null)
            {
                return false;
            }

            if (fields.Contains("IncidentGuid"))
            {
                return false;
            }

            if (fields.Contains("AlarmGuid"))
            {
                return false;
            }

            // Events with no EventType are never supported.
            if (fields.Contains("EventType"))
            {
                var eventType = fields.GetValueOrDefault<EventType>("EventType");

                if (IsEventSupported(eventType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates an instance of the map event view.
        /// </summary>
        /// <param name="fields">The fields associated to the map event.</param>
        /// <returns>The map event view.</returns>
        public override MapEventItem CreateEventView(FieldsCollection fields)
        {
            // A missing CardholderGuid gives the default Guid; if no cardholder matches, the image
            // comes from the source entity's type instead.
            var entityGuid = fields.GetValueOrDefault<Guid>("CardholderGuid");
            var cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(entityGuid);

            ImageSource image = null;
            string cardholderName = null;

            if (cardholder is not null)
            {
                // A cardholder without a picture gets the generic cardholder image.
                image = cardholder.GetPicture() ?? Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Images.LargeImage.Cardholder);
                cardholderName = cardholder.Name;
            }
            else
            {
                // Fallback when there is no cardholder: the source entity's type icon is used and
                // Name stays null.
                var sourceEntityGuid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
                var sourceEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(sourceEntityGuid);

                if (sourceEntity != null)
                {
                    image = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(sourceEntity.Type.GetLargeImage());
                }
            }

            // Source keeps the source entity name even when Name holds the cardholder's name.
            return new MapEventItem(fields)
            {
                EntityId = fields.GetValueOrDefault<Guid>("SourceEntityGuid"),
                Name = cardholderName,
                Source = fields.GetValueOrDefault<string>("SourceEntityName"),
                EventType = fields.GetValueOrDefault<EventType>("EventType"),
                Timestamp = fields.GetValueOrDefault<DateTime>("EventTimestamp"),
                Color = fields.GetValueOrDefault<string>("EventColor"),
                Image = image,
            };
        }

        /// <summary>
        /// Returns true if the specified arguments are supported.
        /// </summary>
        /// <param name="eventType">The event type.</param>
        /// <returns>'True' is supported, otherwise 'false'.</returns>
        private bool IsEventSupported(EventType eventType)
        {
            // Only access granted and access denied events are shown by this builder.
            if (eventType == EventType.AccessDenied
                || eventType == EventType.AccessGranted)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
