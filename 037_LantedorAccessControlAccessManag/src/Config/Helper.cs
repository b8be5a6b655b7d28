using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.FileChache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Lantedor.AccessControl.AccessManager.Config
{
	/// <summary>
	/// Extension helpers and the element and attribute names for the role's configuration XML and
	/// its version list.
	/// </summary>
	internal static class Helper
	{
		public static readonly string ACCESS_MANAGER = "XmlAccessManager";
		public static readonly string ATTR_VERSION_DATE = "VersionDate";
		public static readonly string ATTR_VERSIONS_LIST = "VersionsListId";
		public static readonly string CONFIGURATION_VERSIONS_LIST = "AccessManagerRoleConfigVersions";
		public static readonly string CONFIGURATION_VERSION = "ConfigVersion";
		public static readonly string ATTR_FILE_ID = "FileId";

		/// <summary>
		/// Round-trip format, so a written date parses back with the same ticks and kind.
		/// </summary>
		public static readonly string FMT = "O";
		public static readonly string LAST_MODIFICATION_DATETIME = "lastmodificationtime";
		public static readonly string FILE_CONTENTS = "contents";

		/// <summary>
		/// retrieves a node, from within an XElement node (based document) or creates it if it does not exist.
		/// </summary>
		/// <param name="xmlAccessManagerNode">the xml node representing the Access Manager's configuration or some sub-node thereof</param>
		/// <param name="node">the name of the node to find/create</param>
		/// <returns>the XElement node that was found or created; if created, it has been added to the xmlAccessManagerNode</returns>
		public static XElement Node(this XElement xmlAccessManagerNode, string node)
		{
			// Finds only the first direct child with that name.
			XElement ret = xmlAccessManagerNode.Element(node);
			if (ret == null)
			{
				ret = new XElement(node);
				xmlAccessManagerNode.Add(ret);
			}
			return ret;
		}

		/// <summary>
		/// retrieves an attribute from within an XElement node (based document) or creates it if it does not exist.
		/// </summary>
		/// <param name="xmlAccessManagerNode">the xml node representing the Access Manager's configuration or some sub-node thereof</param>
		/// <param name="attribute">the name of the attribute to find/create</param>
		/// <returns>the attribute that was found or created; if created, it has been added to the xmlAccessManagerNode</returns>
		public static XAttribute Attr(this XElement xmlAccessManagerNode, string attribute)
		{
			XAttribute ret = xmlAccessManagerNode.Attribute(attribute);
			if (ret == null)
			{
				// A created attribute starts empty, so callers test for a blank value rather than
				// null.
				ret = new XAttribute(attribute, "");
				xmlAccessManagerNode.Add(ret);
			}
			return ret;
		}

		/// <summary>
		/// updates an xml list of configuration file versions from stored on the access manager, using the datastore file cache.
		/// </summary>
		/// <param name="xmlConfigurationNode">the xml that defines what the configuration is</param>
		/// <param name="fileCache">the datastore from which to retrieve and update some static xml stored there</param>
		/// <param name="roleGuid">the guid of the access manager role, used for accessing the datastore file cache</param>
		/// <param name="currentBoConfig">the configuration file information to add to the list of versions</param>
		public static void UpdateVersionInfoList(this XElement xmlConfigurationNode, IWFFileCache fileCache, Guid roleGuid, ConfigFileInfo currentBoConfig)
		{
			if (currentBoConfig == null)
				return;

			// first, grab a copy of our xml node header which points out our file
			XAttribute atVer = xmlConfigurationNode.Attr(ATTR_VERSIONS_LIST);
			XElement existingTopNode;
			Guid versionsListId;
			// A blank pointer means no version list is stored yet, so a new id is made and nothing
			// is read from the cache.
			if (string.IsNullOrWhiteSpace(atVer.Value)) // doesn't exist yet?
			{
				// create new list id
				versionsListId = Guid.NewGuid();
				// document to hold configuration version list
				existingTopNode = (new XElement(CONFIGURATION_VERSIONS_LIST));

			}
			else
			{
				// retrieve configuration version list id
				versionsListId = Guid.Parse(atVer.Value);
				// fetch list from datastore
				FileCacheInfo scl = fileCache.GetFile(roleGuid, versionsListId, FileCacheCategories.ModuleConfiguration);
				// parse list
				existingTopNode = XElement.Parse(Encoding.ASCII.GetString(scl.FileContents));
			}

			// go find what came before us:
			IEnumerable<XAttribute> existingAttribs = existingTopNode
														.Elements(CONFIGURATION_VERSION)
														.Where(el => el.Attr(ATTR_FILE_ID) != null && el.Attr(ATTR_FILE_ID).Value == currentBoConfig.Id.ToString())
														.Select(el => el.Attr(ATTR_FILE_ID));

			// verify that we're a first timer that doesn't already have an entry, do not add us if we have one already!
			if (!existingTopNode.Elements(CONFIGURATION_VERSION).Any() || !existingAttribs.Any())
			{
				// An entry is added only when no entry already carries this file id, so running
				// again with the same file leaves a single entry.
				existingTopNode.Add(new XElement(CONFIGURATION_VERSION,
												new XAttribute(ATTR_VERSION_DATE, currentBoConfig.LastModificationTime),
												new XAttribute(ATTR_FILE_ID, currentBoConfig.Id)));

				// update the cache with our list
				fileCache.SetFile(roleGuid, versionsListId, Encoding.ASCII.GetBytes(existingTopNode.ToString()), FileCacheCategories.ModuleConfiguration);
			}

			// if this list has gotten really big, start clearing out the cached boConfig for the first renditions
			int concurrentConfigVersions = existingTopNode.Elements(CONFIGURATION_VERSION).Count();
			// Once the list holds more than 50 entries, the oldest are dropped in document order;
			// with 53 entries the first 3 go and 50 remain.
			if (concurrentConfigVersions > 50)
				// only keep the 50 most recent versions
				foreach (XElement el in existingTopNode.Elements(CONFIGURATION_VERSION).Take(concurrentConfigVersions - 50).ToList())
				{
					// An entry whose file id is not a GUID loses its node but no cached file is
					// cleared.
					Guid fileID;
					// Attr adds an empty FileId to an entry that lacks one, which then fails
					// TryParse.
					if (Guid.TryParse(el.Attr(ATTR_FILE_ID).Value, out fileID))
					{
						// delete the actual file from the file cache
						fileCache.SetFile(roleGuid, fileID, null, FileCacheCategories.ModuleConfiguration);
					}
					// delete the associated node
					el.Remove();
				}

			// store the trimmed list so it no longer names the removed files
			if (concurrentConfigVersions > 50)
				fileCache.SetFile(roleGuid, versionsListId, Encoding.ASCII.GetBytes(existingTopNode.ToString()), FileCacheCategories.ModuleConfiguration);

			// update the cache pointer
			atVer.Value = versionsListId.ToString();
		}
	}
}
