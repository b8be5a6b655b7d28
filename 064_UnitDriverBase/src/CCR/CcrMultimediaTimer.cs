using System;
using System.Threading;
using Microsoft.Ccr.Core;

namespace UnitDriverBase.CCR
{
  /// <summary>
  /// Each instance is a separate client of the shared MultimediaTimerService, identified by its own
  /// key, so its timers can be flushed without affecting other clients.
  /// </summary>
  public class CcrMultimediaTimer
  {
    #region Statics

    /// <summary>
    /// Records the number of created CcrMultimediaTimer instances
    /// </summary>
    static int s_countInstances;

    #endregion

    #region Disposable pattern members

    /// <summary>
    /// Flags if the object has been disposed
    /// </summary>
    bool m_isDisposed;

    #endregion

    #region Abstractions of Driver

    /// <summary>
    /// Unique key reference for this instance
    /// </summary>
    readonly int m_uniqueKey;

    #endregion

    #region Constructors & Destructors

    /// <summary>
    /// Default constructor
    /// </summary>
    public CcrMultimediaTimer()
    {
      // Interlocked keeps keys distinct when timers are created on several threads at once. The
      // first instance gets key 1.
      m_uniqueKey = Interlocked.Increment(ref s_countInstances);
    }

    /// <summary>
    /// Release all associated resources
    /// </summary>
    public void Dispose()
    {
      if (!m_isDisposed)
      {
        // Flushing by key drops this client's queued timers, so none of its delegates fire after
        // disposal.
        MultimediaTimerService.Instance.FlushClientTimer(m_uniqueKey);
        m_isDisposed = true;
      }

      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Finalizer
    /// </summary>
    ~CcrMultimediaTimer()
    {
      Dispose();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Inserts a globally unique request to the timer queue that will trigger a tickDelegate delegate
    /// to invoke in a C.C.R dispatcher thread after timeSpan amount of time has elapsed
    /// </summary>
    public void EnqueueTimer(TimeSpan timeSpan, TimerTick tickDelegate)
    {
      // The cast truncates fractional milliseconds, so 1.9 ms becomes 1 ms.
      EnqueueTimer((int)timeSpan.TotalMilliseconds, tickDelegate);
    }

    /// <summary>
    /// Inserts a globally unique request to the timer queue that will trigger a tickDelegate delegate
    /// to invoke in a C.C.R dispatcher thread after totalMilliseconds amount of time has elapsed
    /// </summary>
    public void EnqueueTimer(int totalMilliseconds, TimerTick tickDelegate)
    {
      if (m_isDisposed)
        throw new ObjectDisposedException("this object has been diposed");

      MultimediaTimerService.Instance.EnqueueTimer(m_uniqueKey, totalMilliseconds, tickDelegate);
    }

    /// <summary>
    /// Inserts a globally unique request to the timer queue that will be fullfiled after totalMilliseconds amount of time has passed
    /// </summary>
    /// <param name="totalMilliseconds">Amount of time before the task completes</param>
    /// <returns></returns>
    public ITask WaitTimer(int totalMilliseconds)
    {
      // A new port for each call ties the returned task to this tick only.
      var timerPort = new Port<DateTime>();

      EnqueueTimer(totalMilliseconds, (DateTime dateTime) =>
      {
        timerPort.Post(dateTime);
      });

      // This receiver is non-persistent. It takes a single tick, so the task completes once, when
      // the timer fires.
      return Arbiter.Receive(false, timerPort, x =>
      {
        // Does nothing. Just waiting for the timer tick to fullfil the IPort
      });
    }

    /// <summary>
    /// Flush currently queued timers for this client's unique key.
    /// </summary>
    public void FlushCurrentQueuedTimers()
    {
      MultimediaTimerService.Instance.FlushClientTimer(m_uniqueKey);
    }
    #endregion
  }
}
