// Written from its users in 054 (the transfer type, recurrence and snapshot format pickers).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A combo box of enumeration values: the values added to Enumerations, or, while none are added, every value
    /// of the type of the value it is bound to.
    /// </summary>
    public class EnumComboBox : ComboBox
    {
        public EnumComboBox()
        {
            Enumerations.CollectionChanged += OnEnumerationsChanged;
        }

        /// <summary>Gets the values offered.</summary>
        public ObservableCollection<Enum> Enumerations { get; } = new ObservableCollection<Enum>();

        private void OnEnumerationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ItemsSource = Enumerations;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            DataContextChanged += (sender, args) => OfferTypeOf(SelectedItem ?? SelectedValue);
        }

        /// <summary>Offers every value of the type of the current value when no values were added.</summary>
        private void OfferTypeOf(object value)
        {
            if (Enumerations.Count == 0 && value is Enum && ItemsSource == null)
                ItemsSource = Enum.GetValues(value.GetType());
        }

        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectedItemProperty || e.Property == SelectedValueProperty)
                OfferTypeOf(e.NewValue);
        }

        private Type m_enumeration;

        /// <summary>Gets or sets the enumeration type whose every value is offered while no values are added (039's
        /// synchronization schedule dialog).</summary>
        public Type Enumeration
        {
            get { return m_enumeration; }
            set
            {
                m_enumeration = value;
                if (value != null && Enumerations.Count == 0)
                    ItemsSource = Enum.GetValues(value);
            }
        }
    }
}
