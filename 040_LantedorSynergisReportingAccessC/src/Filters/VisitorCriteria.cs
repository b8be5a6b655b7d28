using System;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl.Filters
{
    /// <summary>
    /// Visitor reports criteria
    /// </summary>
    [XmlRoot]
    public class VisitorCriteria : EntityCriteria
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VisitorCriteria"/> class.
        /// </summary>
        public VisitorCriteria()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisitorCriteria"/> class.
        /// </summary>
        /// <param name="visitorGuid">The visitor unique identifier.</param>
        public VisitorCriteria(Guid visitorGuid)
            : this()
        {
            // The given visitor becomes the single included entity of the criteria.
            IncludedEntities.Add(visitorGuid);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisitorCriteria"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public VisitorCriteria(VisitorCriteria value) : base(value)
        {
        }

        #endregion
    }
}
