/*
 * Reports this client as the Media2 API, always claims streaming support, and loads the unit's
 * Media2 service capabilities into a caller-supplied holder.
 */
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest.Media2;
using UnitDriverBase;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media2Client
    {
        public MediaApiVersion ApiVersion { get { return MediaApiVersion.Media2; } }

        /// <summary>Media2 streams are RTSP streams by definition of the service.</summary>
        public bool StreamingSupported { get { return true; } }

        public IEnumerator<ITask> GetServiceCapabilities(RetrievedMediaCapabilities mediaCapabilities)
        {
            var responseMsg = new ResponseMsg();
            // A null result hands null to Read through the ?. operator; a fault is recorded only
            // in the local responseMsg.
            yield return m_mediaClient.GetServiceCapabilitiesCcr(new GetServiceCapabilities())
                .Choice(result => mediaCapabilities.Read(result?.Capabilities), exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
        }
    }
}
