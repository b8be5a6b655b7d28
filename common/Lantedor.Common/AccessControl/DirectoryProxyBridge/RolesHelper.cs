using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>Finds the Directory's roles of a kind.</summary>
    public static class RolesHelper
    {
        /// <summary>The ids of the roles whose configuration is a document of that kind (its root element is named so, as XmlAccessManager).</summary>
        public static IEnumerable<Guid> GetSystemRoles(IDatastoreProxy proxy, ExternalSystemType type)
        {
            var name = type.ToString();
            return proxy.EntityManager.GetEntityList(EntityType.Role)
                .Where(id => RootName(proxy.EntityManager.GetEntity<IBORole>(id)?.SpecificXml) == name)
                .ToList();
        }

        private static string RootName(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return null;
            try
            {
                return XDocument.Parse(xml).Root?.Name.LocalName;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}
