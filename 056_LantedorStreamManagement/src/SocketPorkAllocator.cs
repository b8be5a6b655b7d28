using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Performance;
using Lantedor.Net;
using Lantedor.Network;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace Lantedor.StreamManagement
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.IO.MemoryMappedFiles;
  using System.Threading;
  using Lantedor.Diagnostics.Logging;
  using Lantedor.Diagnostics;

  /// <summary>
  /// Allocates ports for Lantedor sockets
  /// </summary>
  public partial class SocketPorkAllocator
  {
    /// <summary>
    /// Minimum port number allocated for Lantedor sockets
    /// </summary>
    private const ushort DefaultMinPort = 20000;
    /// <summary>
    /// Maximum port number allocated for Lantedor sockets
    /// </summary>
    private const ushort DefaultMaxPort = 65535;
    /// <summary>
    /// Name of the shared memory block that holds the allocator counter. Every process that opens
    /// the same name shares one counter, so ports handed out in one process are not handed out
    /// again in another.
    /// </summary>
    private const string MapName = "com.lantedor.geckos.test_allocator";

    private readonly MemoryMappedFile m_mappedFile;
    private readonly MemoryMappedViewAccessor m_mappedView;
    private readonly IntPtr m_mapPtr;

    private readonly string m_mapName;

    /// <summary>
    /// The default port allocator
    /// </summary>
    public static readonly SocketPorkAllocator Default = new SocketPorkAllocator(MapName, DefaultMinPort, DefaultMaxPort);

    private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(SocketPorkAllocator));

    /// <summary>
    /// The minimum port number of the range managed by this port allocator
    /// </summary>
    public ushort MinPort
    {
      get;
      private set;
    }

    /// <summary>
    /// The maximum port number of the range managed by this port allocator
    /// </summary>
    public ushort MaxPort
    {
      get;
      private set;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SocketPorkAllocator"/> class.
    /// </summary>
    /// <param name="mapName"> The unique name of the port range allocated by this instance of the port allocator</param>
    /// <param name="minPort">The lowest integer value of the port range allocated by this instance</param>
    /// <param name="maxPort">The highest integer value of the port range allocated by this instance</param>
    public SocketPorkAllocator(string mapName, ushort minPort, ushort maxPort)
    {
      // Four bytes is enough for the single int counter. CreateOrOpen attaches to an existing
      // block of the same name, so the counter survives as long as any process keeps the map open.
      m_mappedFile = MemoryMappedFile.CreateOrOpen(mapName, 4, MemoryMappedFileAccess.ReadWrite);
      m_mappedView = m_mappedFile.CreateViewAccessor();

      // The raw pointer is used for direct reads of the shared counter. It stays valid only while
      // m_mappedView is alive, and this class never disposes the view.
      m_mapPtr = m_mappedView.SafeMemoryMappedViewHandle.DangerousGetHandle();

      m_mapName = mapName;
      MinPort = minPort;
      MaxPort = maxPort;
    }

    /// <summary>
    /// Updates the value range allocated by this allocator. If the new min value is greater than the max value of the
    /// current range, The current max value is replaced by the new max value, then the current min value is replaced
    /// with the new min value.
    /// </summary>
    /// <param name="minPort">The new min value</param>
    /// <param name="maxPort">The new max value</param>
    public void UpdateRange(ushort minPort, ushort maxPort)
    {
      // This rejects an inverted range before the current bounds are touched, so a bad call leaves
      // the old range in place.
      if (minPort > maxPort)
      {
        throw new ArgumentOutOfRangeException("minPort", string.Format("Min value must be lower than max ({0} > {1})", minPort, maxPort));
      }

      s_logger.Info?.Trace(string.Format("{0} changed range from [{1}->{2}] to [{3}->{4}]", m_mapName, MinPort, MaxPort, minPort, maxPort));

      // Only the assignment order depends on this test. Both branches end with the same MinPort
      // and MaxPort.
      if (minPort > MaxPort)
      {
        MaxPort = maxPort;
        MinPort = minPort;
      }
      else
      {
        MinPort = minPort;
        MaxPort = maxPort;
      }
    }

    /// <summary>
    /// Pull a new value from the allocator. The value returned is the current value and is incremented
    /// in preparation of the next call to this method.
    /// </summary>
    /// <returns>An integer value from the specified range of allocated ports.</returns>
    public ushort Pull()
    {
      // The pull starts with a fresh SpinWait and a retry count of zero. InternalPull's retry
      // behaviour is not shown here.
      var port = InternalPull(new SpinWait(), 0);
      s_logger.Debug?.Trace(string.Format("{0} generated #{1}", m_mapName, port));

      return port;
    }

    /// <summary>
    /// Peeks the next value that will be pulled from the allocator.
    /// </summary>
    public unsafe int Peek()
    {
      // Get the current value and increment for the next port
      var currentMappedPort = *(int*)m_mapPtr;
      // The cast keeps only the low 16 bits of the counter before adding one. The result is an
      // int, so a counter at 65535 peeks as 65536 and not 0.
      return (ushort)currentMappedPort + 1;
    }
  }

  /// <summary>
  /// This class generates ports within the range specified in its constructor for the udp configuration.
  /// </summary>
  public class DistributedPortDispenser : IPortDispenser
  {
    /// <summary>
    /// This map name is not the one used by Default, so the unicast counter is kept apart from the
    /// default allocator's counter.
    /// </summary>
    private const string MapName = "com.lantedor.geckos.port_allocator";

    /// <summary>
    /// The port allocator for the unicast ports range.
    /// </summary>
    public static readonly SocketPorkAllocator UnicastPorkAllocator = new SocketPorkAllocator(MapName, 6000, 6500);

    private readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(DistributedPortDispenser));

    /// <summary>
    /// Initializes the port dispenser.
    /// </summary>
    public DistributedPortDispenser(ushort minPort, ushort maxPort)
    {
      // The bounds must be at least three apart. For example, 6000 and 6002 throw, while 6000 and
      // 6003 are accepted.
      if (maxPort <= minPort + 2)
      {
        throw new ArgumentException(string.Format("At least two free ports required: minPort({0}) maxPort({1})", minPort, maxPort));
      }

      // This overwrites the shared range. The last dispenser constructed decides the range for
      // everyone.
      UnicastPorkAllocator.UpdateRange(minPort, maxPort);
    }

    /// <summary>
    /// Gets the next free logical port to use an available physical port.
    /// <param name="exclusions">
    /// A collection of ports</param> that should not be taken into account. The port obtained is garanteed to
    /// not be used already by official systems. 
    /// <returns>The next free port to use.</returns>
    /// </summary>
    public int GetNextPort(ICollection<int> exclusions)
    {
      int port;

      // Acquire the next port from the default allocator
      ushort firstPort = UnicastPorkAllocator.Pull();

      ushort currentPort = firstPort;
      int attempts = 0;
      m_logger.Debug?.Trace($"Received port {firstPort} from the port allocator.");

      do
      {
        // The lower bound, upper bound and start are all the same port, so only that one port is
        // tested against the exclusions and ports already in use.
        port = UdpPortProvider.GetFreePort(currentPort, currentPort, currentPort, null, new[] { exclusions });

        // Ensure that the current port is free, try the next port
        if (port == -1)
        {
          ushort nextPort = UnicastPorkAllocator.Pull();
          m_logger.Debug?.Trace($"Port {currentPort} was denied by the UdpPortProvider, will now try port {nextPort}");
          currentPort = nextPort;

          // Returning to the first port means the whole cycle was tried, so the loop stops and -1
          // is returned to the caller. If another process pulls from the shared counter at the
          // same time, this exact port may be skipped, so the loop also stops once as many ports
          // as the range holds have been tried.
          if (currentPort == firstPort || ++attempts > UnicastPorkAllocator.MaxPort - UnicastPorkAllocator.MinPort)
          {
            // This can only happen if the port dispenser returns all ports in the allocated range
            break;
          }
        }
      } while (port == -1);

      return port;
    }

    /// <summary>
    /// Returns the next port without allocating it.
    /// </summary>
    public int PeekNextPort()
    {
      // This reads the shared counter without claiming it. Another process may pull the same value
      // before the caller uses it.
      return UnicastPorkAllocator.Peek();
    }
  }
}

