/*
 * Keeps an editable copy of a card format definition for a WPF dialog. Simple values live in
 * dependency properties; fields and parity checks live in wrapper collections, each with a default
 * view sorted by the wrapper's Order or Priority. LoadNewCardFormat, which the typed constructors
 * call, copies a definition into these. GetCardFormat builds a new definition back out of them
 * through FromUi. The add, move and remove methods change the 1-based Order and Priority numbers
 * of neighbouring wrappers so the numbers stay in step, and two value converters turn a bit length
 * and a nullable long into display text.
 */
using Lantedor.AccessControl;
using Lantedor.AccessControl.DataModel;
using Lantedor.AccessControl.Utils;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Sdk;
using Lantedor.Sentinel.Credentials;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Wrapper of a Card Format
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CardFormatWrapper : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Holds the definition being edited, and is replaced wholesale by LoadNewCardFormat and
        /// FromUi. Only its FormatID is read back when rebuilding, so the ID survives edits.
        /// </summary>
        private readonly Ref<global::Lantedor.Sentinel.Credentials.CardFormatDefinition> m_cardFormatDefinition;
        /// <summary>
        /// Default views over the two collections. Display order comes from their sort
        /// descriptions, not from the position of items in the collections.
        /// </summary>
        private readonly ICollectionView m_formatFieldsView;
        private readonly ICollectionView m_parityChecksView;
        private readonly ObservableCollection<FormatFieldWrapper> m_obsFormatFields;
        private readonly SortableObservableCollection<ParityCheckWrapper> m_obsParityChecks;

        #endregion Fields

        #region Public Static Properties

        /// <summary>
        /// Bounds for the format length, exposed as static properties so they can be bound or read.
        /// The FormatLength setter itself does not check them.
        /// </summary>
        public static int FormatLengthMaxValue
        {
            get { return 512; }
        }

        public static int FormatLengthMinValue
        {
            get { return 8; }
        }

        #endregion Public Static Properties

        #region Public Properties

        /// <summary>
        /// Format Type
        /// </summary>
        public CardFormatType CardFormatType
        {
            get { return (CardFormatType)GetValue(CardFormatTypeProperty); }
            set { SetValue(CardFormatTypeProperty, value); }
        }

        public string CodeFormatString
        {
            get { return (string)GetValue(CodeFormatStringProperty); }
            set { SetValue(CodeFormatStringProperty, value); }
        }

        /// <summary>
        /// Format Description
        /// </summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public ObservableCollection<FormatFieldWrapper> FormatFields
        {
            get { return m_obsFormatFields; }
        }

        public ICollectionView FormatFieldsView
        {
            get { return m_formatFieldsView; }
        }

        /// <summary>
        /// Format Length
        /// </summary>
        public int FormatLength
        {
            get { return (int)GetValue(FormatLengthProperty); }
            set { SetValue(FormatLengthProperty, value); }
        }

        /// <summary>
        /// Format title
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public SortableObservableCollection<ParityCheckWrapper> ParityChecks
        {
            get { return m_obsParityChecks; }
        }

        public ICollectionView ParityChecksView
        {
            get { return m_parityChecksView; }
        }

        /// <summary>
        /// Shows whether we are creating a card format or editing it
        /// </summary>
        public bool IsCreating
        {
            get { return (bool)GetValue(IsCreatingProperty); }
            set { SetValue(IsCreatingProperty, value); }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Creates a card format wrapper with an empty card format
        /// </summary>
        public CardFormatWrapper()
        {
            // Starts from an empty definition, so FromUi can read a FormatID even when no format
            // was loaded.
            m_cardFormatDefinition = new Ref<global::Lantedor.Sentinel.Credentials.CardFormatDefinition>(new global::Lantedor.Sentinel.Credentials.CardFormatDefinition());

            m_obsParityChecks = new SortableObservableCollection<ParityCheckWrapper>();
            m_obsFormatFields = new ObservableCollection<FormatFieldWrapper>();

            // The default view is shared by every binding to the same collection. Sorting it here
            // sets the order those bindings see.
            m_formatFieldsView = CollectionViewSource.GetDefaultView(m_obsFormatFields);
            // Sorting uses the dependency property name, so fields show by Order no matter where
            // they sit in the collection.
            m_formatFieldsView.SortDescriptions.Add(new System.ComponentModel.SortDescription(FormatFieldWrapper.OrderProperty.Name, System.ComponentModel.ListSortDirection.Ascending));

            m_parityChecksView = CollectionViewSource.GetDefaultView(m_obsParityChecks);
            m_parityChecksView.SortDescriptions.Add(new System.ComponentModel.SortDescription(ParityCheckWrapper.PriorityProperty.Name, System.ComponentModel.ListSortDirection.Ascending));
        }

        /// <summary>
        /// Classic card format
        /// </summary>
        /// <param name="cardFormat"></param>
        public CardFormatWrapper(Sentinel.Credentials.CardFormat cardFormat)
            : this()
        {
            // The parameterless constructor leaves IsCreating at its metadata default of true.
            // Loading an existing format marks the wrapper as editing instead.
            IsCreating = false;
            // Converts the classic card format into a definition first, then goes through the same
            // load path as the other constructor.
            LoadNewCardFormat(new global::Lantedor.Sentinel.Credentials.CardFormatDefinition(cardFormat));
        }

        /// <summary>
        /// This is a full blown card format
        /// </summary>
        /// <param name="cardFormat"></param>
        public CardFormatWrapper(global::Lantedor.Sentinel.Credentials.CardFormatDefinition cardFormat)
            : this()
        {
            IsCreating = false;
            LoadNewCardFormat(cardFormat);
        }

        #endregion Constructors

        #region Public methods

        public void AddField(FormatFieldWrapper formatField)
        {
            // Order is set to Count + 1, so the new field sorts last when orders run 1..n. For
            // example, with three fields the new one gets 4.
            formatField.Order = FormatFields.Count + 1;
            FormatFields.Add(formatField);
        }

        public void AddParityCheck(ParityCheckWrapper parityCheck)
        {
            // Same rule as AddField: with two checks, the new one gets priority 3 and sorts last.
            parityCheck.Priority = ParityChecks.Count + 1;
            ParityChecks.Add(parityCheck);
        }

        /// <summary>
        /// Get the card format definition
        /// </summary>
        /// <returns></returns>
        public global::Lantedor.Sentinel.Credentials.CardFormatDefinition GetCardFormat()
        {
            // Rebuilds the definition from the current UI values first, so each call returns a
            // fresh definition with all edits so far.
            FromUi();
            return m_cardFormatDefinition.Value;
        }

        public void LoadNewCardFormat(global::Lantedor.Sentinel.Credentials.CardFormatDefinition cardFormat)
        {
            // Swap gets a function that ignores the previous definition, and Value is read
            // afterwards as the format to show.
            m_cardFormatDefinition.Swap(previousFormatDefn => cardFormat);
            global::Lantedor.Sentinel.Credentials.CardFormatDefinition format = m_cardFormatDefinition.Value;

            // Copies the simple values into the dependency properties before the collections are
            // rebuilt.
            ToUi(format);
            // Clearing drops the wrappers of any previously loaded format, so loading twice does
            // not duplicate entries.
            FormatFields.Clear();
            foreach (FormatFieldDefinition field in format.Fields)
            {
                // The wrapper is picked by runtime type, and the first test that matches wins. A
                // field matching none of the four tests gets no wrapper and is left out of
                // FormatFields, and so out of the next GetCardFormat.
                if (field is WiegandFieldDefinition)
                {
                    FormatFields.Add(new WiegandFieldWrapper(field as WiegandFieldDefinition));
                }
                else if (field is SizedABAFieldDefinition)
                {
                    FormatFields.Add(new SizedABAFieldWrapper(field as SizedABAFieldDefinition));
                }
                else if (field is ABADelimiterDefinition)
                {
                    FormatFields.Add(new DelimiterABAWrapper(field as ABADelimiterDefinition));
                }
                else if (field is DelimitedABAFieldDefinition)
                {
                    FormatFields.Add(new DelimitedABAFieldWrapper(field as DelimitedABAFieldDefinition));
                }
            }

            ParityChecks.Clear();
            foreach (CardFormatDefinition.ParityCheck parityCheck in format.ParityChecks)
            {
                // Each check is wrapped in its mutable form, and FromUi turns it back with
                // ofMutable.
                ParityChecks.Add(new ParityCheckWrapper(parityCheck.toMutable()));
            }

            //Update priority
            int position = 1;
            // Sorts with the collection's own Sort, then renumbers priorities 1..n in that
            // sequence. Any gaps or duplicates in the loaded data are therefore replaced by
            // contiguous numbers.
            ParityChecks.Sort();
            foreach (ParityCheckWrapper parityCheck in ParityChecks)
            {
                parityCheck.Priority = position;
                position += 1;
            }

            // Refresh makes both views apply their sort again after the bulk changes above.
            m_parityChecksView.Refresh();
            m_formatFieldsView.Refresh();
        }

        /// <summary>
        /// Moves a format field down
        /// </summary>
        /// <returns>True if the field was moved down, false otherwise (field is already the last one)</returns>
        public bool MoveFieldDown(FormatFieldWrapper formatField)
        {
            // IsLastField takes Max over FormatFields, which throws on an empty collection, so the
            // field list must not be empty.
            if (!IsLastField(formatField))
            {
                if (FormatFields.Count >= 2)
                {
                    foreach (FormatFieldWrapper field in FormatFields)
                    {
                        // Swaps places with the field whose Order is one higher. For orders 1, 2,
                        // 3, moving field 2 down makes field 3 become 2 and field 2 become 3.
                        if (field.Order == formatField.Order + 1)
                        {
                            field.Order -= 1;
                            break;
                        }
                    }
                }
                // The moved field is incremented even when no neighbour with Order + 1 was found.
                formatField.Order += 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves a format field up
        /// </summary>
        /// <returns>True if the field was moved up, false otherwise (field is already the first one)</returns>
        public bool MoveFieldUp(FormatFieldWrapper formatField)
        {
            if (!IsFirstField(formatField))
            {
                if (FormatFields.Count >= 2)
                {
                    foreach (FormatFieldWrapper field in FormatFields)
                    {
                        // Mirror of MoveFieldDown: the field one place above is pushed down. For
                        // orders 1, 2, 3, moving 3 up gives the old 2 the value 3 and the moved
                        // field 2.
                        if (field.Order == formatField.Order - 1)
                        {
                            field.Order += 1;
                            break;
                        }
                    }
                }
                formatField.Order -= 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the parity check down
        /// </summary>
        /// <param name="parityCheck"></param>
        /// <param name="errors">Errors if it could not be moved</param>
        /// <returns>True if the parity check was moved otherwise id does not as it is already the last one</returns>
        public bool MoveParityCheckDown(ParityCheckWrapper parityCheck, out List<FormatValidator.FormatError> errors)
        {
            // errors stays null when the check is already last or has no neighbour. It is a list
            // only after the validator ran.
            errors = null;

            if (!IsLastParityCheck(parityCheck))
            {
                ParityCheckWrapper otherNeighbour = null;
                if (ParityChecks.Count >= 2)
                {
                    foreach (ParityCheckWrapper parity in ParityChecks)
                    {
                        // The neighbour is the check whose priority is exactly one higher. It is
                        // remembered so the swap can be undone.
                        if (parity.Priority == parityCheck.Priority + 1)
                        {
                            parity.Priority -= 1;
                            otherNeighbour = parity;
                            break;
                        }
                    }
                }
                parityCheck.Priority += 1;

                if (otherNeighbour != null)
                {
                    errors = new List<FormatValidator.FormatError>();
                    // After the swap, the validator checks the moved check against the neighbour
                    // it passed.
                    FormatValidator.ValidateParityCheckPositionUniqueness(parityCheck.GetParityCheck(), new List<ParityCheck>() { otherNeighbour.GetParityCheck() }, errors);
                    if (errors.Count > 0)
                    {
                        // If the validator reported any error, both priorities go back to their
                        // old values. The caller then gets false and the error list.
                        parityCheck.Priority -= 1;
                        otherNeighbour.Priority += 1;
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the parity check up
        /// </summary>
        /// <param name="parityCheck"></param>
        /// <param name="errors">Errors if it could not be moved</param>
        /// <returns>True if the parity check was moved otherwise id does not as it is already the first one</returns>
        public bool MoveParityCheckUp(ParityCheckWrapper parityCheck, out List<FormatValidator.FormatError> errors)
        {
            errors = null;

            if (!IsFirstParityCheck(parityCheck))
            {
                ParityCheckWrapper otherNeighbour = null;
                if (ParityChecks.Count >= 2)
                {
                    foreach (ParityCheckWrapper parity in ParityChecks)
                    {
                        // Mirror of MoveParityCheckDown: the check one priority lower is pushed up
                        // and kept for a possible rollback.
                        if (parity.Priority == parityCheck.Priority - 1)
                        {
                            parity.Priority += 1;
                            otherNeighbour = parity;
                            break;
                        }
                    }
                }
                parityCheck.Priority -= 1;
                if (otherNeighbour != null)
                {
                    errors = new List<FormatValidator.FormatError>();
                    FormatValidator.ValidateParityCheckPositionUniqueness(parityCheck.GetParityCheck(), new List<ParityCheck>() { otherNeighbour.GetParityCheck() }, errors);
                    if (errors.Count > 0)
                    {
                        // A validation error undoes the swap in the opposite direction from
                        // MoveParityCheckDown.
                        parityCheck.Priority += 1;
                        otherNeighbour.Priority -= 1;
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: with orders 1, 2, 3, 4, removing order 2 turns 3 into 2 and 4 into 3, leaving
        /// 1, 2, 3.
        /// </summary>
        public void RemoveField(FormatFieldWrapper formatField)
        {
            int order = formatField.Order;
            // Each field after the removed one moves up a place. This closes the gap before the
            // field is taken out of the collection, whatever the collection's own order.
            foreach (FormatFieldWrapper field in FormatFields)
            {
                if (field.Order > order)
                {
                    field.Order -= 1;
                }
            }
            FormatFields.Remove(formatField);
        }

        public void RemoveParityCheck(ParityCheckWrapper parityCheck)
        {
            // Example: removing priority 1 of three checks leaves the others at 1 and 2.
            int priority = parityCheck.Priority;
            // Same gap closing for priorities.
            foreach (ParityCheckWrapper ptyChk in ParityChecks)
            {
                if (ptyChk.Priority > priority)
                {
                    ptyChk.Priority -= 1;
                }
            }
            ParityChecks.Remove(parityCheck);
        }

        #endregion Public methods

        #region Protected Methods

        private void FromUi()
        {
            // Builds a new definition with the old FormatID and the current property values.
            // Fields and parity checks are taken in collection sequence, not in Order or Priority
            // sequence.
            var def = new global::Lantedor.Sentinel.Credentials.CardFormatDefinition(m_cardFormatDefinition.Value.FormatID,
                Name,
                Description,
                CodeFormatString,
                FormatLength,
                CardFormatType,
                FormatFields.Select(wrapper => wrapper.GetFormatField()),
                ParityChecks.Select(parityWrapper => global::Lantedor.Sentinel.Credentials.CardFormatDefinition.ParityCheck.ofMutable(parityWrapper.GetParityCheck())));

            // The rebuilt definition replaces the held one, so GetCardFormat returns it.
            m_cardFormatDefinition.Swap(ignored => def);
        }

        private void ToUi(global::Lantedor.Sentinel.Credentials.CardFormatDefinition format)
        {
            // Each assignment goes through SetValue, so bound controls see the loaded values.
            Name = format.Name;
            Description = format.Description;
            CodeFormatString = format.FormatString;
            FormatLength = format.Length;
            CardFormatType = format.Type;
        }

        #endregion Protected Methods

        #region Private methods

        private bool IsFirstField(FormatFieldWrapper formatFieldWrapper)
        {
            // Min over an empty collection throws, so this expects at least one field. A field not
            // in the collection can still match if its Order equals the minimum.
            int firstOrderValue = FormatFields.Min(wrapper => wrapper.Order);
            return formatFieldWrapper.Order == firstOrderValue;
        }

        private bool IsFirstParityCheck(ParityCheckWrapper parityCheck)
        {
            // Same rule for parity checks: the collection must not be empty.
            int firstOrderValue = ParityChecks.Min(wrapper => wrapper.Priority);
            return parityCheck.Priority == firstOrderValue;
        }

        private bool IsLastField(FormatFieldWrapper formatFieldWrapper)
        {
            // Max over an empty collection throws, so this expects at least one field. A field not
            // in the collection can still match if its Order equals the maximum.
            int maxOrderValue = FormatFields.Max(wrapper => wrapper.Order);
            return formatFieldWrapper.Order == maxOrderValue;
        }

        private bool IsLastParityCheck(ParityCheckWrapper parityCheck)
        {
            // Same rule for parity checks: the collection must not be empty.
            int lastOrderValue = ParityChecks.Max(wrapper => wrapper.Priority);
            return parityCheck.Priority == lastOrderValue;
        }

        #endregion Private methods

        #region DependencyProperties

        /// <summary>
        /// Defaults used before any format is loaded: type Undefined, empty strings, length 32 and
        /// IsCreating true.
        /// </summary>
        public static readonly DependencyProperty CardFormatTypeProperty =
            DependencyProperty.Register("CardFormatType", typeof(CardFormatType), typeof(CardFormatWrapper), new UIPropertyMetadata(CardFormatType.Undefined));

        public static readonly DependencyProperty CodeFormatStringProperty =
            DependencyProperty.Register("CodeFormatString", typeof(string), typeof(CardFormatWrapper), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(CardFormatWrapper), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FormatLengthProperty =
                  DependencyProperty.Register("FormatLength", typeof(int), typeof(CardFormatWrapper), new UIPropertyMetadata(32));

        public static readonly DependencyProperty NameProperty =
                  DependencyProperty.Register("Name", typeof(string), typeof(CardFormatWrapper), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsCreatingProperty =
                  DependencyProperty.Register("IsCreating", typeof(bool), typeof(CardFormatWrapper), new UIPropertyMetadata(true));

        #endregion DependencyProperties
    }

    /// <summary>
    /// Allows for a better display of format length in the card format edition view
    /// </summary>
    [ValueConversion(typeof(CardFormatType), typeof(string))]
    public sealed class BitsToCharactersConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            decimal characters = decimal.Zero;
            // value is cast to int, so the bound source must be an int length in bits.
            int lengthInBits = (int)value;

            if (lengthInBits > 0)
            {
                // Four bits make one character, rounded down. For example, 26 bits gives
                // floor(6.5) = 6 and 37 bits gives 9. Zero or negative lengths keep 0.
                characters = Math.Floor(lengthInBits / 4.0m);
            }

            // The "##" format prints no digits for 0, so a zero length shows only the parentheses
            // and the localized text. 6 shows as "6".
            return string.Format("({0} {1})", characters.ToString("##"), Sentinel.Resources.TLanguage.GetString(3656));
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the displayed text is never converted back to a length.
            return null;
        }
    }

    [ValueConversion(typeof(long?), typeof(string))]
    public sealed class NullableLongToStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            long? nullableLongValue = ((long?)value);
            // Null and negative values both show as an empty string. For example, -1 gives "" and
            // 42 gives "42".
            if (nullableLongValue != null && nullableLongValue > -1)
            {
                return nullableLongValue.ToString();
            }
            else
            {
                return "";
            }
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty or null text goes back to the source as null, matching how null is shown.
            if (string.IsNullOrEmpty((string)value))
            {
                return null;
            }
            else
            {
                // long.Parse throws FormatException on non-numeric text and OverflowException on
                // values outside the long range.
                return long.Parse((string)value);
            }
        }
    }
}
