/*
 * Exposes a parity check's mask, position, priority and type as dependency properties for binding.
 * It can be built empty or from either of two parity check types. Each Get method builds a new
 * object from the current values, so later edits to the wrapper do not reach an object already
 * returned.
 */
using System;
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Class use for databinding
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ParityCheckWrapper : DependencyObject, ICloneable, IComparable<ParityCheckWrapper>
    {
        #region Dependency properties

        /// <summary>
        /// Defaults are an empty mask, position 0, priority 0 and Even; the parameterless
        /// constructor sets the same values again except priority.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(ParityCheckWrapper), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(int), typeof(ParityCheckWrapper), new UIPropertyMetadata(0));
        public static readonly DependencyProperty PriorityProperty = DependencyProperty.Register("Priority", typeof(int), typeof(ParityCheckWrapper), new UIPropertyMetadata(0));
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(ParityCheck.Type), typeof(ParityCheckWrapper), new UIPropertyMetadata(ParityCheck.Type.Even));
        #endregion

        #region Public properties

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public int Priority
        {
            get { return (int)GetValue(PriorityProperty); }
            set { SetValue(PriorityProperty, value); }
        }

        public ParityCheck.Type Type
        {
            get { return (ParityCheck.Type)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }
        #endregion

        #region Public methods
        public ParityCheckWrapper()
        {
            Mask = "";
            Position = 0;
            Type = ParityCheck.Type.Even;
        }

        // wrap basic type instead of references (Constructor changed accordingly)
        public ParityCheckWrapper(ParityCheck parityCheck)
        {
            // Throws ArgumentException for null, then copies the four values, taking Position from
            // ParityPosition and Type from ParityType.
            if (parityCheck == null)
            {
                throw new ArgumentException("Cannot create a new ParityCheck object with a null ParityCheck reference.");
            }

            Mask = parityCheck.Mask;
            Position = parityCheck.ParityPosition;
            Priority = parityCheck.Priority;
            Type = parityCheck.ParityType;
        }
        // wrap basic type instead of references (Constructor changed accordingly)
        public ParityCheckWrapper(CardFormatDefinition.ParityCheck parityCheck)
        { 
            // Same checks and copy as the other constructor, for the definition-side parity check
            // type.
            if (parityCheck == null)
            {
                throw new ArgumentException("Cannot create a new ParityCheck object with a null ParityCheck reference.");
            }

            Mask = parityCheck.Mask;
            Position = parityCheck.ParityPosition;
            Priority = parityCheck.Priority;
            Type = parityCheck.ParityType;
        }


        public void AcceptChanges()
        {
        }

        /// <summary>
        /// Copies all four values into an independent wrapper.
        /// </summary>
        public object Clone()
        {
            return new ParityCheckWrapper
            {
                Type = Type,
                Mask = Mask,
                Position = Position,
                Priority = Priority
            };
        }

        /// <summary>
        /// Orders by ascending Priority, as used by SortableObservableCollection.Sort() through the
        /// default comparer; ties compare as 0 and keep their order in that stable sort.
        /// </summary>
        public int CompareTo(ParityCheckWrapper other)
        {
            return Priority.CompareTo(other.Priority);
        }

        /// <summary>
        /// Constructor arguments are, in order, position, type, priority and mask.
        /// </summary>
        public ParityCheck GetParityCheck()
        {
            return new ParityCheck(Position, Type, Priority, Mask);
        }

        /// <summary>
        /// Builds the same mutable ParityCheck as GetParityCheck and passes it to ofMutable to get
        /// the definition type.
        /// </summary>
        public CardFormatDefinition.ParityCheck GetParityCheckDefinition()
        {
            return CardFormatDefinition.ParityCheck.ofMutable(new ParityCheck(Position, Type, Priority, Mask));
        }

        #endregion
    }
}
