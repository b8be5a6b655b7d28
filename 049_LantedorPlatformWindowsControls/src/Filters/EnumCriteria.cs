namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Windows.Data.Criterias;

    /// <summary>
    /// Criteria class for List of Enums
    /// </summary>
    /// <typeparam name="T">The type of enum for which the list should be built</typeparam>
    [XmlRoot]
    public class EnumCriteria<T> : EnumCriteriaBase where T : IConvertible
    {
        /// <summary>
        /// Gets the list of selected enums
        /// </summary>
        /// <value>The list of selected enums</value>
        [XmlElement]
        public List<T> Value { get; }

        [XmlIgnore]
        public override IList ItemsList
        {
            // A copy is returned, so changes made through ItemsList do not reach Value.
            get => Value.ToList();
        }

        public EnumCriteria()
        {
            this.Value = new List<T>();
        }

        /// <summary>
        /// Determines whether the specified object contains an enum
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <returns>True when the object contained in the criteria and false otherwise</returns>
        public bool Contains(T value)
        {
            return this.Value.Contains(value);
        }

        /// <summary>
        /// Adds the item in argument too the enumcriteria
        /// </summary>
        /// <param name="item">The item to add</param>
        public override void AddItem(object item)
        {
            // Items that are not both T and an enum are ignored silently, and a value already
            // present is not added twice.
            if (item is T && item is Enum)
            {
                if (!this.Value.Contains((T)item))
                {
                    this.Value.Add((T)item);
                }
            }
        }

        /// <summary>
        /// Builds a summary with the appropriate text to display.
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        /// <returns>CriteriaSummary containing the strings required to display the resquested data.</returns>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            if (this.Value.Count > 0)
            {
                return this.GetSummaryFromValueNames();
            }

            return base.GetSummary(proxy);
        }

        /// <summary>
        /// Removes the item in arguments from the enumcriteria
        /// </summary>
        /// <param name="item">The item to remove</param>
        public override void RemoveItem(object item)
        {
            if (item is T && item is Enum)
            {
                if (this.Value.Contains((T)item))
                {
                    this.Value.Remove((T)item);
                }
            }
        }

        private CriteriaSummary GetSummaryFromValueNames()
        {
            // Build list of replaces
            List<string> resourcesNameList = new List<string>();

            // Iterate over all the selected resources
            IList<T> selectedItems = new List<T>();

            const int maxCriteriaToDisplay = 5;
            int count = 1;
            foreach (T data in this.Value)
            {
                // Duplicates are skipped and values without an enumeration attribute use no slot,
                // so up to five distinct named values are shown.
                if (!selectedItems.Contains(data))
                {
                    var enumerationAttribute = (data as Enum).GetEnumerationAttribute();
                    if (enumerationAttribute != null)
                    {
                        string resourceName = TLanguage.GetString(enumerationAttribute.ResourceId);
                        selectedItems.Add(data);
                        resourcesNameList.Add(resourceName);
                        if (count == maxCriteriaToDisplay)
                        {
                            // We have reached the criteria display item limit.
                            break;
                        }

                        count++;
                    }
                }
            }

            // Sort resources latest so that " ... " shows after all the resource, not in the middle of a resource group.
            resourcesNameList.Sort();

            // Add last chunk off resources
            if ((this.Value.Count - count) > 0)
            {
                resourcesNameList.Add("...");
            }

            List<string> chunks = new List<string>();
            StringBuilder sb = new StringBuilder();

            // Chunk them by max 100 chars per line
            foreach (string name in resourcesNameList)
            {
                if ((sb.Length + name.Length) > 100)
                {
                    chunks.Add(sb.ToString());
                    sb.Clear();
                }

                sb.AppendFormat("{0}, ", name);
            }

            // Remove the trailing ", " if there is one
            if (sb.Length > 2)
            {
                sb = sb.Remove(sb.Length - 2, 2);
            }

            chunks.Add(sb.ToString());

            CriteriaSummary criteriaSummary = new CriteriaSummary();

            foreach (string resource in chunks)
            {
                criteriaSummary.Add(null, resource);
            }

            return criteriaSummary;
        }
    }
}