namespace Lantedor.StreamManagement
{
  using System.Collections.Concurrent;
  using Lantedor.Network;

  /// <summary>
  /// Extensions methods for <see cref="ConcurrentDictionary{TKey,TValue}"/>
  /// </summary>
  public static class RedirectorStatisticsCollectionExtension
  {
    /// <summary>
    /// Returns the sum of all reception bitrates of the collection
    /// </summary>
    public static BitRate GetReceptionBitRateSum(this ConcurrentDictionary<object, RedirectorStatistics> instance)
    {
      // These sums read Values as a snapshot. Entries added or removed during the call may or may
      // not be counted.
      return instance.Values.Select(o => o.ReceptionBitRate).Sum();
    }

    /// <summary>
    /// Returns the sum of the lost packet of the collection
    /// </summary>
    public static long GetPacketLostSum(this ConcurrentDictionary<object, RedirectorStatistics> instance)
    {
      return instance.Values.Select(o => o.TotalPacketLost).Sum();
    }

    /// <summary>
    /// Returns the sum of the received packet of the collection
    /// </summary>
    public static long GetPacketReceivedSum(this ConcurrentDictionary<object, RedirectorStatistics> instance)
    {
      return instance.Values.Select(o => o.TotalPacketReceived).Sum();
    }
  }

