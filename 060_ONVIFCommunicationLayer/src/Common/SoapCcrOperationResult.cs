using System;
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// A failed operation as the Ver11 media client posts it: the exception (a SOAP fault as a
    /// <see cref="SoapFaultException"/>), with the operation and the endpoint it was sent to.
    /// </summary>
    public class SoapCcrOperationResult : Exception
    {
        public SoapCcrOperationResult(Exception exception, string operation, string endpointUri)
            : base(operation + " at " + endpointUri + ": " + exception.Message, exception)
        {
            Operation = operation;
            EndpointUri = endpointUri;
        }

        public string Operation { get; private set; }

        public string EndpointUri { get; private set; }

        /// <summary>The fault a reply carried (its XML), as a result.</summary>
        public static SoapCcrOperationResult CreateSoapFault(string soapFaultXml, string operation, string endpointUri)
        {
            return new SoapCcrOperationResult(new SoapFaultException(SoapFault.ParseXml(soapFaultXml)), operation, endpointUri);
        }
    }
}
