/*
 * Switches a device's infrared light on, off or into day-night synchronization through a chain of
 * SOAP calls. DoRequestAsync drives the sequence: the entry binding lists the device's services,
 * the service whose namespace matches the light namespace supplies the URL for the common binding,
 * that binding returns the light list, and SetLight sends the change through the day-night
 * binding. Each stage checks the shared cancellation token first and then returns null or stops.
 * Cancelling the token also disposes whichever of the three bindings exist at that moment.
 */
namespace DorneRa.WebServices.AsyncRequests
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Generated.EntryService;
    using Generated.LightService;

    internal class AsyncSetLight : AbstractBaseAsyncRequest
    {
        /// <summary>
        /// Compared against ELightState, so 0 means on, 1 off and 2 sync; any other value leaves
        /// the light unchanged.
        /// </summary>
        private readonly int m_newState;
        /// <summary>
        /// Must equal the IR flag value 1 for any light to be touched; other values filter out
        /// every light in SetLight.
        /// </summary>
        private readonly int m_lightType;
        private CancellationToken m_cancellationToken;

        /// <summary>
        /// The bindings are kept in fields so that Dispose can release whichever ones were created
        /// before cancellation.
        /// </summary>
        private EntryBinding m_entryBinding;
        // Generic for all Axis light SOAP service - powered to turn on/off generic light like START button.
        private CommonBinding m_commonBinding;
        // Infrared specific light. More setting related to day-night mode (enable synchronization).
        private DayNightSynchronizeBinding m_dayNightBinding;

        private enum ELightState
        {
            E_AXIS_LIGHT_ON = 0,
            E_AXIS_LIGHT_OFF,
            E_AXIS_LIGHT_SYNC,
        };

        private const string AxisLightTargetNamespace = "http://www.axis.com/vapix/ws/light";

        public AsyncSetLight(IRequestContext requestContext, int newState, int lightType, CancellationToken token)
                : base(requestContext)
        {
            m_newState = newState;
            m_lightType = lightType;
            m_cancellationToken = token;

            // Cancelling the token runs Dispose; if the token is already cancelled, Register runs
            // it at once.
            m_cancellationToken.Register(Dispose);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_entryBinding?.Dispose();
                m_commonBinding?.Dispose();
                m_dayNightBinding?.Dispose();
            }
        }

        public async Task DoRequestAsync()
        {
            if (m_cancellationToken.IsCancellationRequested)
                return;

            var services = await GetServices();
            // A null service list, which cancellation produces, or no service with the light
            // namespace ends the request without contacting the light service.
            var lightService = services?.FirstOrDefault(x => x.Namespace == AxisLightTargetNamespace);

            if (lightService != null)
            {
                m_commonBinding = new CommonBinding {
                    Credentials = m_credentials,
                    Url = lightService.XAddr
                };

                var lightInfos = await GetLightsInformation();
                await SetLight(lightInfos);
            }
        }

        private async Task<Generated.EntryService.Service[]> GetServices()
        {
            if (m_cancellationToken.IsCancellationRequested)
                return null;

            m_entryBinding = new EntryBinding()
            {
                Credentials = m_credentials,
                Url = m_url
            };
            // FromAsync turns the Begin/End pair into an awaitable Task that completes when
            // EndGetServices returns.
            return await Task.Factory.FromAsync(m_entryBinding.BeginGetServices(false, null, null), m_entryBinding.EndGetServices);
        }

        private async Task<LightInformation[]> GetLightsInformation()
        {
            if (m_cancellationToken.IsCancellationRequested)
                return null;

            return await Task.Factory.FromAsync(m_commonBinding.BeginGetLightInformation(null, null), m_commonBinding.EndGetLightInformation);
        }

        /// <summary>
        /// A null light list, which cancellation in GetLightsInformation produces, falls back to an
        /// empty sequence, so no call is sent.
        /// </summary>
        private async Task SetLight(LightInformation[] lightInformations)
        {
            if (m_cancellationToken.IsCancellationRequested)
                return;

            // Find the IR Led. It is the first and only control for extra light.
            // Important! All other light types are supported via another SOAP interface.
            foreach (var lightElement in lightInformations?.Where(le => le?.LightType == SharedConstants.strLightTypeIR &&
                m_lightType == (int)SharedConstants.ELightType.E_AXIS_LIGHT_TYPE_IR) ?? Enumerable.Empty<LightInformation>())
            {
                m_dayNightBinding = new DayNightSynchronizeBinding()
                {
                    Credentials = m_commonBinding.Credentials,
                    Url = m_commonBinding.Url
                };

                // Switching on first disables day-night synchronization and then activates the
                // light, but only when the light reports off. For example, newState 0 with
                // LightState false sends both calls, and with LightState true sends none.
                if (m_newState == (int)ELightState.E_AXIS_LIGHT_ON && !lightElement.LightState)
                {
                    await Task.Factory.FromAsync(m_dayNightBinding.BeginSetLightSynchronizeDayNightMode(lightElement.LightID, false, null, null),
                              m_dayNightBinding.EndSetLightSynchronizeDayNightMode);

                    // A cancellation between the two calls leaves synchronization disabled without
                    // activating the light.
                    if (m_cancellationToken.IsCancellationRequested)
                        break;

                    await Task.Factory.FromAsync(m_commonBinding.BeginActivateLight(lightElement.LightID, null, null),
                              m_commonBinding.EndActivateLight);
                }
                else if (m_newState == (int)ELightState.E_AXIS_LIGHT_OFF && lightElement.LightState)
                {
                    await Task.Factory.FromAsync(m_dayNightBinding.BeginSetLightSynchronizeDayNightMode(lightElement.LightID, false, null, null),
                              m_dayNightBinding.EndSetLightSynchronizeDayNightMode);

                    if (m_cancellationToken.IsCancellationRequested)
                        break;

                    await Task.Factory.FromAsync(m_commonBinding.BeginDeactivateLight(lightElement.LightID, null, null),
                              m_commonBinding.EndDeactivateLight);
                }
                else if (m_newState == (int)ELightState.E_AXIS_LIGHT_SYNC)
                {

                    // Sync mode writes only when the device reports synchronization off, so
                    // repeating the request costs a single read.
                    bool syncState = await Task.Factory.FromAsync(m_dayNightBinding.BeginGetLightSynchronizeDayNightMode(lightElement.LightID, null, null),
                                        m_dayNightBinding.EndGetLightSynchronizeDayNightMode);

                    if (!syncState && !m_cancellationToken.IsCancellationRequested)
                    {
                        await Task.Factory.FromAsync(m_dayNightBinding.BeginSetLightSynchronizeDayNightMode(lightElement.LightID, true, null, null),
                                  m_dayNightBinding.EndSetLightSynchronizeDayNightMode);
                    }
                }

                // The loop ends after the first matching IR light, whichever branch ran.
                break;  // This API accepts only one extra light.
            }
        }
    };
}
