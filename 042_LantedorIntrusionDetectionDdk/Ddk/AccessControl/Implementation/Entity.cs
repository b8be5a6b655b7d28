using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Lantedor.Sentinel.DSProxy.BO;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>
    /// Base of the kit's access-control entities: a directory business object seen through the entity manager
    /// that retrieved it.
    /// </summary>
    internal abstract class Entity<TPayload> : IEntity where TPayload : TBOEntity
    {
        protected Entity(TPayload payload, EntityManager manager, Type type)
        {
            Payload = payload;
            Manager = manager;
            Type = type;
        }

        protected TPayload Payload { get; private set; }
        protected EntityManager Manager { get; private set; }

        public Guid EntityGuid => Payload.EntityGuid;
        public string Name => Payload.Name;

        /// <summary>The kit interface of the entity (ICardholder, ...), by which the manager finds its logic.</summary>
        public Type Type { get; private set; }

        public ImageSource Icon => Manager.GetIcon(EntityGuid);
        public AccessControlEntityType AccessControlEntityType => Payload.Type.ToAccessControlEntityType();

        public bool BeginEdit()
        {
            Payload.BeginEdit();
            return true;
        }

        public bool EndEdit()
        {
            Payload.EndEdit();
            return true;
        }

        protected static ReadOnlyCollection<Guid> ReadOnly(IEnumerable<Guid> guids)
        {
            return new ReadOnlyCollection<Guid>(guids.ToList());
        }

        protected static void AddOnce(ICollection<Guid> guids, Guid guid)
        {
            if (!guids.Contains(guid))
                guids.Add(guid);
        }
    }
}
