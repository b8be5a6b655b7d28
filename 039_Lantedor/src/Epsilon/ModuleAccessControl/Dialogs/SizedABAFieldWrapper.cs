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
    public class SizedABAFieldWrapper : FormatFieldWrapper
    {
        #region Properties

        public int FieldLength
        {
            get { return (int)GetValue(FieldLengthProperty); }
            set { SetValue(FieldLengthProperty, value); }
        }

        // wrap basic type instead of references
        public long FixedValue
        {
            get { return (long)GetValue(FixedValueProperty); }
            set { SetValue(FixedValueProperty, value); }
        }

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty FieldLengthProperty = DependencyProperty.Register("FieldLength", typeof(int), typeof(SizedABAFieldWrapper), new PropertyMetadata(0));
        // wrap basic type instead of references
        public static readonly DependencyProperty FixedValueProperty = DependencyProperty.Register("FixedValue", typeof(long), typeof(SizedABAFieldWrapper), new PropertyMetadata(0L));
        #endregion

        #region Public methods

        /// <summary>
        /// The new definition is marked fixed, but the wrapper's own Fixed keeps its false default
        /// until set.
        /// </summary>
        public SizedABAFieldWrapper()
        {
            Definition = new SizedABAFieldDefinition { Order = 0, Fixed = true, Name = string.Empty };
            FieldLength = 0;
        }

        /// <summary>
        /// A non-blank FieldFixedValue marks the definition fixed and must parse as long. Text such
        /// as "12AB" throws ArgumentOutOfRangeException. A blank value leaves FixedValue at 0.
        /// </summary>
        public SizedABAFieldWrapper(SizedABAFieldDefinition sizedABAField) : base(sizedABAField)
        {
            FieldLength = sizedABAField.FieldLength;

            // wrap basic type instead of references
            // The way sizedABAField is being instantiated on the server side causes the FieldFixedValue to not be set.
            // A fix is needed on the server side, but this mitigates the effects while not being a purely visual fix
            long fixedValue = 0;
            if (!string.IsNullOrWhiteSpace(sizedABAField.FieldFixedValue))
            {
                Definition.Fixed = true;
                if (!long.TryParse(sizedABAField.FieldFixedValue, out fixedValue))
                {
                    throw new ArgumentOutOfRangeException("sizedABAField.FieldFixedValue",
                        "Cannot cast the fixed value to long in SizedABAFieldWrapper");
                }
            }
            FixedValue = fixedValue;
        }

        /// <summary>
        /// Runs after the base so the FieldFixedValue it wrote, which is empty when not fixed, is
        /// replaced by FixedValue's text when fixed, e.g. 0 becomes "0". The cast relies on a
        /// SizedABAFieldDefinition, which both constructors supply.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();

            ((SizedABAFieldDefinition)Definition).FieldLength = FieldLength;
            if (Definition.Fixed)
                Definition.FieldFixedValue = FixedValue.ToString();
        }

        public override object Clone()
        {
            var cloned = new SizedABAFieldWrapper();
            CopyBaseInformation(cloned);

            cloned.FieldLength = FieldLength;
            cloned.FixedValue = FixedValue;

            return cloned;
        }
        #endregion
    }
}
