namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Configuration used to initialize a <see cref="EnumerationFilter"/>
    /// </summary>
    public abstract class EnumerationFilterConfig
    {
        /// <summary>
        /// Null by default; a derived configuration supplies the values a filter may offer.
        /// </summary>
        public virtual IList<Enum> AcceptedValues => null;
    }
}
