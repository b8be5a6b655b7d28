/*
 * Fetches the list of services a device's entry service advertises. BeginAsyncRequest starts
 * GetServicesAsync, and OnGetServicesCompleted stores the array for Result, records any error in
 * m_exception and signals completion. An error while starting the call is recorded and signalled
 * at once.
 */
using System;
using DorneRa.WebServices.Generated.EntryService;

namespace DorneRa.WebServices.AsyncRequests
{
    internal class AsyncGetSupportedServices : AbstractAsyncRequest
    {
        private EntryBinding m_entryBinding;
        private Service[] m_services;

        public AsyncGetSupportedServices(IRequestContext requestContext)
            : base(requestContext)
        {
        }

        public override void BeginAsyncRequest()
        {
            GetServices();
        }

        protected override void Dispose(bool disposing)
        {
            // The binding is disposed and completion signalled only when a binding was created.
            if (disposing && m_entryBinding != null)
            {
                m_entryBinding.Dispose();
                OnAsyncRequestCompleted();
            }
        }

        private void GetServices()
        {
            m_entryBinding = new EntryBinding();

            try
            {
                m_entryBinding.Credentials = m_credentials;
                m_entryBinding.Url = m_url;
                m_entryBinding.GetServicesCompleted += OnGetServicesCompleted;
                m_entryBinding.GetServicesAsync(false, RequestContext.UnitGuid);
            }
            catch (Exception e)
            {
                // Detaching before signalling keeps a later completion event from reaching the
                // handler.
                m_entryBinding.GetServicesCompleted -= OnGetServicesCompleted;

                m_exception = e;
                OnAsyncRequestCompleted();
            }
        }

        private void OnGetServicesCompleted(object sender, GetServicesCompletedEventArgs args)
        {
            try
            {
                // Reading the result inside the try sends a failed call to m_exception, and
                // m_services then stays null.
                m_services = args.Result;
            }
            catch (Exception e)
            {
                m_exception = e;
            }
            finally
            {
                ((EntryBinding) sender).GetServicesCompleted -= OnGetServicesCompleted;
                // Completion fires in finally, on success and on failure alike.
                OnAsyncRequestCompleted();
            }
        }

        /// <summary>
        /// Null until a successful response arrives.
        /// </summary>
        public Service[] Result => m_services;
    }
}
