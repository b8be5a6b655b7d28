/*
 * Uses reflection once, on first use, to collect every non-abstract type in the executing assembly
 * that implements IVideoExportFormat. The result is exposed as a shared, mutable list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.Windows.Data.Diagnostics;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>
    /// Helper class to handle video formats
    /// </summary>
    public static class VideoExportFormatHelper
    {
        #region Private fields

        private static readonly IList<Type> s_videoExportFormatTypes;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the list of types of video formats
        /// </summary>
        public static IList<Type> VideoExportFormatTypes => s_videoExportFormatTypes;

        #endregion

        static VideoExportFormatHelper()
        {
            // The list is created before the try block, so the property is never null even when
            // enumeration fails.
            s_videoExportFormatTypes = new List<Type>();

            try
            {
                foreach (var type in System.Reflection.Assembly.GetExecutingAssembly().SafeGetTypes())
                {
                    // Interfaces are abstract as well, so this also skips IVideoExportFormat and
                    // any derived interfaces.
                    if (type.IsAbstract)
                    {
                        continue;
                    }

                    if (typeof(IVideoExportFormat).IsAssignableFrom(type) ||
                        type.IsSubclassOf(typeof(IVideoExportFormat)))
                    {
                        // Keeps each type at most once in the list.
                        if (!s_videoExportFormatTypes.Contains(type))
                        {
                            s_videoExportFormatTypes.Add(type);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is traced and not rethrown, so the list keeps only the types added
                // before the failure.
                ApplicationDiagnostic.Trace("Error occured while enumerating IVideoExportFormat", ex);
            }
        }
    }
}
