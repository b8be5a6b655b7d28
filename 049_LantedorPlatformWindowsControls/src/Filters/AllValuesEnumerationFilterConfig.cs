/*
 * Builds, once at construction, the list of values a filter accepts: every value of T that carries
 * an enumeration attribute, minus any UnitType value that the feature availability manager reports
 * as unavailable.
 */
namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Windows.Data.FeatureManager;

    /// <summary>
    /// Configuration used to initialize a <see cref="EnumerationFilter"/> to display all possible value of an enumeration
    /// </summary>
    /// <typeparam name="T">Any enumeration type</typeparam>
    public class AllValuesEnumerationFilterConfig<T> : EnumerationFilterConfig
    {
        private readonly List<Enum> m_acceptedValues = new List<Enum>();

        public override IList<Enum> AcceptedValues => m_acceptedValues;

        public AllValuesEnumerationFilterConfig()
        {
            var myType = typeof(T);

            var isEnumType = myType.IsEnum;
            // This is checked at run time because the generic parameter has no enum constraint, so
            // any non-enum T fails here before the list is built.
            if (!isEnumType)
            {
                throw new NotSupportedException("This class is meant to be used with a type T which is an enum.");
            }

            foreach (Enum item in myType.GetEnumValues())
            {
                // The cast through object is only reached when T is UnitType, so it cannot fail.
                if (myType == typeof(UnitType) && !FeatureAvailabilityManager.Instance.IsAvailable((UnitType)(object)item))
                {
                    continue;
                }

                if (item.GetEnumerationAttribute() != null)
                {
                    m_acceptedValues.Add(item);
                }
            }
        }
    }
}
