using System;
using System.Collections.Generic;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.RouteResolving
{
    /// <summary>
    /// Remembers the remote Media Routers (stream locators of other systems) that did not answer,
    /// so that concurrent requests for their streams fail at once instead of each waiting for the
    /// same timeout. A locator is tried again once the check period of the configuration
    /// (FederatedLocatorAvailabilityCheckPeriod) has passed.
    /// </summary>
    internal sealed class StreamLocatorAvailabilityService
    {
        public static readonly StreamLocatorAvailabilityService Instance = new StreamLocatorAvailabilityService();

        private readonly Dictionary<Guid, DateTime> m_unavailableSince = new Dictionary<Guid, DateTime>();
        private IDataAccess m_dataAccess;

        private StreamLocatorAvailabilityService()
        {
            CheckPeriod = TimeSpan.FromMilliseconds(10000);
        }

        /// <summary>How long a locator that did not answer is taken as unavailable.</summary>
        public TimeSpan CheckPeriod { get; set; }

        public void Initialize(IDataAccess dataAccess)
        {
            m_dataAccess = dataAccess;
            lock (m_unavailableSince)
                m_unavailableSince.Clear();
        }

        public bool IsRemoteLocatorAvailable(Guid streamLocatorId, Uri uri, string certificate)
        {
            lock (m_unavailableSince)
            {
                DateTime since;
                if (!m_unavailableSince.TryGetValue(streamLocatorId, out since))
                    return true;
                if (DateTime.UtcNow - since < CheckPeriod)
                    return false;
                m_unavailableSince.Remove(streamLocatorId);
                return true;
            }
        }

        public void RegisterUnavailableRemoteLocator(Guid streamLocatorId, Uri uri, string certificate)
        {
            lock (m_unavailableSince)
                m_unavailableSince[streamLocatorId] = DateTime.UtcNow;
        }
    }
}
