using System;
using System.Globalization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    #region -- Class AccessPointSideToStringConverter --

    /// <summary>
    /// Converts an access point side into a strings
    /// </summary>
    internal sealed class AccessPointSideToStringConverter : WorkspaceConverter
    {
        #region Methods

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
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns empty text rather than null, so an unresolved side shows as a blank cell.
            if (Proxy == null || value == null)
            {
                return string.Empty;
            }

            // Only a Guid that names an access point yields a name. Any other value, or an unknown
            // Guid, also gives empty text.
            if (value is Guid)
            {
                IBOAccessPoint boAP = Proxy.EntityManager.GetEntity<IBOAccessPoint>((Guid)value);
                if (boAP != null)
                {
                    return boAP.Name;
                }
            }

            return string.Empty;
        }

        #endregion Methods
    }

    #endregion -- Class AccessPointSideToStringConverter --
}
