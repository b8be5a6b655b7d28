/*
 * Carries the id of one removed entity and keeps it serializable as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Archiver
{
    [DataContract]
    public class RemoveEntityEventArgs : EventArgs
    {
        [DataMember]
        public Guid RemovedEntity { get; private set; }

        public RemoveEntityEventArgs(Guid removedEntity)
        {
            RemovedEntity = removedEntity;
        }
    }
}
