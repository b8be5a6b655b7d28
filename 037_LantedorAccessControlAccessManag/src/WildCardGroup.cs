/*
 * Represents the all-cardholders wildcard group, whose members come from the datastore proxy
 * rather than a stored list.
 */
using System;
using System.Collections.Generic;

using Lantedor.AccessControl.Tools;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.AccessManager
{
    internal class WildCardGroup : IWildcardGroup
    {
	    readonly IDatastoreProxy m_proxy;

	    public Guid Identifier => Synergis.Common.Guids.AllCardholders;

	    /// <summary>
	    /// The iterator is lazy. Each enumeration queries the proxy again and yields all
	    /// cardholders first, then all visitors.
	    /// </summary>
	    public IEnumerable<Guid> Members
	    {
		    get
		    {
			    foreach (var cardholder in DirectoryProxyBridge.Events.AllEntitiesOfType(m_proxy, EntityType.Cardholder))
			    {
				    yield return cardholder;
			    }

			    foreach (var visitor in DirectoryProxyBridge.Events.AllEntitiesOfType(m_proxy, EntityType.Visitor))
			    {
				    yield return visitor;
			    }
		    }
	    }

	    public WildCardGroup(IDatastoreProxy proxy)
	    {
		    m_proxy = proxy;
	    }
    }
}
