// Written from its callers in 048 (TileLayout): a property that remote clients (a CCTV keyboard, another workstation)
// read and set by id.
using System;

namespace Lantedor.Synergis.Windows.Data.Remoting
{
    /// <summary>Exposes a property to remote control under a fixed id.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class RemotePropertyAttribute : Attribute
    {
        public RemotePropertyAttribute(string id)
        {
            Id = new Guid(id);
        }

        public Guid Id { get; private set; }
    }
}
