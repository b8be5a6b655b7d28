using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using static Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using System.Text;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Convert the result of the test to a visual
    /// </summary>
    public class ResultAuditVisualConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A State value maps to a status icon; an int maps to an indent block; any other value
            // passes through unchanged.
            if (value is State)
            {
                Image image = null;
                var state = (State)value;
                // A State other than PASS, ADVISORY or FAIL leaves the image null, so no icon is
                // shown.
                if (state == State.PASS)
                    image = ImageProvider.GetImageWPF(Images.SmallImage.ValidationSuccess);
                else if (state == State.ADVISORY)
                    image = ImageProvider.GetImageWPF(Images.SmallImage.Warning);
                else if (state == State.FAIL)
                    image = ImageProvider.GetImageWPF(Images.SmallImage.ValidationError);

                return image;
            }

            if (value is int)
            {
                // The indent level becomes four spaces per level, e.g. 3 gives a TextBlock of 12
                // spaces; zero or a negative value gives an empty TextBlock.
                int indent = (int)value;
                TextBlock indentTextBlock = new TextBlock();
                StringBuilder result = new StringBuilder();
                for (int i = 0; i < indent; i++)
                {
                    result.Append("    ");
                }

                indentTextBlock.Text = result.ToString();
                return indentTextBlock;
            }

            // Values that are neither State nor int are returned as they are, so the binding
            // displays them directly.
            return value;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way; a two-way binding that writes back through it throws.
            throw new NotImplementedException();
        }
        #endregion
    }
}
