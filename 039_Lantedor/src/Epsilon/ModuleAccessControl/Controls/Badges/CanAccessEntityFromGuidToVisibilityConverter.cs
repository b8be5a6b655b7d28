using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Badges
{
    /// <summary>
    /// Shows or hides an element depending on whether the entity with the bound GUID can be
    /// retrieved through the workspace; Initialize must be called first or every GUID counts as not
    /// retrievable.
    /// </summary>
    public class CanAccessEntityFromGuidToVisibilityConverter : IValueConverter
    {
        public bool Inverted { get; set; }
        private IWorkspace Workspace { get; set; }

        /// <summary>
        /// Convert a GUID to a visibility depending on whether its entity can be retrieved
        /// </summary>
        /// <param name="value">The GUID to convert.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// The visibility, or UnsetValue when the value is not a GUID
        /// </returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Object returnValue = DependencyProperty.UnsetValue;

            // Non-GUID values, including null, stay UnsetValue so the binding falls back to its
            // default rather than forcing a visibility.
            if (value is Guid)
            {
                Guid guid = (Guid) value;
                // An empty GUID or a missing workspace is treated like an entity that cannot be
                // retrieved, so Inverted still applies.
                if (guid != Guid.Empty && Workspace != null)
                {
                    IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    returnValue = GetVisibility(entity != null);
                }
                else
                {
                    returnValue = GetVisibility(false);
                }
            }
            
            return returnValue;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// Not supported
        /// </returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        private Visibility GetVisibility(bool canRetrieveEntity)
        {
            // Collapsed when the result equals Inverted: normally hidden if not retrievable, with
            // Inverted set hidden if it is.
            if (Inverted == canRetrieveEntity)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }
    }
}
