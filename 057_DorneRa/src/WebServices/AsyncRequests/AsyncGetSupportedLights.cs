/*
 * Finds which light types a device supports and returns them as ELightType flags. DoRequestAsync
 * asks the entry service for its service list, finds the service with the light namespace, fetches
 * its light information and maps it to flags. Each web call wraps the binding's Begin/End pair
 * with Task.Factory.FromAsync. Cancelling the token disposes the bindings, and once cancellation
 * is requested, skipped steps and failures yield null, which leaves the result at
 * E_AXIS_LIGHT_TYPE_NONE.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorneRa.WebServices.Generated.EntryService;
using DorneRa.WebServices.Generated.LightService;

namespace DorneRa.WebServices.AsyncRequests
{
    internal class AsyncGetSupportedLights : AbstractBaseAsyncRequest
    {
        private const string AxisLightTargetNameSpace = "http://www.axis.com/vapix/ws/light";
        private readonly CancellationToken m_cancellationToken;
        private EntryBinding m_entryBinding;
        private CommonBinding m_commonBinding;

        public AsyncGetSupportedLights(IRequestContext requestContext, CancellationToken token)
            : base(requestContext)
        {
            m_cancellationToken = token;
            // Cancelling runs Dispose and releases any bindings created so far; a token that is
            // already cancelled runs it at once.
            m_cancellationToken.Register(Dispose);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_entryBinding?.Dispose();
                m_commonBinding?.Dispose();
            }
        }

        public async Task<SharedConstants.ELightType> DoRequestAsync()
        {
            // The result stays at this value when cancelled, when no light service is listed, or
            // when no IR light is reported.
            SharedConstants.ELightType supportedLights = SharedConstants.ELightType.E_AXIS_LIGHT_TYPE_NONE;

            if (!m_cancellationToken.IsCancellationRequested)
            {
                Service[] services = await GetServices();

                // A null service list after cancellation leaves lightService null, so the second
                // call is skipped.
                var lightService = services?.FirstOrDefault(x => x.Namespace == AxisLightTargetNameSpace);
                if (lightService != null)
                {
                    var lightInformations = await GetLightsInformation(lightService);
                    supportedLights = GetLightTypes(lightInformations);
                }
            }

            return supportedLights;
        }

        private async Task<Service[]> GetServices()
        {
            if (m_cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            m_entryBinding = new EntryBinding
            {
                Credentials = m_credentials,
                Url = m_url
            };

            try
            {
                // Exceptions are swallowed only while cancellation is requested; otherwise they
                // reach the caller of DoRequestAsync.
                return await Task.Factory.FromAsync(m_entryBinding.BeginGetServices(false, null, null),
                    m_entryBinding.EndGetServices);
            }
            catch (System.Exception) when (m_cancellationToken.IsCancellationRequested)
            {
                return null;
            }
        }

        private async Task<LightInformation[]> GetLightsInformation(Service entryService)
        {
            if (m_cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            m_commonBinding = new CommonBinding
            {
                Credentials = m_credentials,
                Url = entryService.XAddr
            };

            try
            {
                // Same pattern as GetServices: an error during cancellation gives null, and any
                // other error propagates.
                return await Task.Factory.FromAsync(m_commonBinding.BeginGetLightInformation(null, null),
                    m_commonBinding.EndGetLightInformation);
            }
            catch (System.Exception) when (m_cancellationToken.IsCancellationRequested)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a flag set; only an entry whose LightType is exactly "IR" (case-sensitive) adds
        /// E_AXIS_LIGHT_TYPE_IR, and null entries are skipped.
        /// </summary>
        private SharedConstants.ELightType GetLightTypes(LightInformation[] lightInformations)
        {
            SharedConstants.ELightType supportedLights = SharedConstants.ELightType.E_AXIS_LIGHT_TYPE_NONE;

            if (lightInformations != null)
            {
                if (lightInformations.Any(le => le?.LightType == "IR"))
                {
                    supportedLights |= SharedConstants.ELightType.E_AXIS_LIGHT_TYPE_IR;
                }
            }

            return supportedLights;
        }
    }
}
