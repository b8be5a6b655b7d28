/*
 * Placeholder field wrapper with no definition: the base parameterless constructor leaves
 * Definition null, so AcceptChanges does nothing and GetFormatField returns null, while Clone
 * copies only the base values.
 */
using System.Reflection;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Class use for databinding
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class EmptyFormatFieldWrapper : FormatFieldWrapper
    {
        #region Public methods

        public override object Clone()
        {
            var cloned = new EmptyFormatFieldWrapper();
            CopyBaseInformation(cloned);

            return cloned;
        }
        #endregion
    }
}
