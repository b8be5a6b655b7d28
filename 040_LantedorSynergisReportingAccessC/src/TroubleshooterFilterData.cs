using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Class used to hold filter data and setting, allowed xml serialization.
    /// </summary>
    [XmlRoot]
    public sealed class TroubleshooterFilterData : Criteria
    {
        /// <summary>
        /// The guid of selected access point
        /// </summary>
        [XmlAttribute]
        public Guid AccessPoint { get; set; }

        /// <summary>
        /// GUid of selected access point group
        /// </summary>
        [XmlAttribute]
        public Guid AccessPointGroup { get; set; }

        /// <summary>
        /// Timestamp/date in the past for which the report should be generated
        /// </summary>
        [XmlAttribute]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TroubleshooterFilterData()
        {
            // New filter data defaults to the current local time and has no group and no access
            // point.
            Timestamp = DateTime.Now;
            AccessPoint = Guid.Empty;
            AccessPointGroup = Guid.Empty;
        }

        /// <summary>
        /// Returns a summary describing this instance.
        /// </summary>
        /// <param name="proxy"></param>
        /// <returns></returns>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            // Missing entities are simply left out of the summary; the timestamp line is always
            // included.
            var accessPoint = proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPoint>(AccessPoint);
            var accessPointGroup = proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPointGroup>(AccessPointGroup);

            IList<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>(TLanguage.GetString(3922), Timestamp.ToString()));
            if (accessPointGroup != null)
            {
                list.Add(new KeyValuePair<string, string>(TLanguage.GetString(3923), accessPointGroup.Name));
            }
            if (accessPoint != null)
            {
                list.Add(new KeyValuePair<string, string>(TLanguage.GetString(93), ((IBOEntity)accessPoint).Name));
            }

            return new CriteriaSummary(list);
        }
    }
}
