/*
 * Holds a card-format field definition behind dependency properties so dialogs can bind to and
 * edit it without touching the definition directly. The protected constructor copies the
 * definition's values into the properties. Edits stay on the wrapper until AcceptChanges writes
 * them back into that same definition object, which GetFormatField does before returning it.
 * Changing ValueRepresentation clears the fixed value and recomputes its maximum length, except
 * while that constructor is copying. Subclasses add their own properties, build a fresh definition
 * in Clone and use CopyBaseInformation to copy the shared values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Class use for databinding
    /// </summary>
    /// <remarks>
    /// Each autoproperty in this object must have a default value. The object structure with
    /// XamlReader will sometimes call the setter of an autoproperty that has its value missing
    /// (null) then ArguementNullException will be thrown.
    /// </remarks>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class FormatFieldWrapper : DependencyObject, ICloneable, IComparable<FormatFieldWrapper>
    {
        /// <summary>
        /// True only inside the constructor that takes a definition, so the ValueRepresentation
        /// callback raised by copying the definition's representation does not wipe the fixed value
        /// copied next. The parameterless constructor never sets it, so it stays false there.
        /// </summary>
        private readonly bool m_isInitializing;

        /// <summary>
        /// The representations offered to the user, in this order. Each instance gets its own list,
        /// exposed read-only through ValueRepresentationItems.
        /// </summary>
        private readonly ReadOnlyCollection<FormatFieldValue.ValueRepresentation> m_valueRepresentationItems = new ReadOnlyCollection<FormatFieldValue.ValueRepresentation>
                                                                                                               (
                                                                                                                new List<FormatFieldValue.ValueRepresentation>()
                                                                                                                    {
                                                                                                                        FormatFieldValue.ValueRepresentation.Decimal,
                                                                                                                        FormatFieldValue.ValueRepresentation.Hexadecimal,
                                                                                                                        FormatFieldValue.ValueRepresentation.TextualData
                                                                                                                    }
                                                                                                               );

        #region Use in real code
        /// <summary>
        /// Each subclass shown builds the copy through its parameterless constructor, so the clone
        /// never shares the original's definition.
        /// </summary>
        public abstract object Clone();



        /// <summary>
        /// A plain property, not a dependency property: it is the object AcceptChanges writes into
        /// and GetFormatField returns, and it stays null for wrappers built without one.
        /// </summary>
        public FormatFieldDefinition Definition { get; set; }

        public ReadOnlyCollection<FormatFieldValue.ValueRepresentation> ValueRepresentationItems { get { return m_valueRepresentationItems; } }
        #endregion

        #region Properties

        public bool Fixed
        {
            get { return (bool)GetValue(FixedProperty); }
            set { SetValue(FixedProperty, value); }
        }

        public bool IsIncremental
        {
            get { return (bool)GetValue(IsIncrementalProperty); }
            set { SetValue(IsIncrementalProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public int Order
        {
            get { return (int)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public FormatFieldValue.ValueRepresentation ValueRepresentation
        {
            get { return (FormatFieldValue.ValueRepresentation)GetValue(ValueRepresentationProperty); }
            set { SetValue(ValueRepresentationProperty, value); }
        }
        #endregion

        #region Fixed information

        /// <summary>
        /// Value should be in the same format as the one the user specified to the ValueRepresentation field.
        /// </summary>
        public string FieldFixedValue
        {
            get { return (string)GetValue(FieldFixedValueProperty); }
            set { SetValue(FieldFixedValueProperty, value); }
        }

        /// <summary>
        /// Maximum number of character the user can enter in the FieldFixedValue.
        /// </summary>
        public int FieldFixedValueMaxLength
        {
            get { return (int)GetValue(FieldFixedValueMaxLengthProperty); }
            set { SetValue(FieldFixedValueMaxLengthProperty, value); }
        }
        #endregion

        #region Incremental information

        public string MinRange
        {
            get { return (string)GetValue(MinRangeProperty); }
            set { SetValue(MinRangeProperty, value); }
        }

        public string MaxRange
        {
            get { return (string)GetValue(MaxRangeProperty); }
            set { SetValue(MaxRangeProperty, value); }
        }
        #endregion

        #region Dependency properties

        public static readonly DependencyProperty FixedProperty = DependencyProperty.Register("Fixed", typeof(bool), typeof(FormatFieldWrapper), new PropertyMetadata(false));
        public static readonly DependencyProperty IsIncrementalProperty = DependencyProperty.Register("IsIncremental", typeof(bool), typeof(FormatFieldWrapper), new PropertyMetadata(false));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FormatFieldWrapper), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(int), typeof(FormatFieldWrapper), new PropertyMetadata(0));

        /// <summary>
        /// The Decimal default matches the default of FieldFixedValueMaxLength below. The callback
        /// fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty ValueRepresentationProperty = DependencyProperty.Register("ValueRepresentation", typeof(FormatFieldValue.ValueRepresentation), typeof(FormatFieldWrapper), new PropertyMetadata(FormatFieldValue.ValueRepresentation.Decimal, OnPropertyValueRepresentationChanged));

        public static readonly DependencyProperty FieldFixedValueProperty = DependencyProperty.Register("FieldFixedValue", typeof(string), typeof(FormatFieldWrapper), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The default limit is computed for Decimal, the default representation, so a new
        /// wrapper's limit agrees with its representation before any change.
        /// </summary>
        public static readonly DependencyProperty FieldFixedValueMaxLengthProperty = DependencyProperty.Register("FieldFixedValueMaxLength", typeof(int), typeof(FormatFieldWrapper), new PropertyMetadata(FormatFieldValue.GetMaximumAllowableCharacters(FormatFieldValue.ValueRepresentation.Decimal, 256)));

        public static readonly DependencyProperty MinRangeProperty = DependencyProperty.Register("MinRange", typeof(string), typeof(FormatFieldWrapper), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MaxRangeProperty = DependencyProperty.Register("MaxRange", typeof(string), typeof(FormatFieldWrapper), new PropertyMetadata(string.Empty));
        #endregion

        #region Public methods

        /// <summary>
        /// Throws ArgumentException, not ArgumentNullException, for a null definition. It copies
        /// every shared value. The fixed value is copied only when the definition is fixed and is
        /// empty otherwise, and the length limit comes from the definition's representation. The
        /// finally clears the flag even if a getter throws, so later representation changes behave
        /// normally.
        /// </summary>
        protected FormatFieldWrapper(FormatFieldDefinition formatField) : this()
        {
            if (formatField != null)
            {
                Definition = formatField;
            }
            else
            {
                throw new ArgumentException("Cannot create a new FormatField abstract object with a null FormatField reference.");
            }

            try
            {
                m_isInitializing = true;

                Name = Definition.Name;
                Order = Definition.Order;

                IsIncremental = Definition.AcceptsRange;
                Fixed = Definition.Fixed;

                ValueRepresentation = Definition.Representation;
                FieldFixedValue = Fixed ? Definition.FieldFixedValue : string.Empty;
                FieldFixedValueMaxLength = FormatFieldValue.GetMaximumAllowableCharacters(Definition.Representation, 256);

                MinRange = Definition.MinRange;
                MaxRange = Definition.MaxRange;
            }
            finally
            {
                m_isInitializing = false;
            }
        }
        /// <summary>
        /// Used by subclass constructors that assign Definition themselves; otherwise Definition
        /// stays null.
        /// </summary>
        protected FormatFieldWrapper()
        {
        }

        /// <summary>
        /// The metadata needs a static callback; this one forwards to the virtual instance method
        /// so subclasses can override the reaction.
        /// </summary>
        private static void OnPropertyValueRepresentationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FormatFieldWrapper formatField)
            {
                formatField.OnValueRepresentationChanged();
            }
        }

        /// <summary>
        /// Does nothing when Definition is null. For Wiegand fields the fixed value is first
        /// normalised on the wrapper itself, so the bound UI shows the stored form. In Hexadecimal,
        /// for example, " 00ab " is trimmed to "00ab", loses its leading zeros and becomes "AB".
        /// Every shared value is then written back. The fixed value is stored only when Fixed is
        /// set and the range only when IsIncremental is set; otherwise they are stored empty.
        /// </summary>
        public virtual void AcceptChanges()
        {
            if (Definition != null)
            {
                if (Definition is WiegandFieldDefinition)
                {
                    FieldFixedValue = FieldFixedValue.Trim();
                    if (FormatFieldValue.IsNumericalRepresentation(ValueRepresentation))
                    {
                        // remove leading '0'
                        FieldFixedValue = FormatFieldValue.TrimAndRemoveLeadingZeros(FieldFixedValue);

                        // Force uppercase for now - THIS IS A HACK
                        switch (ValueRepresentation)
                        {
                            case FormatFieldValue.ValueRepresentation.Decimal:
                                // No validation needed.
                                break;
                            case FormatFieldValue.ValueRepresentation.Hexadecimal:
                                FieldFixedValue = FieldFixedValue.ToUpper();
                                break;
                        }
                    }
                }

                // User input need to be validate before this point
                Definition.Name = Name;
                Definition.Order = Order;

                Definition.AcceptsRange = IsIncremental;
                Definition.Fixed = Fixed;

                Definition.Representation = ValueRepresentation;
                // value should be already validated
                Definition.FieldFixedValue = Fixed ? FieldFixedValue : string.Empty;

                // value should be already validated
                Definition.MinRange = IsIncremental ? MinRange : string.Empty;
                Definition.MaxRange = IsIncremental ? MaxRange : string.Empty;
            }
        }

        /// <summary>
        /// Orders fields by ascending Order, so a sort puts them in their configured sequence;
        /// equal Orders compare as 0.
        /// </summary>
        public int CompareTo(FormatFieldWrapper other)
        {
            return Order.CompareTo(other.Order);
        }

        /// <summary>
        /// Commits pending edits first, so the returned definition reflects the UI. It is the same
        /// object the wrapper was built with, now changed in place.
        /// </summary>
        public FormatFieldDefinition GetFormatField()
        {
            AcceptChanges();
            return Definition;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Copies every shared value except Definition and FieldFixedValueMaxLength.
        /// ValueRepresentation must be set before FieldFixedValue: on the target, whose flag is
        /// false, a changed representation clears the fixed value and recomputes its limit, and the
        /// fixed value copied afterwards survives that. If the representation stays Decimal, no
        /// callback runs and the default limit already matches.
        /// </summary>
        protected void CopyBaseInformation(FormatFieldWrapper formatField)
        {
            formatField.Fixed = Fixed;
            formatField.Name = Name;
            formatField.Order = Order;

            formatField.ValueRepresentation = ValueRepresentation;
            formatField.FieldFixedValue = FieldFixedValue;

            formatField.IsIncremental = IsIncremental;
            formatField.MinRange = MinRange;
            formatField.MaxRange = MaxRange;
        }

        /// <summary>
        /// A fixed value typed in one representation is not valid in another, so it is cleared and
        /// the character limit is recomputed for the new one. During the copying constructor both
        /// values are set explicitly instead.
        /// </summary>
        protected virtual void OnValueRepresentationChanged()
        {
            if (!m_isInitializing)
            {
                FieldFixedValue = string.Empty;

                FieldFixedValueMaxLength = FormatFieldValue.GetMaximumAllowableCharacters(ValueRepresentation, 256);
            }
        }
        #endregion
    }
}
