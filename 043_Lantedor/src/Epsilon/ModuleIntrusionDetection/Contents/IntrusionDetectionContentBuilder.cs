/*
 * Builds intrusion tile content from a fields collection, as an extension of the content builder
 * base. Build resolves the area guid from "IntrusionAreaGuid", else "SourceEntityGuid", and checks
 * through the proxy that the area entity exists. It then builds either the plain area content or
 * the event content, chosen by the EventType field.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.IntrusionDetection.Module.Contents;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Common.Interfaces.Cameras.ExportWizard;
using Lantedor.Sentinel.Common.Enumerations;
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.PluginManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Contents
{
    public sealed class IntrusionDetectionContentBuilder : ContentBuilderExtensionBase
    {
        /// <summary>
        /// The content type that this builder produces.
        /// </summary>
        public override ContentTypes ContentTypes => ContentTypes.Intrusion;

        public override int Priority => 40;

        protected override ITileContentGroup Build(FieldsCollection data)
        {
            ITileContentGroup retVal = null;
            // EventType is read up front; it only chooses which content class is built below.
            EventType eventType = data.GetValueOrDefault<EventType>("EventType");

            var intrusionAreaID = data.GetValueOrDefault<Guid>("IntrusionAreaGuid");
            if (intrusionAreaID == Guid.Empty)
            {
                intrusionAreaID = data.GetValueOrDefault<Guid>("SourceEntityGuid");
            }

            // If there is no guid under either key, or no entity for it, nothing is built and null
            // is returned.
            if (intrusionAreaID != Guid.Empty)
            {
                IBOIntrusionArea intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaID);
                if (intrusionArea != null)
                {

                    // EventType.None means a plain area tile; any real event type gets the
                    // event-specific content. Both fall back to "SourceEntityGuid" the same way
                    // as above.
                    if (eventType == EventType.None)
                    {
                        // Create the content holder
                        retVal = IntrusionAreaContent.Build(Workspace, data);
                    }
                    else
                    {
                        // Create the content holder
                        retVal = IntrusionAreaContentEvent.Build(Workspace, data);
                    }
                }
            }


            // Null means this builder produced no content. IntrusionAreaContent.Build looks the
            // entity up again and can also return null.
            return retVal;
        }
    }
}
