/*
 * Destroys the importer domain once it no longer hosts importer services. A repeating 30-second
 * timer checks for services whose id starts with the importer prefix. The domain is auto-destroyed
 * only after two checks in a row find none, so it lives for at least one full interval after the
 * last importer is gone.
 */
using System.Timers;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService
{
    class FileImporterWatcher : LantedorService, IFileImporterWatcher
    {
        private bool m_allServicesIdle;
        private const int idleTime = 30000;   // 30sec

        private Timer m_timer;

        public FileImporterWatcher()
        {
            m_timer = new Timer();
            m_timer.Elapsed += CheckServicesActivity;
            m_timer.Interval = idleTime;
            m_timer.Enabled = true;
            m_timer.AutoReset = true;     
            m_timer.Start();
        }

        private void CheckServicesActivity( object source, ElapsedEventArgs e )
        {
            bool allServicesIdle = true;

            foreach ( var serviceInfo in ServiceDomain.Services )
            {
                if ( serviceInfo.ServiceId.StartsWith( "FileImportService_" ) )
                {
                    allServicesIdle = false;
                    m_allServicesIdle = false;
                }
            }

            // m_allServicesIdle holds whether the previous check was idle. The timer is stopped
            // before the domain is destroyed.
            if ( allServicesIdle && m_allServicesIdle )
            {
                m_timer.Elapsed -= CheckServicesActivity;
                m_timer.Stop();
                ServiceDomain.AutoDestroy();
            }

            if ( allServicesIdle )
            {
                m_allServicesIdle = true;
            }
        }


    }
}
