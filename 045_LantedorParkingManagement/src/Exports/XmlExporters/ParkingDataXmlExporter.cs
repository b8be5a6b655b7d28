using System;
using System.IO;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Exports.XmlObjects;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Proxy;

namespace Lantedor.ParkingManagement.Exports.XmlExporters
{
    /// <summary>
    /// ParkingDataExporter intended export ParkingDat to XML format
    /// </summary>
    public abstract class ParkingDataXmlExporter<TInput, TXml> : IParkingDataExporter<TInput>
        where TXml : ParkingExportXml, new()
    {
        /// <summary>
        /// The configuration manager
        /// </summary>
        protected readonly IConfigurationManager ConfigurationManager;

        /// <summary>
        /// The export type
        /// </summary>
        protected readonly ParkingExportType ExportType;

        /// <summary>
        /// The exportDirectory
        /// </summary>
        private readonly IExportDirectory m_exportDirectory;

        /// <summary>
        /// The logger
        /// </summary>
        protected readonly ILogger Logger;

        /// <summary>
        /// The proxy
        /// </summary>
        protected readonly IParkingManagementProxy Proxy;

        /// <summary>
        /// Gets the export folder.
        /// </summary>
        /// <value>
        /// The export folder.
        /// </value>
        public string ExportFolder => ConfigurationManager.ParkingExportConfig?.ExportFolder;

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive => ConfigurationManager.ParkingExportConfig?.IsExportActive(ExportType) ?? false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingDataXmlExporter{TInput, TXml}"/> class.
        /// </summary>
        /// <param name="configurationManager">The configuration manager.</param>
        /// <param name="proxy">The proxy.</param>
        /// <param name="exportDirectory">The storage.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="exportType">Type of the export.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        protected ParkingDataXmlExporter(IConfigurationManager configurationManager, IParkingManagementProxy proxy,
            IExportDirectory exportDirectory, ILogger logger, ParkingExportType exportType)
        {
            // Checked before the argument guards so a non-serializable document type fails at
            // construction rather than at the first export.
            if (!typeof(TXml).IsSerializable)
            {
                throw new InvalidOperationException($"Class {typeof(TXml).Name} cannot be serialized.");
            }

            Guard.ArgumentNotNull(configurationManager, nameof(configurationManager));
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            Guard.ArgumentNotNull(exportDirectory, nameof(exportDirectory));
            Guard.ArgumentNotNull(logger, nameof(logger));

            // Fields are only assigned after every guard passes, so a constructed exporter never
            // holds a null dependency.
            Proxy = proxy;
            m_exportDirectory = exportDirectory;
            Logger = logger;
            ConfigurationManager = configurationManager;
            ExportType = exportType;
        }

        /// <summary>
        /// Export as an asynchronous operation.
        /// </summary>
        /// <param name="dataToExport">The data to export.</param>
        public virtual Task ExportAsync(TInput dataToExport)
        {
            // Runs on the thread pool so conversion, image acquisition and file writing do not
            // block the caller.
            return Task.Run(async () =>
            {
                try
                {
                    var xmlOccupancies = await ConvertToXmlTypeAsync(dataToExport);
                    // A null document means there is nothing to export; no file is written and
                    // nothing is logged.
                    if (xmlOccupancies == null)
                    {
                        return;
                    }

                    // ExportFolder is read from configuration at export time, so folder changes
                    // apply to the next export. A null folder makes Path.Combine throw, which
                    // lands in the catch below.
                    var exportFile = Path.Combine(ExportFolder, xmlOccupancies.FileName);
                    Logger.Debug?.Trace($"Exporting {typeof(TXml).Name} to {exportFile}");
                    m_exportDirectory.WriteXmlToFile(xmlOccupancies, exportFile);
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the rethrow keeps the original exception and
                    // stack for the awaiting caller.
                    Logger.Error?.Trace("Export of {0} failed. Exception: {1}", typeof(TXml).Name, ex.Message);
                    throw;
                }
            });
        }

        /// <summary>
        /// Converts to XML type asynchronous.
        /// </summary>
        /// <param name="dataToExport">The data to export.</param>
        /// <returns></returns>
        protected abstract Task<TXml> ConvertToXmlTypeAsync(TInput dataToExport);
    }
}
