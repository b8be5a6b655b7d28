/*
 * A disposable request with begin and end steps and its context.
 */
namespace DorneRa.WebServices.AsyncRequests
{
    using System;

    internal interface IAsyncRequest : IDisposable
    {
        void BeginAsyncRequest();
        void EndAsyncRequest();

        IRequestContext RequestContext { get; }
    }
}
