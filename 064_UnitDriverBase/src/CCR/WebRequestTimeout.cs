using System;
using System.Net;

namespace UnitDriverBase.CCR
{
  /// <summary>
  ///  Provides a class that wraps a web request that timeouts after a fixed delay.
  /// </summary>
  public class WebRequestTimeout : IDisposable
  {
    #region Properties

    /// <summary>
    /// Web request to ba abort after a delay.
    /// </summary>
    public WebRequest Request { get; private set; }

    /// <summary>
    /// Time when the call to the constructor was made. Used as a base to determane if the current request timed out.
    /// </summary>
    public DateTime RequestTime { get; private set; }

    #endregion
       
    #region Constructor & Destructor

    /// <summary>
    /// Default constructor of the WebRequestTimeout class. Records the creation time used by the manager to decide when the
    /// request should time out and be aborted.
    /// </summary>
    /// <param name="request">Request that will timeout after a given time in the manager it is registered in.</param>
    public WebRequestTimeout(WebRequest request)
    {
      this.Request = request;
      // Uses UTC, as the manager's cutoff does, so local clock changes such as daylight saving do
      // not shift a request's age.
      RequestTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Finalizer of the RequestTimeout class.
    /// </summary>
    ~WebRequestTimeout()
    {
      Dispose(false);
    }

    /// <summary>
    /// Dispose the current instance of the WebRequestTimeout and suppress the finalization of the object.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this); 
      Dispose(true); 
    }

    /// <summary>
    /// Dispose the current instance of the WebRequestTimeout and aborts the wrapped request
    /// </summary>
    /// <param name="disposing">Boolean indicating if the current object is being Dispose or Finalized.</param>
    protected virtual void Dispose(bool disposing)
    {
      // The request is aborted only on explicit Dispose. From the finalizer, the wrapped request
      // may already have been finalized, so it is left alone.
      if (disposing)
      {
        // Exceptions from Abort are swallowed so that the manager's cleanup loops go on to the
        // remaining requests.
        try
        {
          if (Request != null)
            Request.Abort();
        }
        catch (Exception)
        {
        }
      }
    }
    #endregion
  }
}
