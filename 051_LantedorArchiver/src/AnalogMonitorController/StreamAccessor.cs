// The accessor of one stream context (StreamCoordinator owns it): it holds the setup request
// the context's stream was set up with until the stream is torn down. Written from its callers.
using System;
using Lantedor.Archiver.AnalogMonitorController.Interface;
using Lantedor.Memory;

namespace Lantedor.Archiver.AnalogMonitorController.AnalogMonitor
{
    public class StreamAccessor : IDisposable
    {
        private readonly IBufferPool m_bufferPool;

        public StreamAccessor(string name, IBufferPool bufferPool)
        {
            Name = name;
            m_bufferPool = bufferPool;
        }

        public string Name { get; }
        public ISetupRequest Request { get; private set; }
        public bool IsPlaying => Request != null;

        public void Setup(ISetupRequest request)
        {
            Request = request;
        }

        /// <summary>Ends the stream; the request is disposed unless it is kept for a new setup.</summary>
        public void Teardown(bool keepRequest)
        {
            var request = Request;
            Request = null;
            if (!keepRequest)
            {
                request?.Dispose();
            }
        }

        public void Dispose()
        {
            Teardown(false);
        }
    }
}
