/*
 * Immutable event arguments carrying a panel's old and new unique ids and a class Guid, each
 * stored exactly as passed to the constructor.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A panel's unique id changed.</summary>
    public class UniqueIdChangedEventArgs : EventArgs
    {
        public UniqueIdChangedEventArgs(string oldId, string newId, Guid classGuid)
        {
            OldId = oldId;
            NewId = newId;
            ClassGuid = classGuid;
        }

        public string OldId { get; private set; }
        public string NewId { get; private set; }
        public Guid ClassGuid { get; private set; }
    }
}
