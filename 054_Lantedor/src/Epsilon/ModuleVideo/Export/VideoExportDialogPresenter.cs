using Lantedor.VideoSurveillance.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>
    /// Independant layer for dialog export operation
    /// </summary>
    [Obfuscation(ApplyToMembers = false)]
    public class VideoExportDialogPresenter
    {
        #region Public Methods

        /// <summary>
        /// Cancel exports
        /// </summary>
        public void CancelExports(IList<int> exports, bool deleteFiles)
        {
            // Requires a service set by Intitialize.
            VideoExportService.CancelExports(exports, deleteFiles);
        }

        /// <summary>
        /// Clear exports
        /// </summary>
        public void ClearExports(IList<IVideoExportSequence> sequences)
        {
            VideoExportService.ClearExports(sequences);
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets exports of current session
        /// </summary>
        public ReadOnlyObservableCollection<IVideoExportSequence> Sequences
        {
            get
            {
                // Until a service is set, this returns null, so the dialog has to handle a missing
                // list.
                if (VideoExportService != null)
                {
                    return VideoExportService.Sequences;
                }
                return null;
            }
        }

        /// <summary>
        /// Setting this property directly does not subscribe to the service's events; only
        /// Intitialize does.
        /// </summary>
        public IVideoExportService VideoExportService { get; set; }

        #endregion Public Properties

        #region Public Events

        /// <summary>
        /// Occurrs when export has been completed
        /// </summary>
        public event EventHandler ExportProcessCompleted;

        /// <summary>
        /// Occurs to indicate that export have been started
        /// </summary>
        public event ExportStartedEventHandler ExportStarted;

        /// <summary>
        /// Occurs to indicate that portable AP copy have been sucessufully copied
        /// </summary>
        public event DirectoryCopyCompletedEventHandler PortableAPCopyCompleted;

        /// <summary>
        /// Occurs to indicate that portable AP copy has been started
        /// </summary>
        public event DirectoryCopyStartedEventHandler PortableAPCopyStarted;

        /// <summary>
        /// Occurs when directory copy statistics is received during copy process
        /// </summary>
        public event DirectoryCopyStatisticsReceivedEventHandler PortableAPCopyStatisticsReceived;

        #endregion Public Events

        #region Publics Methods

        /// <summary>
        /// Disposes object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The handlers are already removed at this point, so running the finalizer would add
            // nothing.
            GC.SuppressFinalize(this);
        }

        #endregion Publics Methods

        #region Privates Methods

        /// <summary>
        /// Unsubscribe to events
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            // Repeated calls stop here, so the handlers are removed at most once.
            if (m_isDisposed)
                return;

            if (disposing)
            {
                // With no service set, there is nothing to unhook.
                if (VideoExportService != null)
                    UnsibscribeVideoExportService();
            }

            m_isDisposed = true;
        }

        /// <summary>
        /// Duplicate the ExportProcessCompleted from the VideoExportService event
        /// </summary>
        private void OnExportProcessCompleted(object sender, EventArgs e)
        {
            // Re-raised with the presenter as sender, so the dialog's handlers never receive the
            // service. The null check skips raising when nobody listens.
            if (ExportProcessCompleted != null)
                ExportProcessCompleted.Invoke(this, e);
        }

        /// <summary>
        /// Duplicate the ExportStarted from the VideoExportService event
        /// </summary>
        private void OnExportStarted(object sender, Lantedor.VideoSurveillance.Interfaces.Services.VideoExportStartedEventArgs e)
        {
            if (ExportStarted != null)
                ExportStarted(this, e);
        }

        /// <summary>
        /// Duplicate the PortableAPCopyStarted from the VideoExportService event
        /// </summary>
        private void OnPortableAPCopyStarted(object sender, DirectoryCopyStartedEventArgs e)
        {
            if (PortableAPCopyStarted != null)
                PortableAPCopyStarted(this, e);
        }

        /// <summary>
        /// Duplicate the PortableAPCopyCompleted from the VideoExportService event
        /// </summary>
        private void OnPortableAPCopyCompleted(object sender, DirectoryCopyCompletedEventArgs e)
        {
            if (PortableAPCopyCompleted != null)
                PortableAPCopyCompleted(this, e);
        }

        /// <summary>
        /// Duplicate the PortableAPCopyStatisticsReceived from the VideoExportService event
        /// </summary>
        private void OnPortableAPCopyStatisticsReceived(object sender, DirectoryCopyStatisticsReceivedEventArgs e)
        {
            if (PortableAPCopyStatisticsReceived != null)
                PortableAPCopyStatisticsReceived(this, e);
        }

        #endregion Privates Methods

        /// <summary>
        /// Initialize the class with a VideoExportService
        /// </summary>
        public void Intitialize(IVideoExportService videoExportService)
        {
            // The service is stored before subscribing because SubscribeVideoExportService reads
            // this property.
            VideoExportService = videoExportService;
            SubscribeVideoExportService();
        }

        /// <summary>
        /// Subsribe to events coming from the VideoExportService
        /// </summary>
        private void SubscribeVideoExportService()
        {
            // Through these handlers the service holds a reference to this presenter, keeping it
            // alive as long as the service is, until Dispose removes them.
            VideoExportService.ExportStarted += OnExportStarted;
            VideoExportService.ExportProcessCompleted += OnExportProcessCompleted;
            VideoExportService.PortableAPCopyStarted += OnPortableAPCopyStarted;
            VideoExportService.PortableAPCopyCompleted += OnPortableAPCopyCompleted;
            VideoExportService.PortableAPCopyStatisticsReceived += OnPortableAPCopyStatisticsReceived;
        }

        /// <summary>
        /// Unsubscribe to events coming from the VideoExportService
        /// </summary>
        private void UnsibscribeVideoExportService()
        {
            VideoExportService.ExportStarted -= OnExportStarted;
            VideoExportService.ExportProcessCompleted -= OnExportProcessCompleted;
            VideoExportService.PortableAPCopyStarted -= OnPortableAPCopyStarted;
            VideoExportService.PortableAPCopyCompleted -= OnPortableAPCopyCompleted;
            VideoExportService.PortableAPCopyStatisticsReceived -= OnPortableAPCopyStatisticsReceived;
        }

        // ----------------------------------------------------------------------

        #region Private Types & Data

        private bool m_isDisposed;

        #endregion Private Types & Data

        #region Destructor


        /// <summary>
        /// Standard destructor which calls the dispose method without releasing managed resources.
        /// </summary>
        ~VideoExportDialogPresenter()
        {
            // Passes false so the finalizer never touches the service's events; that service may
            // already have been finalized, so only an explicit Dispose removes the handlers.
            Dispose(false);
        }

        #endregion Destructor
    }
}
