/*
 * Restricts a flat entity browser view to an optional set of entity guids.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.EntityBrowser.Providers
{
    public class EntityBrowserSpecificEntityFlatView : EntityBrowserFlatView
    {
        public List<Guid> IncludedEntities { get; set; }

        public override bool CanInsertEntity(IBOEntity entity)
        {
            if (!base.CanInsertEntity(entity))
            {
                return false;
            }
            // A null IncludedEntities means no extra restriction, so every entity the base view
            // accepts is inserted.
            return IncludedEntities == null || IncludedEntities.Contains(entity.EntityGuid);
        }
    }
}
