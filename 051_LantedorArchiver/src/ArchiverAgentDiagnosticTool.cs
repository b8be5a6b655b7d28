/*
 * Collects Archiver Agent logs and cache into the diagnostic output folder and records the copied
 * files in the diagnostic manifest. The base tool is given a display name and an agent identifier,
 * and the two copy steps are registered as delegates. Each step creates a progress report named
 * after its own method, copies one source folder into its own subfolder, lists the copied files as
 * data points and adds them to the manifest. A failure inside a step is logged and stored in that
 * step's report rather than thrown.
 */
using Lantedor.Diagnostics.Common;
using Lantedor.Diagnostics.Common.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Diagnostics;
using Lantedor.Synergis.Common.Interfaces.Services;
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver
{

    /// <summary>
    /// Archiver Agent Diagnostic Tool to gather archiver logs and cache
    /// </summary>
    public class  ArchiverAgentDiagnosticTool : DiagnosticToolBase
    {
        /// <summary>
        /// Source folders for the two copy steps; this class reads them but never sets them.
        /// </summary>
        public string ArchiverLogsPath { get; set; }
        public string ArchiverCachePath { get; set; }

        /// <summary>
        /// Archiver Agent Diagnostic Tool constructor
        /// </summary>
        public ArchiverAgentDiagnosticTool() : base("Archiver Agent Diagnostic Tool", "ArchiverAgent")
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Load diagnostic tool steps
        /// </summary>
        public override void LoadDiagnosticToolSteps()
        {
            // The logs step is registered before the cache step.
            diagnosticMethodList.Add(CopyArchiverLogs);
            diagnosticMethodList.Add(CopyArchiverCache);
        }

        /// <summary>
        /// Copy archiver logs from the specified location to the output folder and add the files to the diagnostic tool manifest 
        /// </summary>
        [DiagnosticMethod("Retrieving archiver logs")]
        private DiagnosticToolProgressReport CopyArchiverLogs()
        {
            var progressReport = new DiagnosticToolProgressReport() { DiagToolStepName = GetDiagnosticMethodName(CopyArchiverLogs) };

            try
            {
                // For example, an output folder of C:\Out gives C:\Out\ArchiverLogs.
                string destinationfolder = string.Format(@"{0}\{1}", m_outputFolder, "ArchiverLogs");
                m_logger.TraceInformation("Copying Archiver Logs from {0} to {1}.", ArchiverLogsPath, destinationfolder);
                // This cutoff is seven days before the current UTC time. A run at noon UTC passes
                // noon UTC seven days earlier.
                DateTime copySafeTime = DateTime.UtcNow - TimeSpan.FromDays(7);

                DiagnosticToolHelpers.CopyDirectory(ArchiverLogsPath, destinationfolder, true, copySafeTime);
                // Copied files are tagged as Log data for this tool's collector.
                IEnumerable<IDataPoint> dataPointsPaths = ManifestHelpers.GetDataPointsFromFolder(destinationfolder, "", DataType.Log, CollectorInfo);
                m_manifest.AddMany(dataPointsPaths);
                m_manifest.UpdateMultipleDataPoints(destinationfolder, "ArchiverLogs");
            }
            catch (Exception ex)
            {
                // Only the exception message goes into the report, while the full exception text
                // goes to the trace log.
                m_logger.TraceInformation("CopyArchiverLogs exception {0}", ex.ToString());
                progressReport.DiagToolProgressStatus = DiagnosticToolState.Error;
                progressReport.AddProgressDetails(ex.Message);
            }           

            return progressReport;
        }

        /// <summary>
        /// Copy archiver cache from the specified location to the output folder and add the files to the diagnostic tool manifest
        /// </summary>
        [DiagnosticMethod("Retrieving archiver cache")]
        private DiagnosticToolProgressReport CopyArchiverCache()
        {
            var progressReport = new DiagnosticToolProgressReport() { DiagToolStepName = GetDiagnosticMethodName(CopyArchiverCache) };

            try
            {
                string destinationfolder = $@"{m_outputFolder}\{"ArchiverCache"}";
                m_logger.TraceInformation("Copying Archiver Cache from {0} to {1}.", ArchiverCachePath, destinationfolder);

                // Unlike the log copy, this copy has no age cutoff and matches every file name.
                DiagnosticToolHelpers.CopyDirectoryRecursively(ArchiverCachePath, destinationfolder, "*.*", true);
                // Cache files are tagged as Incidents data, not Log data.
                IEnumerable<IDataPoint> dataPointsPaths = ManifestHelpers.GetDataPointsFromFolder(destinationfolder, "", DataType.Incidents, CollectorInfo);
                m_manifest.AddMany(dataPointsPaths);
                m_manifest.UpdateMultipleDataPoints(destinationfolder, "ArchiverCache");
            }
            catch (Exception ex)
            {
                m_logger.TraceInformation("CopyArchiveCache exception {0}", ex.ToString());
                progressReport.DiagToolProgressStatus = DiagnosticToolState.Error;
                progressReport.AddProgressDetails(ex.Message);
            }

            return progressReport;
        }
    }

}