  /// <summary>
  /// Keeps the state of the stream redirector
  /// </summary>
  public class RedirectorStatistics
  {
    /// <summary>
    /// Gets or sets the reception bit rate.
    /// </summary>
    /// <value>
    /// The reception bit rate.
    /// </value>
    public BitRate ReceptionBitRate { get; set; }

    /// <summary>
    /// Gets or sets the total packet lost.
    /// </summary>
    /// <value>
    /// The total packet lost.
    /// </value>
    public long TotalPacketLost { get; set; }

    /// <summary>
    /// Gets or sets the total packet received.
    /// </summary>
    /// <value>
    /// The total packet received.
    /// </value>
    public long TotalPacketReceived { get; set; }
  }

  /// <summary>
  /// Publishes the streaming statistics of the redirectors to the performance counters.
  /// </summary>
  public sealed class StreamingPerformanceCounter : IDisposable
  {
    private readonly NumberOfPerformanceCounter m_bitRateReceived;
    private readonly NumberOfPerformanceCounter m_bitRateSent;
    private readonly NumberOfPerformanceCounter m_bitRateSentLive;
    private readonly NumberOfPerformanceCounter m_bitRateSentPlayback;
    private readonly ILogger m_logger;
    private readonly ConcurrentDictionary<object, RedirectorStatistics> m_redirectorStatistics;
    private readonly NumberOfPerformanceCounter m_rtpPacketLost;
    private readonly NumberOfPerformanceCounter m_rtpPacketReceived;
    private bool m_isDisposed;

    /// <summary>
    /// Gets the incomming bit rate.
    /// </summary>
    /// <value>
    /// The incomming bit rate.
    /// </value>
    public long IncommingBitRate
    {
      get
      {
        return m_bitRateReceived.RawValue;
      }
    }

