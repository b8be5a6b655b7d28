using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.Search.Fields
{
    /// <summary>
    /// Simple implementation of ISearchCriteria Interface.
    /// </summary>
    public class CriteriaField : ISearchCriteria
    {
        #region Public Properties
        public string FieldName { get; set; }

        public object Value { get; set; }

        #endregion

        /// <summary>
        /// Constructor from FilterBase object.
        /// </summary>
        /// <param name="filter">The filter to convert to ISearchCriteria.</param>
        public CriteriaField(FilterBase filter)
        {
            // if filter is applied then construct the criterion object.
            if (filter.IsApplied)
            {
                Value = filter.Value;
                FieldName = filter.FilterName;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CriteriaField()
        {
        }
    }
}
