/*
 * A COM-visible record of which unit and entity a request concerns, a message id and how to
 * connect; the proxy copies it at the start of each request.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DorneRa
{
    [ComVisible(true)]
    [Guid("c656d60d-3abf-43c1-b898-0ee58e70a4f6")]
    [ClassInterface(ClassInterfaceType.None)]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class RequestContext : IRequestContext
    {
        public Guid UnitGuid { get; set; }
        public Guid EntityGuid { get; set; }
        public UInt16 MessageId { get; set; }
        public IConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// Leaves an empty context with Guid.Empty ids and no connection details.
        /// </summary>
        public RequestContext()
        {
            UnitGuid = Guid.Empty;
            EntityGuid = Guid.Empty;
            MessageId = 0;
            ConnectionInfo = null;
        }

        /// <summary>
        /// Takes a full copy. The Guids are rebuilt from their bytes, giving equal values, and
        /// ConnectionInfo is copied into a new object, or left null when other has none, so the
        /// copy shares nothing mutable with other.
        /// </summary>
        public RequestContext(IRequestContext other)
        {
            UnitGuid = new Guid(other.UnitGuid.ToByteArray());
            EntityGuid = new Guid(other.EntityGuid.ToByteArray());
            MessageId = other.MessageId;
            ConnectionInfo = other.ConnectionInfo == null ? null : new ConnectionInfo(other.ConnectionInfo);
        }
    }
}