    /// <summary>
    /// Gets the outgoing bit rate.
    /// </summary>
    /// <value>
    /// The outgoing bit rate.
    /// </value>
    public long OutgoingBitRate
    {
      get
      {
        return m_bitRateSent.RawValue;
      }
    }

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public StreamingPerformanceCounter()
    {
      m_logger = GlobalLogManager.CreateInstanceLogger(this);
      m_rtpPacketLost = Define.PerformanceCounters.Redirectors.RtpPacketLost.Open<NumberOfPerformanceCounter>();
      m_rtpPacketReceived = Define.PerformanceCounters.Redirectors.RtpPacketreceived.Open<NumberOfPerformanceCounter>();
      m_bitRateSent = Define.PerformanceCounters.Redirectors.BitRateSent.Open<NumberOfPerformanceCounter>();
      m_bitRateReceived = Define.PerformanceCounters.Redirectors.BitRateReceived.Open<NumberOfPerformanceCounter>();
      m_bitRateSentLive = Define.PerformanceCounters.Redirectors.BitRateSentLive.Open<NumberOfPerformanceCounter>();
      m_bitRateSentPlayback = Define.PerformanceCounters.Redirectors.BitRateSentPlayback.Open<NumberOfPerformanceCounter>();
      // If any counter fails to open, all six are disposed, the category is created and all six
      // are opened again. The second attempt is not checked, so the counters may still be unopened
      // afterwards.
      if (!m_rtpPacketLost.IsOpened || !m_rtpPacketReceived.IsOpened || !m_bitRateSent.IsOpened || !m_bitRateReceived.IsOpened || !m_bitRateSentLive.IsOpened || !m_bitRateSentPlayback.IsOpened)
      {
        DisposeCounters();
        CreatePerformanceCounters();
        m_rtpPacketLost = Define.PerformanceCounters.Redirectors.RtpPacketLost.Open<NumberOfPerformanceCounter>();
        m_rtpPacketReceived = Define.PerformanceCounters.Redirectors.RtpPacketreceived.Open<NumberOfPerformanceCounter>();
        m_bitRateSent = Define.PerformanceCounters.Redirectors.BitRateSent.Open<NumberOfPerformanceCounter>();
        m_bitRateReceived = Define.PerformanceCounters.Redirectors.BitRateReceived.Open<NumberOfPerformanceCounter>();
        m_bitRateSentLive = Define.PerformanceCounters.Redirectors.BitRateSentLive.Open<NumberOfPerformanceCounter>();
        m_bitRateSentPlayback = Define.PerformanceCounters.Redirectors.BitRateSentPlayback.Open<NumberOfPerformanceCounter>();

      }
      m_redirectorStatistics = new ConcurrentDictionary<object, RedirectorStatistics>();
      // This resets every counter to zero, because a reopened system counter can keep the last
      // value written by an earlier process.
      Initialize();
    }

    private static void CreatePerformanceCounters()
    {
      try
      {
        // Creating the counter category needs administrative rights. When it fails, the reopen
        // that follows depends on the category already existing.
        Define.PerformanceCounters.CreateCounter(typeof(Define.PerformanceCounters.Redirectors));
      }
      catch (Exception)
      {
        //Only Admin/Service can do it.
      }
    }

    /// <summary>
    /// Disposes the performance counters.
    /// </summary>
    public void Dispose()
    {
      // The flag is set before disposing so that setters running at the same time return early and
      // do not write to disposed counters.
      m_isDisposed = true;
      DisposeCounters();
    }

