/*
 * Starts file importer services in an isolated service domain and turns the results of
 * asynchronous service calls into value responses. GetFileService makes sure the domain holds the
 * watcher service and adds a new importer service under a unique id. It returns a proxy to that
 * service, primed with the file path. TerminateService later destroys the service by its stored
 * name, and both methods swallow every exception.
 */
using System;
using System.Windows.Forms;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService
{
    class FileImporterServiceHelpers
    {
        /// <summary>
        /// Outcome of ending an async call. success is true unless ending the call threw, in which
        /// case exception holds the error and result keeps its default.
        /// </summary>
        public struct ServiceResponse<TResult>
        {
            public Exception exception;
            public bool success;
            public TResult result;
        }

        public static IFileImporterService GetFileService( string fileName,  EventHandler<ServiceLostEventArgs> handler)
        {
            IFileImporterService fileImporter = null;
            try
            {
                var hostProxy = GlobalServiceHost.ServicePortal.CreateServiceHostProxy( "/" );

                var serviceDomainCreationInfo = new ServiceDomainCreationInfo
                    {
                        AssemblySetId = AssemblySet.DefaultId,
                        LoadingStrategy = LoadingStrategyType.Isolated,
                        ServiceDomainId = FileImporterConstants.FileImporterDomainId,
                        ProcessName = FileImporterConstants.FileImporterProcessName
                    };


                // A fresh Guid per call gives each file its own service, while the watcher's fixed
                // id lets an existing watcher be reused.
                var serviceId = FileImporterConstants.FileImporterServicePrefix + Guid.NewGuid();
                hostProxy.CreateServiceIfNotExist( serviceDomainCreationInfo, typeof( FileImporterWatcher ), FileImporterConstants.FileImporterWatcherServiceId );
                hostProxy.CreateServiceIfNotExist( serviceDomainCreationInfo, typeof( FileImporterService ), serviceId );

                fileImporter = hostProxy.CreateServiceDomainProxy( FileImporterConstants.FileImporterDomainId ).CreateServiceProxy<IFileImporterService>( serviceId );
                // Subscribed is read and set through the proxy, so the service-lost handler is
                // attached only once per service.
                if ( ! fileImporter.Subscribed )
                {
                    ServiceProxy.SubscribeServiceLost( fileImporter, handler );
                    fileImporter.Subscribed = true;
                }

                fileImporter.ServiceName = serviceId;
                fileImporter.FileFullPath = fileName;
            }
            catch ( Exception )
            {
            }
            // If any step throws, the error is dropped, and the caller gets null, or the proxy if
            // it had already been created.
            return fileImporter;
        }


        public static void TerminateService(IFileImporterService fileImporter, EventHandler<ServiceLostEventArgs> handler )
        {
            try
            {
                ServiceProxy.UnsubscribeServiceLost( fileImporter, handler );
                var hostProxy = GlobalServiceHost.ServicePortal.CreateServiceHostProxy( "/" );
                hostProxy.CreateServiceDomainProxy( FileImporterConstants.FileImporterDomainId ).DestroyService( fileImporter.ServiceName );
            }
            catch ( Exception )
            {
            }
        }


        public static ServiceResponse<TResult> EndCallWithResult<TResult>(IAsyncResult result)
        {
            var response = new ServiceResponse<TResult>();
            response.success = true;
            try
            {
                response.result =  ServiceProxy.EndCall<TResult>( result );
            }
            catch ( Exception e )
            {
                response.exception = e;
                response.success = false;
            }
            return response;
        }


        /// <summary>
        /// Same as EndCallWithResult for calls that return nothing, so the int result is never set.
        /// </summary>
        public static ServiceResponse<int> EndCall( IAsyncResult result)
        {
            var response = new ServiceResponse<int>();
            response.success = true;
            try
            {
                ServiceProxy.EndCall( result );
            }
            catch ( Exception e )
            {
                response.exception = e;
                response.success = false;
            }

            return response;
        }
    }
}
