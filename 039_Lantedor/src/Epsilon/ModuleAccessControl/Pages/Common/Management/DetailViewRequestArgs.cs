/*
 * Event data for a detail-view request, naming one entity and optionally a list of entities. The
 * first two constructors start with an empty list; the third stores the caller's list as given.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management
{
    public class DetailViewRequestArgs : EventArgs
    {
        public Guid Entity { get; set; }
        public List<Guid> Entities { get; set; }

        public DetailViewRequestArgs() : this(Guid.Empty)
        {
        }

        public DetailViewRequestArgs(Guid entity)
        {
            Entity = entity;
            Entities = new List<Guid>();
        }

        public DetailViewRequestArgs(Guid entity, List<Guid> entities)
        {
            Entity = entity;
            Entities = entities;
        }
    }
}
