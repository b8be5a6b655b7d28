// Written from its callers in 054 (the temporary video permission dialog grants, for each camera, its encryption key
// stream over a range of time to the certificates chosen).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Media.Sharing.PermissionGranting
{
    public class PermissionGrantingParameters : IPermissionGrantingParameters
    {
        public PermissionGrantingParameters(IDatastoreProxy proxy, Guid cameraGuid, CameraStreams streams, IDateTimeRange range, IList<string> certificateThumbprints)
        {
            Proxy = proxy;
            EntityGuid = cameraGuid;
            Streams = streams;
            GrantingRange = range;
            CertificateThumbprints = certificateThumbprints;
        }

        public IDatastoreProxy Proxy { get; }
        public Guid EntityGuid { get; }
        public IDateTimeRange GrantingRange { get; }

        /// <summary>The camera's streams the permission is granted on.</summary>
        public CameraStreams Streams { get; }

        /// <summary>The certificates (by thumbprint) the permission is granted to.</summary>
        public IList<string> CertificateThumbprints { get; }
    }
}
