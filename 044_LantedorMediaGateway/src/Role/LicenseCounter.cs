/*
 * Tracks which sessions hold an HDVideo license, so that each license taken from the datastore's
 * license manager is given back exactly once. Every session is stored as one string key that joins
 * the agent URI and the session ID. RequestLicense increments the license manager before it
 * records a key, and ReleaseLicense decrements it by the number of keys it removed. Both methods
 * change the key set under a lock on the set itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.VideoSurveillance.Server.Configuration;
using Lantedor.Sentinel.Common.Interfaces.License;

namespace Lantedor.Media.Gateway.Role
{
    internal class LicenseCounter : Loggable
    {
        private readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// Contains the license keys currently in use.
        /// </summary>
        private readonly HashSet<string> m_licenseUsage = new HashSet<string>();

        public LicenseCounter(IDatastoreProxy proxy)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            m_proxy = proxy;
        }

        public int Count => m_licenseUsage.Count;

        public bool RequestLicense(string agentUri, string sessionId)
        {
            try
            {
                lock (m_licenseUsage)
                {
                    // The key is "agentUri:sessionId"; for example, agent "x" and session "7" give
                    // "x:7".
                    var license = BuildLicenseKey(agentUri, sessionId);
                    // A key already in the set is refused before the license manager is called, so
                    // a repeated request never takes a second license.
                    if (m_licenseUsage.Contains(license))
                    {
                        Logger.TraceWarning("License key {0} already used.", license);
                        return false;
                    }

                    // The key is recorded only when the increment reports Success; any other
                    // result falls through to the final return false.
                    if (m_proxy.LicenseManager.IncrementLicense(TLicenseInfo.LicenseItem.HDVideo, 1) == LicenseRequestError.Success)
                    {
                        Logger.TraceInformation("Adding license: {0}", license);
                        m_licenseUsage.Add(license);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller just gets false.
                Logger.TraceError(new TraceEntry(ex, "Exception in RequestLicense...").SetDetailedMessage("{0} session {1}", agentUri, sessionId));
            }
            return false;
        }

        public bool ReleaseLicense(string agentUri, string sessionId)
        {
            try
            {
                int numberOfLicenseToFree = 0;
                lock (m_licenseUsage)
                {
                    if (sessionId == null)
                    {
                        // A null session releases every key that starts with the agent URI. ToList
                        // takes a copy first, because removing items from a HashSet while
                        // enumerating it would throw.
                        foreach (var license in m_licenseUsage.Where(license => license.StartsWith(agentUri)).ToList())
                        {
                            m_licenseUsage.Remove(license);
                            Logger.TraceInformation("Removed license: {0}", license);

                            numberOfLicenseToFree++;
                        }
                    }
                    else
                    {
                        // Case where we release only one license using the sessionId.
                        var license = BuildLicenseKey(agentUri, sessionId);
                        // This is the only path that returns false; when every key matches, the
                        // loop with keys "x:1" and "x:2" frees 2.
                        if (!m_licenseUsage.Remove(license))
                        {
                            Logger.TraceWarning("Could not remove the license key {0}", license);
                            return false;
                        }
                        Logger.TraceInformation("Removed license: {0}", license);
                        numberOfLicenseToFree = 1;
                    }
                }
                // One decrement covers all removed keys, and a count of zero skips the call.
                if (numberOfLicenseToFree > 0)
                {
                    m_proxy.LicenseManager.DecrementLicense(TLicenseInfo.LicenseItem.HDVideo, numberOfLicenseToFree);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(new TraceEntry(ex, "Exception in ReleaseLicense...").SetDetailedMessage("{0} session {1}", agentUri, sessionId));
            }
            // Returns true even after a logged exception, whether or not the decrement happened.
            return true;
        }

        private string BuildLicenseKey(string agentUri, string sessionId) => $"{agentUri}:{sessionId}";
    }
}
