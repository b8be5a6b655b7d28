/*
 * Picks the data template for a field from the wrapper's runtime type, falling back to the
 * empty-field template for any other wrapper or for a null item.
 */
using Lantedor.Sentinel.Credentials;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    public class FieldDataTemplateSelector : DataTemplateSelector
    {
        #region Properties

        public DataTemplate DelimitedABAFieldDataTemplate { get; set; }
        public DataTemplate DelimiterABAFieldDataTemplate { get; set; }
        public DataTemplate EmptyFieldDataTemplate { get; set; }
        public DataTemplate SizedABAFieldDataTemplate { get; set; }
        public DataTemplate WiegandFieldDataTemplate { get; set; }

        #endregion

        #region Public methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any item that is not a FormatFieldWrapper makes this cast throw; null passes, fails
            // every test and reaches the fallback.
            var format = (FormatFieldWrapper)item;

            if (format is SizedABAFieldWrapper)
            {
                return SizedABAFieldDataTemplate;
            }
            if (format is WiegandFieldWrapper)
            {
                return WiegandFieldDataTemplate;
            }
            // Must come before the DelimitedABAFieldWrapper test, because DelimiterABAWrapper
            // derives from it and would otherwise get the delimited template.
            if (format is DelimiterABAWrapper)
            {
                return DelimiterABAFieldDataTemplate;
            }
            if (format is DelimitedABAFieldWrapper)
            {
                return DelimitedABAFieldDataTemplate;
            }

            return EmptyFieldDataTemplate;
        }
        #endregion
    }
}