    private void DisposeCounters()
    {
      m_bitRateSent.Dispose();
      m_bitRateSentLive.Dispose();
      m_bitRateSentPlayback.Dispose();
      m_rtpPacketLost.Dispose();
      m_bitRateReceived.Dispose();
      m_rtpPacketReceived.Dispose();
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Initialize()
    {
      m_bitRateSent.RawValue = 0L;
      m_bitRateSentLive.RawValue = 0L;
      m_bitRateSentPlayback.RawValue = 0L;
      m_rtpPacketLost.RawValue = 0L;
      m_bitRateReceived.RawValue = 0L;
      m_rtpPacketReceived.RawValue = 0L;
    }

    /// <summary>
    /// Removes the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    public void Remove(object key)
    {
      RedirectorStatistics statistic;
      // Statistics are removed from the dictionary only. The published totals are not recomputed
      // until the next Update.
      m_redirectorStatistics.TryRemove(key, out statistic);
    }

    private void SetPacketLost(long numberOfPacket)
    {
      if (m_isDisposed) return;

      try
      {
        m_rtpPacketLost.RawValue = numberOfPacket;
      }
      catch (Exception exception)
      {
        m_logger.TraceError(exception, exception.Message);
      }
    }

    private void SetPacketReceived(long numberOfPacket)
    {
      if (m_isDisposed) return;

      try
      {
        m_rtpPacketReceived.RawValue = numberOfPacket;
      }
      catch (Exception exception)
      {
        m_logger.TraceError(exception, exception.Message);
      }
    }

    private void SetReceptionBitRate(BitRate receptionBitrate)
    {
      if (m_isDisposed) return;

      try
      {
        // The cast truncates any fractional bits per second.
        m_bitRateReceived.RawValue = (long)receptionBitrate.BitsPerSecond;
      }
      catch (Exception exception)
      {
        m_logger.TraceError(exception, exception.Message);
      }
    }

    /// <summary>
    /// Sets the transmission bitrate.
    /// </summary>
    /// <param name="transmissionBitrate">The transmission bitrate.</param>
    public void SetTransmissionBitrate(BitRate transmissionBitrate)
    {
      if (m_isDisposed) return;

      try
      {
        m_bitRateSent.RawValue = (long)transmissionBitrate.BitsPerSecond;
      }
      catch (Exception exception)
      {
        m_logger.TraceError(exception, exception.Message);
      }
    }


    /// <summary>
    /// Sets the live transmission bitrate.
    /// </summary>
    /// <param name="transmissionBitrate">The transmission bitrate.</param>
    public void SetLiveTransmissionBitrate(BitRate transmissionBitrate)
    {
      if (m_isDisposed) return;

      try
      {
        m_bitRateSentLive.RawValue = (long)transmissionBitrate.BitsPerSecond;
      }
      catch (Exception exception)
      {
        m_logger.TraceError(exception, exception.Message);
      }
    }


    /// <summary>
    /// Sets the playback transmission bitrate.
    /// </summary>
    /// <param name="transmissionBitrate">The transmission bitrate.</param>
    public void SetPlaybackTransmissionBitrate(BitRate transmissionBitrate)
    {
      if (m_isDisposed) return;

      try
      {
        m_bitRateSentPlayback.RawValue = (long)transmissionBitrate.BitsPerSecond;
      }
      catch (Exception exception)
      {
        m_logger.TraceError(exception, exception.Message);
      }
    }


    /// <summary>
    /// Updates the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="receptionBitRate">The reception bit rate.</param>
    /// <param name="totalPacketLost">The total packet lost.</param>
    /// <param name="totalPacketReceived">The total packet received.</param>
    public void Update(object key, BitRate? receptionBitRate, long? totalPacketLost, long? totalPacketReceived)
    {
      // Only non-null arguments change the entry. A null keeps the previous value, and the related
      // counter is not republished.
      if (m_isDisposed) return;

      RedirectorStatistics statistic;
      // This check and the add that follows are not atomic. Two callers with a new key can each
      // create an entry, and the last one stored wins.
      if (!m_redirectorStatistics.TryGetValue(key, out statistic))
      {
        statistic = new RedirectorStatistics();
        m_redirectorStatistics[key] = statistic;
      }

      if (receptionBitRate != null)
      {
        statistic.ReceptionBitRate = receptionBitRate.Value;
        // The counter gets the sum across all redirectors, not the value for this key. For
        // example, rates of 2 and 3 Mbps publish 5 Mbps.
        SetReceptionBitRate(m_redirectorStatistics.GetReceptionBitRateSum());
      }

      if (totalPacketLost != null)
      {
        statistic.TotalPacketLost = totalPacketLost.Value;
        SetPacketLost(m_redirectorStatistics.GetPacketLostSum());
      }

      if (totalPacketReceived != null)
      {
        statistic.TotalPacketReceived = totalPacketReceived.Value;
        SetPacketReceived(m_redirectorStatistics.GetPacketReceivedSum());
      }
    }
  }
}
