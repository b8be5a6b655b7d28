/*
 * Collects diagnostics about a map host and shows them in bindable lists, and exports a fuller
 * plain-text report to a file. Initialize stores the workspace, proxy and host, then rebuilds the
 * header/value rows and the server list, and sets the ServerUri and TotalItems dependency
 * properties. The export button handler reads the same stored host and proxy, so it only adds map
 * details after Initialize has run with a non-null host. The report lists the map settings, layers
 * and per-type item counts, dumps every map object view through reflection over its public
 * properties and fields, and then lists every map object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;

using Lantedor.Directory.Proxy;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Extensions;
using Lantedor.Platform.Maps.Items;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Platform.Windows.Controls.Maps;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// One-way converter: a boxed true becomes bold, and anything else, including null or a
    /// non-bool value, becomes normal weight.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(FontWeight))]
    internal sealed class FontWeighConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return FontWeights.Bold;
            }
            return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only forward conversion is supported, so a two-way binding that pushes a value back
            // through this converter throws.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Interaction logic for MapDiagnosticCtl.xaml.
    /// </summary>
    public partial class MapDiagnosticCtl
    {
        /// <summary>
        /// Immutable row of the diagnostics list; ToString joins the two parts as "Header: Value".
        /// </summary>
        public sealed class DiagItem
        {
            public string Header { get; private set; }
            public string Value { get; private set; }

            public DiagItem(string header, string value)
            {
                Header = header;
                Value = value;
            }
            public override string ToString()
            {
                return $"{Header}: {Value}";
            }
        }

        /// <summary>
        /// A configured server name, flagged when it matches the server URI the host is currently
        /// using.
        /// </summary>
        public sealed class ServerItem
        {
            public string Name { get; private set; }
            public bool InUse { get; private set; }

            public ServerItem(string name, bool inUse)
            {
                Name = name;
                InUse = inUse;
            }
        }

        /// <summary>
        /// Observable, so bound lists refresh as Initialize clears and refills these same
        /// instances.
        /// </summary>
        private readonly ObservableCollection<DiagItem> m_diagnostics = new ObservableCollection<DiagItem>();
        private readonly ObservableCollection<ServerItem> m_servers = new ObservableCollection<ServerItem>();

        private MapHost m_mapHost;
        private IWorkspace m_workspace;
        private IDatastoreProxy m_proxy;

        public IList<DiagItem> Diagnostics => m_diagnostics;

        public ObservableCollection<ServerItem> Servers => m_servers;

        /// <summary>
        /// Until Initialize assigns the host's URI, this holds the localized default string from
        /// its metadata; the setter is private.
        /// </summary>
        public string ServerUri
        {
            get { return (string)GetValue(ServerUriProperty); }
            private set { SetValue(ServerUriProperty, value); }
        }

        /// <summary>
        /// Identifies Server URI dependency property.
        /// </summary>
        public static readonly DependencyProperty ServerUriProperty =
            DependencyProperty.Register(nameof(ServerUri), typeof(string), typeof(MapDiagnosticCtl),
                new PropertyMetadata(TLanguage.GetString(2993)));

        /// <summary>
        /// Formatted as "views / total"; it stays "0/0" until Initialize runs with a non-null host.
        /// </summary>
        public string TotalItems
        {
            get { return (string)GetValue(TotalItemsProperty); }
            private set { SetValue(TotalItemsProperty, value); }
        }

        /// <summary>
        /// Identifies the total items dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalItemsProperty =
            DependencyProperty.Register(nameof(TotalItems), typeof(string), typeof(MapDiagnosticCtl),
                new PropertyMetadata("0/0"));

        public MapDiagnosticCtl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// workspace must not be null, because its Proxy is read at once. A null mapHost casts to
        /// null and skips every diagnostic, and any other IMapHost implementation makes the cast
        /// throw.
        /// </summary>
        public void Initialize(IWorkspace workspace, IMapHost mapHost)
        {
            m_workspace = workspace;
            m_proxy = workspace.Proxy;

            m_mapHost = (MapHost) mapHost;

            // The `as` cast means a missing or differently typed resource just skips the time zone
            // setup.
            var utcTimeConverter = Resources["UtcToLocalTimeConverter"] as UtcToLocalTimeConverter;
            if (utcTimeConverter != null)
            {
                utcTimeConverter.Initialize(m_workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService>());
            }

            if (m_mapHost != null)
            {
                // Clearing first keeps repeated Initialize calls from piling up duplicate rows;
                // the server list is cleared separately further down.
                m_diagnostics.Clear();

                int totalItems = 0;
                IBOMap mapEntity = m_mapHost.GetMap();
                if (mapEntity != null)
                {
                    // Starts from the map entity's object count; views that are not MapItem are
                    // added to it at the end.
                    totalItems = mapEntity.MapObjects.Count;
                    m_diagnostics.Add(new DiagItem(TLanguage.GetString(587), mapEntity.EntityGuid.ToString("D")));

                    GeoReference geoReference = mapEntity.GeoReference;
                    if (geoReference != null && geoReference.IsValid)
                    {
                        m_diagnostics.Add(new DiagItem(TLanguage.GetString(12802), geoReference.ToString()));
                    }

                    // A map that is not geolocalized shows its stored scale with eight decimals,
                    // e.g. 0.5 becomes "0.50000000 px/m".
                    if (!mapEntity.GeoLocalized)
                    {
                        m_diagnostics.Add(new DiagItem(TLanguage.GetString(12803), $"{mapEntity.ScaleFactor.ToString("F8")} px/m"));
                    }
                }

                m_diagnostics.Add(new DiagItem(TLanguage.GetString(12804), m_mapHost.ViewArea.ToString()));

                // This live scale at the view's center latitude uses the same header as the stored
                // scale, so two rows can share a header; a NaN result adds no row.
                double scaleFactor = m_mapHost.GetScaleFactor(m_mapHost.Center.Latitude);
                if (!double.IsNaN(scaleFactor))
                {
                    m_diagnostics.Add(new DiagItem(TLanguage.GetString(12803), string.Format("{0} px/meters", scaleFactor)));
                }

                if (mapEntity != null)
                {
                    // The zoom is truncated, not rounded: 7.8 with MaxZoom 20 shows "7 / 20".
                    m_diagnostics.Add(new DiagItem(TLanguage.GetString(4124), string.Format("{0} / {1}", (int)m_mapHost.Zoom, mapEntity.MaxZoom)));
                }

                Dictionary<EntityType, int> itemsByEntityType = new Dictionary<EntityType, int>();
                IList<IMapObjectView> mapObjects = mapHost.GetViews();

                // Each entity item counts once, under the first of its supported types; an empty
                // SupportedEntityTypes list would make the [0] index throw.
                foreach (EntityMapItem mapItem in mapObjects.OfType<EntityMapItem>())
                {
                    EntityType entityType = mapItem.SupportedEntityTypes[0];
                    if (itemsByEntityType.ContainsKey(entityType) == false)
                    {
                        itemsByEntityType.Add(entityType, 0);
                    }
                    itemsByEntityType[entityType]++;
                }

                foreach (KeyValuePair<EntityType, int> item in itemsByEntityType)
                {
                    // Types with no definition are counted but never shown.
                    EntityTypeDefinition entityDefinition = GlobalTypes.GetEntityDefinition(item.Key);
                    if (entityDefinition != null)
                    {
                        var entityPlural = TLanguage.GetString(entityDefinition.PluralNameLowerCaseResourceID);
                        m_diagnostics.Add(new DiagItem(string.Format(TLanguage.GetString(1358), entityPlural), item.Value.ToString()));
                    }
                }

                string serverInUse = m_mapHost.ServerUri;
                ServerUri = serverInUse;

                m_servers.Clear();
                // Servers are listed only when a URI is in use. The match is a case-insensitive
                // substring test, so the URI "ServerA/tiles" marks a server named "servera" as in
                // use.
                if (serverInUse != null)
                {
                    foreach (string server in m_mapHost.Servers)
                    {
                        if (!string.IsNullOrEmpty(server))
                        {
                            var isInUse = serverInUse.ToLowerInvariant().Contains(server.ToLowerInvariant());
                            m_servers.Add(new ServerItem(server, isInUse));
                        }
                    }
                }

                // Total = map objects + views that are not MapItem. With 10 map objects and 12
                // views of which 9 are MapItem, total is 10 + 12 − 9 = 13, shown as "12 / 13".
                var otherItemsCount = mapObjects.OfType<MapItem>().Count();
                totalItems += mapObjects.Count - otherItemsCount;
                TotalItems = $"{mapObjects.Count} / {totalItems}";
            }
        }

        /// <summary>
        /// With no host or map, the suggested file name starts from an empty string; cancelling the
        /// dialog returns before anything is built or written.
        /// </summary>
        private void OnExportMapDataButtonClick(object sender, RoutedEventArgs e)
        {
            string mapName = m_mapHost?.GetMap()?.Name ?? "";
            string filePath = GetFilePath(mapName);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            var sb = new StringBuilder();
            sb.AppendLine("Map information");
            sb.AppendLine("------------------------------------------");

            // The header and footer lines are always written; map details appear only when both
            // the host and its map exist.
            if (m_mapHost != null)
            {
                int totalItems = 0;

                // map informations
                IBOMap map = m_mapHost.GetMap();
                if (map != null)
                {

                    sb.AppendLine("Map ID: {0}", map.EntityGuid.ToString("D"));
                    sb.AppendLine("Map Name: {0}", map.Name);
                    sb.AppendLine("Is Synchronizing: {0}", map.IsSynchronizing);

                    GeoReference geoReference = map.GeoReference;
                    if (geoReference != null && geoReference.IsValid)
                    {
                        sb.AppendLine("Georeference: {0}", geoReference.ToString());
                    }
                    if (!map.GeoLocalized)
                    {
                        sb.AppendLine("Map geolocalization: {0}", $"{map.ScaleFactor.ToString("F8")} px/m");
                    }
                    // The provider name is looked up through the proxy only when a provider id is
                    // set.
                    if (map.ProviderId != Guid.Empty)
                    {
                        sb.AppendLine("Provider: {0}", MappingHelper.Instance.GetProviderName(m_proxy, map.ProviderId));
                    }

                    sb.AppendLine("Is map image: {0}", map.IsMapImage);
                    sb.AppendLine("Crop: {0}", map.Crop);
                    sb.AppendLine("DPI: {0}", map.DPI);
                    sb.AppendLine("Default view: Center: {0}, ScaleFactor: {1}, ViewArea: {2}",
                        map.DefaultView.Center, map.DefaultView.ScaleFactor, map.DefaultView.ViewArea);

                    sb.AppendLine("View area: {0}", m_mapHost.ViewArea.ToString());

                    double scaleFactor = m_mapHost.GetScaleFactor(m_mapHost.Center.Latitude);
                    if (!double.IsNaN(scaleFactor))
                    {
                        sb.AppendLine("Scale factor: {0}", string.Format("{0} px/meters", scaleFactor));
                    }

                    sb.AppendLine("Zoom level: {0}", $"{(int)m_mapHost.Zoom} / {map.MaxZoom}");
                    sb.AppendLine();

                    // layers
                    sb.AppendLine("Hide empty layers: {0}", map.HideEmptyLayers);
                    sb.AppendLine("Layers:");
                    // One line per layer currently held by the host's layer manager.
                    foreach (IMapLayer layer in m_mapHost.LayerManager.Layers)
                    {
                        sb.AppendLine(
                            "Id: {0}, DisplayName: {1}, IsDisplayable: {2}, IsPrintable: {3}, Priority: {4}, Title: {5}, Visibility: {6}, VisibilityMode: {7}",
                            layer.Id, layer.DisplayName, layer.IsDisplayable, layer.IsPrintable, layer.Priority, layer.Title, layer.Visibility, layer.VisibilityMode);
                    }

                    // Map object
                    totalItems = map.MapObjects.Count;

                    sb.AppendLine();
                    sb.AppendLine("Total number of object: {0}", totalItems);

                    sb.AppendLine("Items count:");
                    Dictionary<EntityType, int> itemsByEntityType = new Dictionary<EntityType, int>();
                    var mapObjects = m_mapHost.GetViews();

                    // Same first-type counting as in Initialize, rebuilt from the current views at
                    // export time.
                    foreach (EntityMapItem mapItem in mapObjects.OfType<EntityMapItem>())
                    {
                        EntityType entityType = mapItem.SupportedEntityTypes[0];
                        if (itemsByEntityType.ContainsKey(entityType) == false)
                        {
                            itemsByEntityType.Add(entityType, 0);
                        }
                        itemsByEntityType[entityType]++;
                    }

                    foreach (KeyValuePair<EntityType, int> item in itemsByEntityType)
                    {
                        EntityTypeDefinition entityDefinition = GlobalTypes.GetEntityDefinition(item.Key);
                        if (entityDefinition != null)
                        {
                            var entityPlural = TLanguage.GetString(entityDefinition.PluralNameLowerCaseResourceID);
                            sb.AppendLine(string.Format(TLanguage.GetString(1358), entityPlural) + ": " + item.Value);
                        }
                    }
                    sb.AppendLine("Number of MapObjectView / MapObject: {0}/{1}", mapObjects.Count, map.MapObjects.Count);
                    // Clusters are counted by runtime type among the same views.
                    sb.AppendLine("Number of Cluster: {0}", mapObjects.Count(r => r is Cluster));

                    sb.AppendLine();
                    sb.AppendLine("Current map object views:");
                    // Each view gets a banner with its runtime type, then a reflection dump of its
                    // public properties and fields.
                    foreach (object r in mapObjects)
                    {
                        sb.AppendLine(@"------------- {0} -------------", r.GetType());
                        sb.AppendLine("Is UIElement: {0}", r is UIElement);
                        sb.AppendLine(Walk(r));
                    }

                    sb.AppendLine();
                    sb.AppendLine("Objects:");
                    foreach (IMapObject mo in map.MapObjects)
                    {
                        string entityName = string.Empty;
                        bool isEntityFederated = false;
                        // Only linked objects look up their entity through the proxy; unlinked
                        // ones report an empty name and false.
                        if (mo.Link != null)
                        {
                            IBOEntity entity = m_proxy.EntityManager.GetEntity<IBOEntity>(mo.Link.Value);
                            entityName = entity.Name;
                            isEntityFederated = entity.IsFederated;
                        }

                        sb.AppendLine("Guid: {0}, Long: {1}, Lat: {2}, IsClusterable: {3}, Map: {4}, LinkedEntity: {5}, IsLinkedEntityFederated: {6}",
                            mo.Guid, mo.Longitude, mo.Latitude, mo.IsClusterable, mo.Map, entityName, isEntityFederated);
                        sb.AppendLine("Data: {0}", mo.Data);
                    }
                }
            }

            sb.AppendLine("------------------------------------------");

            // Replaces any existing file at the chosen path; I/O errors are not caught here.
            System.IO.File.WriteAllText(filePath, sb.ToString());
        }

        /// <summary>
        /// Suggests "&lt;map name&gt; Data" with a .txt filter, and returns null when the dialog is
        /// cancelled or closed without a choice.
        /// </summary>
        private string GetFilePath(string mapName)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = mapName + " Data";
            sfd.DefaultExt = ".txt";
            sfd.Filter = "Text documents (.txt)|*.txt";

            bool? result = sfd.ShowDialog();

            if (result.HasValue && result.Value)
            {
                return sfd.FileName;
            }
            return null;
        }

        /// <summary>
        /// Properties first, then fields, both starting at indent 0.
        /// </summary>
        private string Walk(object o)
        {
            var sb = new StringBuilder();

            sb.AppendLine(PrintProperties(o, 0));
            sb.AppendLine(PrintFields(o, 0));

            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string for null. A property whose getter throws is printed as null. For
        /// an IList value, each element's properties are printed at indent+3 with no name line. A
        /// property whose declared type comes from the object's own assembly gets a name line and
        /// is expanded at indent+2. Any other property prints as "name: value".
        /// </summary>
        private string PrintProperties(object obj, int indent)
        {
            if (obj == null)
            {
                return "";
            }

            var sb = new StringBuilder();
            string indentString = new string(' ', indent);
            Type objType = obj.GetType();

            foreach (PropertyInfo property in objType.GetProperties())
            {
                object propValue;
                try
                {
                    propValue = property.GetValue(obj, null);
                }
                catch
                {
                    // Swallowing getter failures lets one faulting property leave the rest of the
                    // dump intact.
                    propValue = null;
                }

                var collection = propValue as System.Collections.IList;
                if (collection != null)
                {
                    foreach (object item in collection)
                    {
                        sb.AppendLine(PrintProperties(item, indent + 3));
                    }
                }
                else if (property.PropertyType.Assembly.Equals(objType.Assembly))
                {
                    sb.AppendLine("{0}{1}:", indentString, property.Name);
                    sb.AppendLine(PrintProperties(propValue, indent + 2));
                }
                else
                {
                    sb.AppendLine("{0}{1}: {2}", indentString, property.Name, propValue);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same layout rules as PrintProperties, applied to the public fields that Type.GetFields
        /// returns; field reads are not wrapped in a try block.
        /// </summary>
        private string PrintFields(object obj, int indent)
        {
            if (obj == null)
            {
                return "";
            }

            var sb = new StringBuilder();
            string indentString = new string(' ', indent);
            Type objType = obj.GetType();

            foreach (FieldInfo field in objType.GetFields())
            {
                object fieldValue = field.GetValue(obj);

                var collection = fieldValue as System.Collections.IList;
                if (collection != null)
                {
                    foreach (object item in collection)
                    {
                        sb.AppendLine(PrintFields(item, indent + 3));
                    }
                }
                else if (field.FieldType.Assembly.Equals(objType.Assembly))
                {
                    sb.AppendLine("{0}{1}:", indentString, field.Name);
                    sb.AppendLine(PrintFields(fieldValue, indent + 2));
                }
                else
                {
                    sb.AppendLine("{0}{1}: {2}", indentString, field.Name, fieldValue);
                }
            }

            return sb.ToString();
        }
    }
}
