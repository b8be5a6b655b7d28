using System;
using System.Collections.Generic;
using System.Threading;

namespace UnitDriverBase.CCR
{
  /// <summary>
  /// Provides a manager for WebRequestTimeout that handles the aborting of those requests after a timeout that is given at instantiation of the object.
  /// </summary>
  public class WebRequestTimeoutManager : IDisposable
  {
    #region properties

    /// <summary>
    /// Amount of time in milliseconds that each request can live before being timeout and aborted.
    /// </summary>
    public int TimeoutDelay { get; set; }

    #endregion

    #region Fields

    /// <summary>
    /// Holds the list of request still in the timeout delay
    /// </summary>
    private LinkedList<WebRequestTimeout> m_pendingRequests;

    /// <summary>
    /// Object that the class makes use of to make is threadsafe.
    /// </summary>
    private object m_syncRoot;

    /// <summary>
    /// Internal timer used to check if any pending requests has gone over their timeout limit.
    /// </summary>
    private Timer m_iterationTimer;

    /// <summary>
    /// Flag indicating if the current object has been disposed and shouldn't be used anymore. This field is declared as volatile because it is used in locks.
    /// </summary>
    protected volatile bool m_disposed;
    #endregion

    #region Constructor & Destructors

    /// <summary>
    /// Default constructor of the WebRequestTimeoutManager class.
    /// </summary>
    /// <param name="timeoutDelay">Amount of time in milliseconds that each request can live before being timeout and aborted.</param>
    public WebRequestTimeoutManager(int timeoutDelay)
    {
      TimeoutDelay = timeoutDelay;

      m_pendingRequests = new LinkedList<WebRequestTimeout>();
      m_syncRoot = new object();
      m_disposed = false;

      // Due time and period both equal the timeout, so a request is aborted one to two delays
      // after it is added. With 5000 ms, a request added 100 ms after a check is about 4900 ms old
      // at the next check and about 9900 ms old when it is aborted. The period is fixed here, so
      // later changes to TimeoutDelay change the age limit but not how often the check runs.
      m_iterationTimer = new Timer(TimerCallback, null, timeoutDelay, timeoutDelay);
    }

    /// <summary>
    /// Finalizer of the WebRequestTimeoutManager
    /// </summary>
    ~WebRequestTimeoutManager()
    {
      Dispose(false);
    }

    /// <summary>
    /// Dispose of the current WebRequestTimeoutManager.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
      Dispose(true);
    }

    /// <summary>
    /// Dispose the current instance of the manager. If disposing is true, clear all managed objects.
    /// </summary>
    /// <param name="disposing">Bool indicating if the manager should clear the manages objects.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (!m_disposed)
      {
        // This is set before the lock is taken. AddRequest, RemoveRequest and TimerCallback check
        // it again inside the lock and then leave the list alone.
        m_disposed = true;

        if (disposing)
        {
          // Disposing the timer stops new checks. A callback that was already queued sees
          // m_disposed and returns.
          m_iterationTimer.Dispose();
          lock (m_syncRoot)
          {
            // Pending requests are aborted through Dispose. The list itself is not cleared.
            foreach (var request in m_pendingRequests)
            {
              request.Dispose();
            }
          }
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Add a new web request to the TimeoutManager.
    /// </summary>
    /// <param name="request">Request to add to the TimeoutManager</param>
    /// <returns>Returns the Linked list instance to the request in the manager.</returns>
    public LinkedListNode<WebRequestTimeout> AddRequest(System.Net.WebRequest request)
    {
      // This unlocked check is a fast path. The flag is checked again under the lock because
      // Dispose may run in between.
      if (m_disposed || request == null)
        return null;

      lock (m_syncRoot)
      {
        if (m_disposed)
          return null;

        // Appending keeps the list in RequestTime order, which lets TimerCallback stop at the
        // first request that has not timed out. The returned node is the handle the caller passes
        // to RemoveRequest.
        return m_pendingRequests.AddLast(new WebRequestTimeout(request));
      }
    }

    /// <summary>
    /// Remove a request from the Timeout Mamanger
    /// </summary>
    /// <param name="requestNode">Request the be remove from the TimeoutManager. Needs to be the linked list instance return by ddRequest.</param>
    public void RemoveRequest(LinkedListNode<WebRequestTimeout> requestNode)
    {
      if (m_disposed || requestNode == null)
        return;

      lock (m_syncRoot)
      {
        if (m_disposed)
          return;

        try
        {
          // LinkedList.Remove throws InvalidOperationException when the node no longer belongs to
          // this list, for example after TimerCallback has removed it on timeout.
          m_pendingRequests.Remove(requestNode);
        }
        catch (System.InvalidOperationException)
        {
          // If exception, the request was already removed. Just carry on.
        }
      }
    }

    /// <summary>
    /// Callback function of the iteration timer. Runs on a ThreadPool thread and go through all the pending request to see if they are more old then the requests allowed timout.
    /// </summary>
    /// <param name="state"></param>
    private void TimerCallback(object state)
    {
      lock (m_syncRoot)
      {
        if (m_disposed)
          return;

        // Example: with TimeoutDelay 5000 at t = 10 s, every request recorded before t = 5 s is
        // aborted.
        DateTime oldestPermittedRequestTime = DateTime.UtcNow.AddMilliseconds(-TimeoutDelay);

        // We start at the beginning of the LinkedList here because if there is one request timeout out, all the preceding ones will also timeout.
        var node = m_pendingRequests.First;
        // The loop stops at the first request still within the limit, or at a null value.
        while (node != null && node.Value != null && node.Value.RequestTime < oldestPermittedRequestTime)
        {
          // Dispose of the current request. This will trigger the abortion of the web request.
          node.Value.Dispose();

          // Remove the node only if it is still the first one
          if (m_pendingRequests.First == node)
          {
            // The head is checked first, so a node that left the list during Dispose does not
            // cause its successor to be removed instead.
            m_pendingRequests.RemoveFirst();
          }

          // The head is read again rather than node.Next, which is null once the node is out of
          // the list.
          node = m_pendingRequests.First;
        }
      }
    }
    #endregion
  }
}
