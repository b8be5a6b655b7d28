// Written from its callers in 048 (TileLayout): a method that remote clients run by id.
using System;

namespace Lantedor.Synergis.Windows.Data.Remoting
{
    /// <summary>Exposes a method to remote control under a fixed id.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class RemoteCommandAttribute : Attribute
    {
        public RemoteCommandAttribute(string id)
        {
            Id = new Guid(id);
        }

        public Guid Id { get; private set; }
    }
}
