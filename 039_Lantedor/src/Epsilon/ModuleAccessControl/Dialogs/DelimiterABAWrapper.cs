/*
 * Wraps a delimiter definition for binding and keeps Fixed true on the wrapper whatever the
 * definition holds, so AcceptChanges later writes Fixed back as true and keeps the fixed value.
 * Delimiter, length, commit and template handling come from the delimited field wrapper it derives
 * from.
 */
using System.Reflection;
using Lantedor.Sentinel.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Class use for databinding
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DelimiterABAWrapper : DelimitedABAFieldWrapper
    {
        #region Public methods

        public DelimiterABAWrapper()
        {
            Definition = new ABADelimiterDefinition();
            Definition.Order = 0;
            Definition.Fixed = false;
            Definition.Name = string.Empty;

            // this one is always fixed
            Fixed = true;
            MaxLength = 0;
        }

        public DelimiterABAWrapper(ABADelimiterDefinition delimiterABA) : base(delimiterABA)
        {
            FieldDelimiter = delimiterABA.FieldDelimiter;
            MaxLength = delimiterABA.MaxLength;

            // Set after the base constructor, which copied FieldFixedValue only if the definition
            // was already fixed.
            Fixed = true;
        }

        public override object Clone()
        {
            var cloned = new DelimiterABAWrapper();
            CopyBaseInformation(cloned);

            cloned.MaxLength = MaxLength;
            cloned.FieldDelimiter = FieldDelimiter;

            return cloned;
        }
        #endregion
    }
}
