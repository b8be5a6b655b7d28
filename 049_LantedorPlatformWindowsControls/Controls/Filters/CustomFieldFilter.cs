// Written from its callers in 049 (custom field filters of the entity search).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>The custom field values an entity must have.</summary>
    [XmlRoot]
    public class CustomFieldCriteria : Criteria
    {
        /// <summary>
        /// The field is read-only and never replaced; RefreshValue fills a new criteria instead.
        /// XmlIgnore leaves the values out of XML serialization.
        /// </summary>
        private readonly List<CustomFieldFilterValue> m_filterValues = new List<CustomFieldFilterValue>();

        /// <summary>The values searched, one a custom field.</summary>
        [XmlIgnore]
        public List<CustomFieldFilterValue> FilterValues
        {
            get { return m_filterValues; }
        }
    }

    /// <summary>
    /// A text box per custom field of an entity type; its value is a <see cref="CustomFieldCriteria"/> of the
    /// boxes filled (a text matched as contained, a number or a date as equal).
    /// </summary>
    public class CustomFieldFilter : FilterBase
    {
        /// <summary>
        /// One box per searchable field, keyed by the field. The panel holds a label followed by
        /// the box for each field.
        /// </summary>
        private readonly Dictionary<ICustomField, TextBox> m_boxes = new Dictionary<ICustomField, TextBox>();
        private readonly StackPanel m_panel = new StackPanel();

        public CustomFieldFilter()
        {
            Content = m_panel;
            Value = new CustomFieldCriteria();
        }

        /// <summary>The entity type whose custom fields are offered.</summary>
        public EntityType EntityType { get; private set; }

        /// <summary>The parameter is the entity type whose custom fields are offered.</summary>
        public override void SetParameters(params object[] objParams)
        {
            // The first parameter must be an EntityType; a missing parameter or any other type
            // throws.
            if (objParams == null || objParams.Length == 0 || !(objParams[0] is EntityType))
            {
                throw new ArgumentException("An entity type is expected.");
            }

            EntityType = (EntityType)objParams[0];

            // Old boxes are unhooked before they are dropped, so they can no longer rebuild Value.
            foreach (TextBox box in m_boxes.Values)
            {
                box.TextChanged -= OnTextChanged;
            }

            m_boxes.Clear();
            m_panel.Children.Clear();

            IDatastoreProxy proxy = Workspace != null ? Workspace.Proxy : null;
            // With no workspace or proxy, the panel stays empty and Value is left unchanged.
            if (proxy == null)
            {
                return;
            }

            // Fields come from the proxy for the current user; the same field returned twice would
            // make Add throw.
            foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(proxy, EntityType, true, proxy.CurrentUserGuid))
            {
                if (customField.ValueType == CustomFieldType.Image)
                {
                    // Pictures cannot be searched.
                    continue;
                }

                var box = new TextBox { Margin = new Thickness(0, 0, 0, 4) };
                box.TextChanged += OnTextChanged;
                m_boxes.Add(customField, box);
                m_panel.Children.Add(new TextBlock { Text = customField.Name });
                m_panel.Children.Add(box);
            }

            // Rebuilds Value from the new boxes, which are all empty, so it holds no values.
            RefreshValue();
        }

        public override void Reset()
        {
            base.Reset();
            foreach (TextBox box in m_boxes.Values)
            {
                // Each cleared box raises TextChanged, which rebuilds Value; blank text never sets
                // IsApplied.
                box.Text = string.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (TextBox box in m_boxes.Values)
                {
                    box.TextChanged -= OnTextChanged;
                }
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            // The criteria is read once here. Setting a box's text raises TextChanged, which
            // replaces Value, but the later boxes still read this original object.
            var criteria = Value as CustomFieldCriteria;
            if (criteria != null)
            {
                foreach (KeyValuePair<ICustomField, TextBox> pair in m_boxes)
                {
                    CustomFieldFilterValue filterValue = criteria.FilterValues.FirstOrDefault(v => v.CustomField == pair.Key.Guid);
                    // A field with no value in the criteria gets an empty box; a null value also
                    // converts to an empty string.
                    string text = filterValue != null ? Convert.ToString(filterValue.Value) : string.Empty;
                    if (pair.Value.Text != text)
                    {
                        pair.Value.Text = text;
                    }
                }
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();

            var criteria = new CustomFieldCriteria();
            foreach (KeyValuePair<ICustomField, TextBox> pair in m_boxes)
            {
                string text = pair.Value.Text;
                // Blank or whitespace-only boxes add no value.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Text fields match as contained, other types exactly. For example, "  Sales "
                    // in a text field gives "Sales" with Contains, and "3" in a number field gives
                    // "3" with Exact.
                    criteria.FilterValues.Add(new CustomFieldFilterValue(pair.Key.Guid, text.Trim())
                    {
                        SearchMode = pair.Key.ValueType == CustomFieldType.Text ? StringSearchMode.Contains : StringSearchMode.Exact,
                    });
                }
            }

            Value = criteria;
        }

        protected override void UpdateSummary()
        {
            var criteria = Value as CustomFieldCriteria;
            // With no values, both summaries are cleared.
            if (criteria == null || criteria.FilterValues.Count == 0)
            {
                Summary = null;
                ShortSummary = null;
                return;
            }

            // Built from the boxes, which give the same trimmed non-blank texts as the criteria;
            // for example "Department: Sales, Floor: 3".
            Summary = string.Join(", ", m_boxes.Where(p => !string.IsNullOrWhiteSpace(p.Value.Text)).Select(p => p.Key.Name + ": " + p.Value.Text.Trim()));
            ShortSummary = Summary;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // A non-blank edit made outside setup marks the filter as applied; clearing a box
            // never unsets it.
            if (!string.IsNullOrWhiteSpace(((TextBox)sender).Text) && !IsInSetup)
            {
                IsApplied = true;
            }

            RefreshValue();
        }
    }
}
