namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Reporting.Filters;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// This class is the filter for a <see cref="AssetInventoryReport"/>.
    /// </summary>
    [XmlRoot]
    [Serializable]
    public class AssetInventoryReportFilter : ProxyReportFilter
    {
        #region Properties

        /// <summary>
        /// Gets or sets the areas.
        /// </summary>
        /// <value>The areas.</value>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(141, true, typeof(EntityFilter), typeof(AreaFilterConfig))]
        public EntityCriteria Areas
        {
            // Areas is not nullable in XML, and the constructor sets it, so Execute can read it
            // without a null check.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to include subareas.
        /// </summary>
        /// <value><c>true</c> if [all sub areas]; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool IncludeSubAreas
        {
            get;
            set;
        }

        #endregion

        ///<summary>
        /// Constructor
        ///</summary>
        public AssetInventoryReportFilter()
        {
            // The filter starts with empty area criteria, so Execute sends a query with no
            // expansion entities.
            Areas = new EntityCriteria();
        }
    }
}
