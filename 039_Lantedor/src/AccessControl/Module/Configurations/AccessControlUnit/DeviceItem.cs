using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;

using Lantedor.Platform.Routables;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// Item describing a device.
    /// </summary>
    public class DeviceItem : EntityItem
    {
        #region Static Fields

        /// <summary>
        /// AssociatedToSorting dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty AssociatedToSortingProperty = DependencyProperty.Register("AssociatedToSorting", typeof(string), typeof(DeviceItem));

        /// <summary>
        /// Description dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(DeviceItem));

        /// <summary>
        /// DeviceState dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty DeviceStateProperty = DependencyProperty.Register("DeviceState", typeof(string), typeof(DeviceItem));

        /// <summary>
        /// DeviceType dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty DeviceTypeProperty = DependencyProperty.Register("DeviceType", typeof(DeviceType), typeof(DeviceItem));

        /// <summary>
        /// SortingName dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty SortingNameProperty = DependencyProperty.Register("SortingName", typeof(string), typeof(DeviceItem));

        /// <summary>
        /// PhysicalName dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty PhysicalNameProperty = DependencyProperty.Register("PhysicalName", typeof(string), typeof(DeviceItem));

        /// <summary>
        /// AssociatedTo dependency property. See <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty AssociatedToProperty = DependencyProperty.Register("AssociatedTo", typeof(ObservableCollection<EntityItem>), typeof(DeviceItem));

        #endregion

        #region Properties

        /// <summary>
        /// String version of AssociatedTo used for sorting purposes.
        /// </summary>
        public string AssociatedToSorting
        {
            get => (string)GetValue(AssociatedToSortingProperty);
            set => SetValue(AssociatedToSortingProperty, value);
        }

        /// <summary>
        /// Entities this device is associated to (io link, doors, ...).
        /// </summary>
        public ObservableCollection<EntityItem> AssociatedTo
        {
            get => (ObservableCollection<EntityItem>)GetValue(AssociatedToProperty);
            set => SetValue(AssociatedToProperty, value);
        }

        /// <summary>
        /// Description of the device.
        /// </summary>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// String representation of the device state.
        /// </summary>
        public string DeviceState
        {
            get => (string)GetValue(DeviceStateProperty);
            set => SetValue(DeviceStateProperty, value);
        }

        /// <summary>
        /// Type of the device.
        /// </summary>
        public DeviceType DeviceType
        {
            get => (DeviceType)GetValue(DeviceTypeProperty);
            set => SetValue(DeviceTypeProperty, value);
        }

        /// <summary>
        /// Custom sorting name.
        /// </summary>
        public string SortingName
        {
            get => (string)GetValue(SortingNameProperty);
            set => SetValue(SortingNameProperty, value);
        }

        /// <summary>
        /// PhysicalName of the device. (LNL-1320-B vertx badge reader)
        /// </summary>
        public string PhysicalName
        {
            get => (string)GetValue(PhysicalNameProperty);
            set => SetValue(PhysicalNameProperty, value);
        }

        /// <summary>
        /// Gets or sets whether or not to trim the name from the physical device name.
        /// </summary>
        public bool TrimName { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy">The proxy the previous was created with.</param>
        /// <param name="entityGuid">The entity guid of the previous item.</param>
        public DeviceItem(IDatastoreProxy proxy, Guid entityGuid)
            : base(proxy, entityGuid)
        {
            // Devices always show their status in the list.
            ShowStatus = true;
        }

        #endregion

        /// <summary>
        /// Add associated entities
        /// </summary>
        public void AddAssociatedTo(IList<Guid> guids)
        {
            ObservableCollection<EntityItem> entityItems = new ObservableCollection<EntityItem>();

            if (AssociatedTo != null)
            {
                foreach (EntityItem entityItem in AssociatedTo)
                {
                    entityItems.Add(entityItem);
                }
            }

            foreach (var guid in guids)
            {
                // Guids are appended without checking for duplicates, so the same entity can be
                // listed twice.
                entityItems.Add(new EntityItem(Proxy, guid));
            }

            // A new collection is assigned rather than adding to the existing one, so the property
            // value changes and bindings on AssociatedTo are notified.
            AssociatedTo = new ObservableCollection<EntityItem>(entityItems);
            RefreshAssociatedToSorting();
        }

        /// <summary>
        /// Clear associated entities.
        /// </summary>
        public void ClearAssociatedTo()
        {
            AssociatedTo = new ObservableCollection<EntityItem>();
            RefreshAssociatedToSorting();
        }

        /// <summary>
        /// Retrieves the name of the device.
        /// </summary>
        protected override string RetrieveName()
        {
            string name = base.RetrieveName();

            // Trimming applies only when the name still equals the physical hardware name,
            // ignoring surrounding whitespace, so a name the user renamed is never shortened.
            if (TrimName && (!string.IsNullOrEmpty(name)) && (PhysicalName == name.Trim()))
            {
                string[] separator = { " - " };

                // Names starting with "VertX" drop the first two " - " separated parts, keeping
                // the rest even if it has more separators; with fewer than three parts the name
                // stays as is.
                if (name.StartsWith("VertX"))
                {
                    string[] splittedName = name.Split(separator, 3, StringSplitOptions.None);
                    if (splittedName.Length == 3)
                    {
                        name = splittedName[2];
                    }
                }
                else
                {
                    // Other names keep only the text after the last " - "; a separator at the very
                    // end leaves the name unchanged so it never becomes empty.
                    int index = name.LastIndexOf(" - ", StringComparison.InvariantCulture);
                    if (index != -1)
                    {
                        int substringIndex = index + 3;
                        if (name.Length > substringIndex)
                        {
                            name = name.Substring(index + 3);
                        }
                    }
                }                
            }

            // The "Device" prefix sorts plain devices apart from interface modules, which use
            // "Interface".
            SortingName = "Device" + ReplaceNumberDigitsWithSortableString(name);

            return name;
        }

        /// <summary>
        /// Replaces all the digits sequence by a number that represents the number of digits followed by the digits themselves.
        /// This should make the digits related values sortable alphanumerically, up to 10E9 occurrences.
        /// </summary>
        protected string ReplaceNumberDigitsWithSortableString(string s)
        {
            StringBuilder result = new StringBuilder(s.Length);
            for (int idx = 0; idx < s.Length;)
            {
                char c = s[idx];
                if (char.IsDigit(c))
                {
                    // Leading zeros are skipped so "007" and "7" encode alike; a run of only zeros
                    // leaves a zero-length sequence, encoded as "11".
                    for (; idx < s.Length && s[idx] == '0'; idx++) ;
                    int startSequenceIndex = idx;
                    // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0-9.
                    for (; idx < s.Length && char.IsDigit(s, idx); idx++) ;
                    int s_length = idx - startSequenceIndex;
                    string digitCount = s_length.ToString();
                    // The length of the digit count goes first, so counts with more digits sort
                    // later: "12" becomes "1" + "2" + "12" = "1212", and "9" becomes "119", which
                    // sorts before it.
                    result.Append(digitCount.Length);
                    result.Append(digitCount);
                    result.Append(s, startSequenceIndex, s_length);
                }
                else
                {
                    result.Append(c);
                    idx++;
                }
            }
            
            return result.ToString();
        }

        private void RefreshAssociatedToSorting()
        {
            // One link sorts by its name, several by their count as text; note "10" sorts before
            // "2".
            if ((AssociatedTo != null) && (AssociatedTo.Count == 1))
            {
                AssociatedToSorting = AssociatedTo[0].Name;
                return;
            }

            if ((AssociatedTo != null) && (AssociatedTo.Count > 1))
            {
                AssociatedToSorting = AssociatedTo.Count.ToString();
                return;
            }

            // Null or empty AssociatedTo sorts as an empty string, ahead of all names.
            AssociatedToSorting = string.Empty;
        }
    }
}
