/*
 * Turns a camera PTZ command list into a short display string. An empty list gives an empty
 * string, a single command gives its camera's event source name, and larger lists give a count
 * with a localized suffix.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Globalization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    internal sealed class CameraPtzCommandListToStringConverter : WorkspaceConverter
    {
        #region Public Methods and Operators

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string convertedValue = string.Empty;

            // Only an actual List<ICameraPtzCommand> matches this cast; null or any other value
            // leaves the result as the empty string set above.
            IList<ICameraPtzCommand> listPtzCommand = value as List<ICameraPtzCommand>;

            if (listPtzCommand != null)
            {
                switch (listPtzCommand.Count)
                {
                    case 0:
                        {
                            convertedValue = string.Empty;
                            break;
                        }
                    case 1:
                        {
                            // The name comes from the workspace proxy, so the converter must have
                            // been initialized with a workspace before it converts a one-item
                            // list.
                            convertedValue = this.Proxy.EventManager.GetEventSourceName(listPtzCommand[0].Camera);
                            break;
                        }
                    default:
                        {
                            // For example, three commands give "3 " followed by localized string
                            // 1454.
                            convertedValue = listPtzCommand.Count + " " + TLanguage.GetString(1454);
                            break;
                        }
                }
            }

            return convertedValue;
        }

        #endregion
    }
}
