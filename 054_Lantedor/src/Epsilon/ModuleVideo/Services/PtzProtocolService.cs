/*
 * Gives the workspace the PTZ protocol builders found in a protocol DLL next to this assembly, and
 * answers supported-command queries for a legacy protocol id. Initialize fills the builder list
 * once, and GetBuilders hands that list out. GetSupportedCommandsEx branches on process bitness. A
 * 64-bit process creates a bridge service in an isolated service domain, queries it, then destroys
 * the domain before returning. A 32-bit process calls the COM builder directly.
 */
using Lantedor.Platform.Common.Core;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Module.Services;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    /// <summary>
    /// Service for supplying the list of available PTZ protocols
    /// </summary>
    public sealed class PtzProtocolService : IPtzProtocolService
    {
        #region Public members

        /// <summary>
        /// Returns all IPtzBuilder
        /// </summary>
        /// <returns></returns>
        public IList<IPtzProtocolBuilder> GetBuilders()
        {
            // Returns the field's own list instance, so callers see later additions. It stays
            // empty until Initialize runs or if loading fails.
            return m_ptzProtocolBuilders;
        }

        #endregion

        #region IWorkspaceService implementation

        /// <inheritdoc/>
        public void Initialize(IWorkspace workspace)
        {
            // The workspace argument is unused; builders are appended to the existing list rather
            // than replacing it.
            LoadDefaultBuilders();
        }

        /// <inheritdoc/>
        public string GetSupportedCommandsEx(int legacyId)
        {
            // Stays empty and is returned whenever no branch produces a command string.
            string strCommands = string.Empty;

            if (Environment.Is64BitProcess)
            {
                // If m_bridge is already set, creation reports false and the method returns the
                // empty string.
                if (CreateExternalPtzProtocolService())
                {
                    if (m_bridge != null)
                    {
                        string const_strCommands = m_bridge.GetSupportedCommandsEx(legacyId);
                        // The domain is torn down right after the one query, so each call builds a
                        // fresh bridge under the same domain id.
                        DestroyExternalPtzProtocolService();

                        return const_strCommands;
                    }
                }
            }
            else
            {
                // Creates the COM class registered under the fixed CLSID.
                PTZProtocolLib.PTZProtocolBuilder legacyPtzBuilder = (PTZProtocolLib.PTZProtocolBuilder)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("55E5B4B7-7B49-4AB1-8322-722A857BA038")));

                if(legacyPtzBuilder != null)
                {
                    // The int id is cast to the COM enum; the command text comes back through the
                    // out parameter.
                    legacyPtzBuilder.GetSupportedCommandsEx((PTZProtocolLib.tagPTZProtocolId)legacyId, out strCommands);
                    return strCommands;
                }
            }
            return strCommands;
        }
        
        #endregion

        #region private members

        /// <summary>
        /// Load the PtzProtocol's dlls
        /// </summary>
        private void LoadDefaultBuilders()
        {
            // CodeBase is a URI, so it goes through Uri.LocalPath to get a file path before taking
            // the directory.
            string path = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "Lantedor.VideoSurveillance.PtzProtocols.dll");
            try
            {
                Assembly assembly = Assembly.LoadFrom(path);
                foreach (Type type in assembly.SafeGetTypes())
                {
                    // Only concrete implementing types are created, through their parameterless
                    // constructors; the pattern match skips null results.
                    if (!type.IsAbstract && type.IsImplementationOf(typeof(IPtzProtocolBuilder)) && Activator.CreateInstance(type) is IPtzProtocolBuilder ptzBuilder)
                    {
                        // If a later type throws, the builders added before it remain in the list
                        // because the catch below ends the loop.
                        m_ptzProtocolBuilders.Add(ptzBuilder);
                    }
                }
            }
            catch (Exception)
            {
                // Problem while loading this very particular assembly
            }
        }

        
        /// <summary>
        /// The PTZ protocol must used round about methods under x64 system
        /// </summary>
        /// <returns>false if cannot create it</returns>
        private bool CreateExternalPtzProtocolService()
        {
            if (m_bridge == null)
            {
                var serviceHost = GlobalServiceHost.ServicePortal.CreateServiceHostProxy("/");
                if (serviceHost != null)
                {
                    // Builds "<entry assembly name>.ExternalPtzProtocolService" as the domain's
                    // display name.
                    string domainId = string.Format("{0}.{1}",
                        Assembly.GetEntryAssembly().GetName().Name,
                        "ExternalPtzProtocolService");

                    var externalServiceDomainInfo = new ServiceDomainCreationInfo(AssemblySet.DefaultId, s_externalServiceDomainId, LoadingStrategyType.Isolated, domainId);

                    // On success, the out parameter stores the bridge proxy in m_bridge.
                    if (serviceHost.CreateServiceIfNotExist<PtzProtocolBuilderBridge, IPtzProtocolBuilderBridge>(
                        externalServiceDomainInfo,
                        "ExternalPtzProtocolService",
                        out m_bridge))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void DestroyExternalPtzProtocolService()
        {
            if (m_bridge != null)
            {
                var serviceHost = GlobalServiceHost.ServicePortal.CreateServiceHostProxy("/");
                if (serviceHost != null)
                {
                    serviceHost.DestroyServiceDomain(s_externalServiceDomainId);
                }

                // Cleared even when no host proxy was obtained, so the next create attempt is not
                // blocked.
                m_bridge = null;
            }
        }
       
        #endregion

        #region Fields
        /// <summary>
        /// Static, so every instance in the process creates and destroys the domain under this one
        /// id.
        /// </summary>
        private static readonly string s_externalServiceDomainId = Guid.NewGuid().ToString();
        private IPtzProtocolBuilderBridge m_bridge = null;
        private readonly IList<IPtzProtocolBuilder> m_ptzProtocolBuilders = new List<IPtzProtocolBuilder>();
        #endregion
    }
}
