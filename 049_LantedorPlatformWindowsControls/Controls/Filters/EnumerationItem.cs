// Written from its callers in 049 (enumeration and entity type filters).
using System;
using System.ComponentModel;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Enums;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>An enum value offered by a filter: its text, image, sort priority and whether it is checked.</summary>
    public class EnumerationItem : INotifyPropertyChanged
    {
        private bool m_isSelected;

        /// <param name="name">The text shown.</param>
        /// <param name="value">The enum value.</param>
        /// <param name="parentType">For a sub type (an access point type), the value it is a sub type of; else null.</param>
        /// <param name="image">The image shown, or null.</param>
        /// <param name="priority">Items sort by priority first, then by name.</param>
        public EnumerationItem(string name, object value, object parentType, ImageSource image, int priority)
        {
            Name = name;
            Value = value;
            ParentType = parentType;
            Image = image;
            Priority = priority;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when <see cref="IsSelected"/> changes.</summary>
        public event EventHandler IsSelectedChanged;

        public string Name { get; private set; }

        public object Value { get; private set; }

        public object ParentType { get; private set; }

        public ImageSource Image { get; private set; }

        public int Priority { get; private set; }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (m_isSelected == value)
                {
                    return;
                }

                m_isSelected = value;

                PropertyChangedEventHandler propertyChanged = PropertyChanged;
                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }

                EventHandler handler = IsSelectedChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The item of an enum value named by its [Enumeration] text; null for a value that has none.</summary>
        public static EnumerationItem BuildEnumerationItem(Enum value)
        {
            if (value == null)
            {
                return null;
            }

            EnumerationAttribute attribute = value.GetEnumerationAttribute();
            if (attribute == null)
            {
                return null;
            }

            return new EnumerationItem(TLanguage.GetString(attribute.ResourceId), value, null, value.GetSmallImage(), 0);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
