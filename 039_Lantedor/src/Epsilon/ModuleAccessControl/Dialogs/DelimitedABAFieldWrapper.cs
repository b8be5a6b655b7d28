/*
 * Extends the base field wrapper with a delimiter choice and a maximum length for delimited ABA
 * fields. The constructor that takes a definition first lets the base copy the shared values, then
 * copies these two. AcceptChanges writes them back after the base has written its own. The
 * parameterless constructor gives the wrapper a fresh definition, and Clone relies on that so a
 * copy never shares the original's definition.
 */
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Class use for databinding
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DelimitedABAFieldWrapper : FormatFieldWrapper
    {
        #region Properties

        public DelimitedABAFieldDefinition.Delimiter FieldDelimiter
        {
            get { return (DelimitedABAFieldDefinition.Delimiter)GetValue(FieldDelimiterProperty); }
            set { SetValue(FieldDelimiterProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Defaults to Semicolon, and MaxLength below defaults to 0, until a definition supplies
        /// values through the constructor.
        /// </summary>
        public static readonly DependencyProperty FieldDelimiterProperty = DependencyProperty.Register("FieldDelimiter", typeof(DelimitedABAFieldDefinition.Delimiter), typeof(DelimitedABAFieldWrapper), new UIPropertyMetadata(DelimitedABAFieldDefinition.Delimiter.Semicolon));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(DelimitedABAFieldWrapper), new UIPropertyMetadata(0));

        #endregion

        #region Public methods

        public DelimitedABAFieldWrapper()
        {
            Definition = new DelimitedABAFieldDefinition();
        }

        public DelimitedABAFieldWrapper(DelimitedABAFieldDefinition delimitedABAField) : base(delimitedABAField)
        {
            FieldDelimiter = delimitedABAField.FieldDelimiter;
            MaxLength = delimitedABAField.MaxLength;
        }

        /// <summary>
        /// The casts need Definition to be a DelimitedABAFieldDefinition, which both constructors
        /// here and in the derived delimiter wrapper supply.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();

            ((DelimitedABAFieldDefinition)Definition).MaxLength = MaxLength;
            ((DelimitedABAFieldDefinition)Definition).FieldDelimiter = FieldDelimiter;
        }

        public override object Clone()
        {
            var cloned = new DelimitedABAFieldWrapper();
            CopyBaseInformation(cloned);

            cloned.MaxLength = MaxLength;
            cloned.FieldDelimiter = FieldDelimiter;

            return cloned;
        }
        #endregion
    }
}
