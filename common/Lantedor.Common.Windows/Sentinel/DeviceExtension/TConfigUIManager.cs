// Written from its caller (039's module adds, to an access-control unit's configuration, the pages of the unit's
// device extension): the configuration pages each device extension gives its units, by extension type. An extension
// registers its page factory under its type, as it registers its descriptor with DeviceExtensionManager; none of the
// extensions in this checkout has pages of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.Sentinel.DeviceExtension
{
    public static class TConfigUIManager
    {
        private static readonly Dictionary<int, Func<IWorkspace, Guid, IEnumerable<IEntityConfigurationPage>>> s_pages =
            new Dictionary<int, Func<IWorkspace, Guid, IEnumerable<IEntityConfigurationPage>>>();

        /// <summary>Registers the pages an extension gives each of its units (the workspace and the unit's guid given).</summary>
        public static void RegisterUnitConfigurationPages(int extensionType, Func<IWorkspace, Guid, IEnumerable<IEntityConfigurationPage>> createPages)
        {
            lock (s_pages)
                s_pages[extensionType] = createPages;
        }

        /// <summary>New pages of the unit's extension for the unit; none when its extension registered no pages.</summary>
        public static IEnumerable<IEntityConfigurationPage> GetUnitConfigurationPages(int extensionType, IWorkspace workspace, Guid unit)
        {
            Func<IWorkspace, Guid, IEnumerable<IEntityConfigurationPage>> create;
            lock (s_pages)
                if (!s_pages.TryGetValue(extensionType, out create))
                    return Enumerable.Empty<IEntityConfigurationPage>();
            return create(workspace, unit) ?? Enumerable.Empty<IEntityConfigurationPage>();
        }
    }
}
