// Written from its callers in 049 (enumeration filters of the entity search: device types, cardholder types, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Offers the values of an enumeration as check boxes (or one choice without multi selection); its value is the
    /// typed list (List&lt;TEnum&gt;) of the values checked.
    /// </summary>
    public class EnumerationFilter : FilterBase
    {
        /// <summary>
        /// Holds one item per offered value in the order SetParameters added them; this order, not
        /// the sorted view, decides which value counts as first when multi selection is turned off.
        /// Each item is hooked to OnItemIsSelectedChanged while it is in this list.
        /// </summary>
        private readonly ObservableCollection<EnumerationItem> m_items = new ObservableCollection<EnumerationItem>();
        private readonly ListBox m_listBox = new ListBox();
        /// <summary>
        /// Null until SetParameters succeeds; while null, RefreshValue sets Value to null instead
        /// of building a typed list.
        /// </summary>
        private Type m_enumType;
        private bool m_enableMultiSelection = true;

        public EnumerationFilter()
        {
            // The view sorts by Priority and then by Name, so the order shown never depends on the
            // order the items were added in, and m_items itself stays unsorted.
            var view = new ListCollectionView(m_items);
            view.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            m_listBox.ItemsSource = view;
            // The template binds each check box two-way to IsSelected, so a click reaches
            // OnItemIsSelectedChanged through the item's event.
            m_listBox.ItemTemplate = BuildItemTemplate();
            Content = m_listBox;
        }

        /// <summary>False to let only one value be checked at a time.</summary>
        public bool EnableMultiSelection
        {
            get { return m_enableMultiSelection; }
            set
            {
                m_enableMultiSelection = value;
                // Only turning the option off changes items; turning it on keeps every check. With
                // A, C and D checked in m_items order, A stays checked and C and D are unchecked.
                if (!value)
                {
                    // Keep the first checked value only.
                    bool found = false;
                    // The snapshot fixes the set before any IsSelected is written, because each
                    // write can run OnItemIsSelectedChanged and RefreshValue.
                    foreach (EnumerationItem item in m_items.Where(i => i.IsSelected).ToList())
                    {
                        item.IsSelected = !found;
                        found = true;
                    }
                }
            }
        }

        /// <summary>
        /// The first parameter is the enumeration, or an <see cref="EnumerationFilterConfig"/> type whose accepted values
        /// are offered; an optional second parameter (an array) limits the values offered. Only values with an
        /// [Enumeration] text are offered.
        /// </summary>
        public override void SetParameters(params object[] objParams)
        {
            // A missing or non-Type first parameter throws before anything is cleared, so the
            // items already offered stay as they were.
            if (objParams == null || objParams.Length == 0 || !(objParams[0] is Type))
            {
                throw new ArgumentException("The first parameter must be an enumeration type or an EnumerationFilterConfig type.");
            }

            var type = (Type)objParams[0];
            // A second parameter that is not an IEnumerable counts as absent, and every value of
            // the enumeration is then offered.
            IEnumerable accepted = objParams.Length > 1 ? objParams[1] as IEnumerable : null;

            if (typeof(EnumerationFilterConfig).IsAssignableFrom(type))
            {
                // Activator needs a public parameterless constructor on the configuration type;
                // its accepted values replace any second parameter.
                var config = (EnumerationFilterConfig)Activator.CreateInstance(type);
                IList<Enum> values = config.AcceptedValues;
                if (values == null || values.Count == 0)
                {
                    throw new NotSupportedException("The configuration accepts no value.");
                }

                accepted = values;
                // The enumeration type comes from the first accepted value; values of another type
                // in the same list are dropped by the filter below.
                type = values[0].GetType();
            }

            if (!type.IsEnum)
            {
                throw new ArgumentException("The first parameter must be an enumeration type or an EnumerationFilterConfig type.");
            }

            // Handlers are removed before Clear so the old items can no longer call back into this
            // filter.
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelectedChanged -= OnItemIsSelectedChanged;
            }

            m_items.Clear();
            m_enumType = type;

            // Only values whose exact type is the enumeration pass; nulls and other types are
            // dropped silently. With accepted {Red, 3, null, Blue} for a Color enumeration, only
            // Red and Blue are offered.
            IEnumerable<Enum> offeredValues = accepted != null
                ? accepted.Cast<object>().Where(v => v != null && v.GetType() == type).Cast<Enum>()
                : Enum.GetValues(type).Cast<Enum>();

            // Distinct stops a value listed twice from giving two check boxes; a null item from
            // BuildEnumerationItem is skipped and never hooked.
            foreach (Enum value in offeredValues.Distinct())
            {
                EnumerationItem item = EnumerationItem.BuildEnumerationItem(value);
                if (item != null)
                {
                    item.IsSelectedChanged += OnItemIsSelectedChanged;
                    m_items.Add(item);
                }
            }

            // Value is rebuilt from the new items so it is a list of the new enumeration type.
            RefreshValue();
        }

        public override void Reset()
        {
            base.Reset();

            // Each uncheck that raises IsSelectedChanged also runs RefreshValue through the
            // handler.
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelected = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (EnumerationItem item in m_items)
                {
                    item.IsSelectedChanged -= OnItemIsSelectedChanged;
                }
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            // A null Value, or one that is not an IList, leaves every item unchecked.
            var selected = Value as IList;
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelected = selected != null && selected.Contains(item.Value);
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();

            if (m_enumType == null)
            {
                Value = null;
                return;
            }

            // The list is built by reflection so Value is a List<TEnum> of the configured
            // enumeration. With Door and Reader checked, Value is a list of that enumeration
            // holding Door and Reader, in m_items order.
            var selected = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m_enumType));
            foreach (EnumerationItem item in m_items.Where(i => i.IsSelected))
            {
                selected.Add(item.Value);
            }

            Value = selected;
        }

        protected override void UpdateWarnings()
        {
            Warnings.Clear();

            var selected = Value as IList;
            // The warning appears only while the filter is applied and nothing is checked.
            if (IsApplied && (selected == null || selected.Count == 0))
            {
                Warnings.Add(new Warning(Title, TLanguage.GetString(4221)));
            }
        }

        protected override void ValidateState()
        {
            var selected = Value as IList;
            // The state is valid only with at least one value checked.
            IsStateValid = selected != null && selected.Count > 0;
        }

        protected override void UpdateSummary()
        {
            List<EnumerationItem> selected = m_items.Where(i => i.IsSelected).ToList();
            // With nothing checked, Summary is null and ShortSummary joins a localized text to the
            // lower-cased title; one value gives its name for both, and several give joined names
            // and a localized count. With three checked, Summary is "A, B, C" and the count format
            // receives 3.
            if (selected.Count == 0)
            {
                Summary = null;
                ShortSummary = TLanguage.GetString(5712) + " " + (string.IsNullOrEmpty(Title) ? null : Title.ToLower());
            }
            else if (selected.Count == 1)
            {
                Summary = selected[0].Name;
                ShortSummary = Summary;
            }
            else
            {
                Summary = string.Join(", ", selected.Select(i => i.Name));
                ShortSummary = string.Format(TLanguage.GetString(1811), selected.Count);
            }
        }

        private void OnItemIsSelectedChanged(object sender, EventArgs e)
        {
            var changed = (EnumerationItem)sender;
            // In single selection, checking one item unchecks the others; those unchecks re-enter
            // this handler with IsSelected false, so this loop does not run again for them.
            if (!m_enableMultiSelection && changed.IsSelected)
            {
                // The snapshot is needed because each uncheck re-enters this handler and runs
                // RefreshValue.
                foreach (EnumerationItem item in m_items.Where(i => i != changed && i.IsSelected).ToList())
                {
                    item.IsSelected = false;
                }
            }

            RefreshValue();
        }

        private static DataTemplate BuildItemTemplate()
        {
            // The template is built with FrameworkElementFactory: one check box per item, its
            // content bound to Name.
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding("Name"));
            return new DataTemplate { VisualTree = checkBox };
        }
    }
}
