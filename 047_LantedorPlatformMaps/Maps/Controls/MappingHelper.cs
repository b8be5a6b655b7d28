// Written from its callers (GeographicMapCanvas, MapHost, the diagnostic control): the map licence
// check and the map engines. A map's kind (image, geographic, custom tiles, GIS) comes from its
// provider; the licence of that kind is read from the system's licence through the logged-on proxy
// the host hands over (Initialize). Without a proxy or a licence, no kind is licensed.
using System;
using System.Collections.Generic;
using System.Linq;
using GMap.NET.MapProviders;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Platform.Maps.Controls
{
    public sealed class MappingHelper
    {
        /// <summary>The GIS server provider.</summary>
        public static readonly Guid EsriProviderId = new Guid("{8D5C8C04-7E5A-4E9B-9F3E-2B1C6A7D0E51}");

        /// <summary>The geographic provider of the platform's own world map.</summary>
        public static readonly Guid BeNomadProviderId = new Guid("{5A0E2F8B-3C1D-4B6A-8E7F-9D2C4B1A6E03}");

        private static readonly MappingHelper s_instance = new MappingHelper();

        private static readonly List<Guid> s_excludedProviders = new List<Guid>();

        private MappingHelper()
        {
        }

        public static MappingHelper Instance => s_instance;

        /// <summary>The logged-on connection the licence and the map configuration are read through.</summary>
        public IDatastoreProxy Proxy { get; private set; }

        public void Initialize(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        /// <summary>The providers the workstation does not offer.</summary>
        public static List<Guid> RetrieveExcludedProviders()
        {
            lock (s_excludedProviders)
            {
                return new List<Guid>(s_excludedProviders);
            }
        }

        /// <summary>The provider's configuration in the system's map configuration, or null.</summary>
        private XmlMapProviderConfiguration FindConfiguration(Guid providerId)
        {
            var systemConfig = Proxy?.EntityManager.SystemConfiguration;
            if (systemConfig == null)
            {
                return null;
            }
            XmlMapManagement management = XmlMapManagement.Deserialize(systemConfig.GetSystemConfigElement(SystemConfigurationType.MapProviders, Guids.SystemConfiguration));
            return management.MapProviders.FirstOrDefault(p => p.ProviderId == providerId);
        }

        /// <summary>The kind of map a provider gives: an image map without one, GIS for the GIS server, the configured kind, geographic for a known tile provider.</summary>
        public MappingType FindMappingType(Guid providerId)
        {
            if (providerId == Guid.Empty)
            {
                return MappingType.Image;
            }
            if (providerId == EsriProviderId)
            {
                return MappingType.GIS;
            }
            XmlMapProviderConfiguration configuration = FindConfiguration(providerId);
            if (configuration != null)
            {
                return configuration.IsCustom ? MappingType.Custom : configuration.MappingType;
            }
            if (providerId == BeNomadProviderId || GMapProviders.List.Any(p => p.Id == providerId))
            {
                return MappingType.Geographic;
            }
            return MappingType.None;
        }

        /// <summary>True when the system's licence covers maps of the kind: image maps under the basic plan licence, geographic and custom ones under the advanced map licence, GIS ones under a GIS licence.</summary>
        public bool IsLicenseAvailable(MappingType mappingType)
        {
            TLicenseInfo license = Proxy?.EntityManager.SystemConfiguration?.License;
            if (license == null)
            {
                return false;
            }
            switch (mappingType)
            {
                case MappingType.Image:
                    return license.PlanManagerBasic;
                case MappingType.Geographic:
                case MappingType.Custom:
                    return license.PlanManagerAdvancedMap;
                case MappingType.GIS:
                    return license.PlanManagerGIS || license.PlanManagerArcGIS;
                default:
                    return false;
            }
        }

        public bool IsLicenseAvailable(Guid providerId)
        {
            return IsLicenseAvailable(FindMappingType(providerId));
        }

        /// <summary>The provider's name: the configured one, else the tile provider's, else its id.</summary>
        public string GetProviderName(IDatastoreProxy proxy, Guid providerId)
        {
            if (proxy != null && proxy != Proxy)
            {
                Initialize(proxy);
            }
            return FindConfiguration(providerId)?.Name ?? GMapProviders.List.FirstOrDefault(p => p.Id == providerId)?.Name ?? providerId.ToString();
        }

        /// <summary>A map engine for the provider (the platform's engine is not here: a stand-in keeping the view).</summary>
        public IMapEngine Create(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid providerId)
        {
            if (workspace?.Proxy != null && Proxy == null)
            {
                Initialize(workspace.Proxy);
            }
            GMapProvider provider = GMapProviders.List.FirstOrDefault(p => p.Id == providerId);
            return new Lantedor.Mapping.MapEngine(providerId, provider);
        }

        /// <summary>Sets the engine up for the connection: the tile cache of the maps.</summary>
        public static void ConfigureMapEngine(IDatastoreProxy proxy, IMapEngine mapEngine)
        {
            MapsHelper.ConfigureMapEngine(proxy, mapEngine);
        }

        /// <summary>What the layers and views of a map are built for: the engine's provider.</summary>
        public static Guid GetMappingIdentifier(IMapEngine mapEngine)
        {
            return (mapEngine as Lantedor.Mapping.MapEngine)?.ProviderId ?? Guid.Empty;
        }
    }
}
