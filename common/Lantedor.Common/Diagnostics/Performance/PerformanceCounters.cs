using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Lantedor.Diagnostics.Performance
{
    /// <summary>One counter of a category: its names and kind; <see cref="Open{T}"/> attaches to it.</summary>
    public sealed class PerformanceCounterDefinition
    {
        public PerformanceCounterDefinition(string categoryName, string counterName, PerformanceCounterType counterType, string help = null)
        {
            CategoryName = categoryName;
            CounterName = counterName;
            CounterType = counterType;
            CounterHelp = help ?? counterName;
        }

        /// <summary>A definition whose names and kind are set one by one.</summary>
        public PerformanceCounterDefinition()
        {
        }

        public string CategoryName { get; set; }
        public string CounterName { get; set; }
        public PerformanceCounterType CounterType { get; set; }
        public string CounterHelp { get; set; }
        /// <summary>The same as <see cref="CounterHelp"/>.</summary>
        public string HelpString { get { return CounterHelp; } set { CounterHelp = value; } }
        /// <summary>The name of the base counter of an average or rate; null when it has none.</summary>
        public string BaseCounterName { get; set; }

        /// <summary>
        /// Attaches to the instance <paramref name="instanceName"/> of the system counter of a
        /// multi-instance category (writable unless <paramref name="writable"/> is false), or keeps
        /// the value in this process when the system has no such counter.
        /// </summary>
        public T Open<T>(string instanceName, bool writable) where T : PerformanceCounterBase, new()
        {
            var counter = new T();
            counter.Attach(this, instanceName, writable);
            return counter;
        }

        /// <summary>
        /// Attaches to the system counter (writable, this process's instance). When the system has
        /// no such counter the returned object is not <see cref="PerformanceCounterBase.IsOpened"/>
        /// and keeps its value in this process only.
        /// </summary>
        public T Open<T>() where T : PerformanceCounterBase, new()
        {
            var counter = new T();
            counter.Attach(this);
            return counter;
        }
    }

    /// <summary>A writable counter: the system one when it could be opened, else an in-process value.</summary>
    public abstract class PerformanceCounterBase : PerformanceCounterWrapper, IDisposable
    {
        private PerformanceCounter m_counter;
        private long m_localValue;

        public PerformanceCounterDefinition Definition { get; private set; }

        public bool IsOpened
        {
            get { return m_counter != null; }
        }

        internal void Attach(PerformanceCounterDefinition definition)
        {
            Attach(definition, null, true);
        }

        internal void Attach(PerformanceCounterDefinition definition, string instanceName, bool writable)
        {
            Definition = definition;
            try
            {
                if (PerformanceCounterCategory.Exists(definition.CategoryName)
                    && PerformanceCounterCategory.CounterExists(definition.CounterName, definition.CategoryName))
                {
                    m_counter = string.IsNullOrEmpty(instanceName)
                        ? new PerformanceCounter(definition.CategoryName, definition.CounterName, !writable)
                        : new PerformanceCounter(definition.CategoryName, definition.CounterName, instanceName, !writable);
                }
            }
            catch (Exception)
            {
                m_counter = null;
            }
        }

        public long RawValue
        {
            get { return m_counter != null ? m_counter.RawValue : Interlocked.Read(ref m_localValue); }
            set
            {
                if (m_counter != null) m_counter.RawValue = value;
                else Interlocked.Exchange(ref m_localValue, value);
            }
        }

        protected long IncrementBy(long value)
        {
            return m_counter != null ? m_counter.IncrementBy(value) : Interlocked.Add(ref m_localValue, value);
        }

        public void Close()
        {
            m_counter?.Close();
        }

        public void Dispose()
        {
            m_counter?.Dispose();
            m_counter = null;
        }
    }

    /// <summary>A count of items (NumberOfItems64).</summary>
    public class NumberOfPerformanceCounter : PerformanceCounterBase
    {
        public long Increment() { return IncrementBy(1); }
        public long Decrement() { return IncrementBy(-1); }
        public long Add(long value) { return IncrementBy(value); }
        public void Reset() { RawValue = 0; }
    }

    /// <summary>
    /// An average duration (AverageTimer32): the total elapsed ticks in <see cref="PerformanceCounterBase.RawValue"/>
    /// and the number of operations in <see cref="Count"/>.
    /// </summary>
    public class AverageTimer32PerformanceCounter : PerformanceCounterBase
    {
        private long m_count;

        public long Count
        {
            get { return Interlocked.Read(ref m_count); }
        }

        public TimeSpan Average
        {
            get
            {
                long count = Count;
                return count == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(RawValue / count);
            }
        }

        /// <summary>Records one operation that took <paramref name="elapsed"/>.</summary>
        public void Increment(TimeSpan elapsed)
        {
            IncrementBy(elapsed.Ticks);
            Interlocked.Increment(ref m_count);
        }

        /// <summary>Records one operation that the stopwatch timed.</summary>
        public void Increment(Stopwatch stopwatch)
        {
            Increment(stopwatch.Elapsed);
        }

        public void Reset()
        {
            RawValue = 0;
            Interlocked.Exchange(ref m_count, 0);
        }
    }

    /// <summary>An average of reported values (AverageCount64): their sum, and their number in <see cref="Count"/>.</summary>
    public class AverageCount64PerformanceCounter : PerformanceCounterBase
    {
        private long m_count;

        public long Count
        {
            get { return Interlocked.Read(ref m_count); }
        }

        /// <summary>Records one value.</summary>
        public new long IncrementBy(long value)
        {
            Interlocked.Increment(ref m_count);
            return base.IncrementBy(value);
        }
    }

    /// <summary>A rate of items per second (RateOfCountsPerSecond32): the count of items processed.</summary>
    public class RateOfCountsPerSecondPerformanceCounter : PerformanceCounterBase
    {
        /// <summary>Counts the items processed since the last measurement.</summary>
        public new long IncrementBy(long value)
        {
            return base.IncrementBy(value);
        }
    }
}

namespace Lantedor.Sentinel.Common.Config.Define
{
    using Lantedor.Diagnostics.Performance;

    /// <summary>
    /// The platform's performance counter categories: each nested class is one category whose
    /// static <see cref="PerformanceCounterDefinition"/> fields are its counters.
    /// </summary>
    public class PerformanceCounters
    {
        protected PerformanceCounters()
        {
        }

        public static class MediaRouter
        {
            public const string CategoryName = "Lantedor.StreamManagement.MediaRouter";
            public static readonly PerformanceCounterDefinition DescribeRequests = new PerformanceCounterDefinition(CategoryName, "Describe requests", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition DescribeRequestErrors = new PerformanceCounterDefinition(CategoryName, "Describe request errors", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AverageDescribeTime = new PerformanceCounterDefinition(CategoryName, "Average describe time", PerformanceCounterType.AverageTimer32);
            public static readonly PerformanceCounterDefinition GetParameterRequests = new PerformanceCounterDefinition(CategoryName, "GetParameter requests", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition GetParameterRequestErrors = new PerformanceCounterDefinition(CategoryName, "GetParameter request errors", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AverageGetParameterTime = new PerformanceCounterDefinition(CategoryName, "Average GetParameter time", PerformanceCounterType.AverageTimer32);
            public static readonly PerformanceCounterDefinition SetupRequests = new PerformanceCounterDefinition(CategoryName, "Setup requests", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition SetupRequestErrors = new PerformanceCounterDefinition(CategoryName, "Setup request errors", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AverageSetupTime = new PerformanceCounterDefinition(CategoryName, "Average setup time", PerformanceCounterType.AverageTimer32);
            public static readonly PerformanceCounterDefinition AnnounceRequests = new PerformanceCounterDefinition(CategoryName, "Announce requests", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AnnounceRequestErrors = new PerformanceCounterDefinition(CategoryName, "Announce request errors", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AverageAnnounceTime = new PerformanceCounterDefinition(CategoryName, "Average announce time", PerformanceCounterType.AverageTimer32);
        }

        public static class Redirectors
        {
            public const string CategoryName = "Lantedor.StreamManagement.Redirectors";
            public static readonly PerformanceCounterDefinition DescribeRequests = new PerformanceCounterDefinition(CategoryName, "Describe requests", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AverageDescribeTime = new PerformanceCounterDefinition(CategoryName, "Average describe time", PerformanceCounterType.AverageTimer32);
            public static readonly PerformanceCounterDefinition SetupRequests = new PerformanceCounterDefinition(CategoryName, "Setup requests", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition AverageSetupTime = new PerformanceCounterDefinition(CategoryName, "Average setup time", PerformanceCounterType.AverageTimer32);
            public static readonly PerformanceCounterDefinition RtpPacketLost = new PerformanceCounterDefinition(CategoryName, "RTP packets lost", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition RtpPacketreceived = new PerformanceCounterDefinition(CategoryName, "RTP packets received", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition BitRateSent = new PerformanceCounterDefinition(CategoryName, "Bit rate sent", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition BitRateReceived = new PerformanceCounterDefinition(CategoryName, "Bit rate received", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition BitRateSentLive = new PerformanceCounterDefinition(CategoryName, "Bit rate sent live", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition BitRateSentPlayback = new PerformanceCounterDefinition(CategoryName, "Bit rate sent playback", PerformanceCounterType.NumberOfItems64);
        }

        public static class AccessManager
        {
            public const string CategoryName = "Lantedor.AccessControl.AccessManager";
            public static readonly PerformanceCounterDefinition ActionsReceived = new PerformanceCounterDefinition(CategoryName, "Actions received", PerformanceCounterType.NumberOfItems64);
            public static readonly PerformanceCounterDefinition ExceptionsEscapedCount = new PerformanceCounterDefinition(CategoryName, "Exceptions escaped", PerformanceCounterType.NumberOfItems64);
        }

        /// <summary>
        /// Creates the system category of each nested class; an existing one is re-created only
        /// when <paramref name="recreate"/>. Needs the rights to create performance categories.
        /// </summary>
        public static void CreateCounters(bool recreate)
        {
            foreach (var categoryClass in typeof(PerformanceCounters).GetNestedTypes(BindingFlags.Public))
            {
                var categoryName = categoryClass.GetField("CategoryName", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string;
                if (categoryName == null) continue;
                if (recreate || !PerformanceCounterCategory.Exists(categoryName))
                {
                    CreateCounter(categoryClass);
                }
            }
        }

        /// <summary>
        /// Creates (or re-creates) the system category that <paramref name="categoryClass"/>
        /// describes, with all its counters. Needs the rights to create performance categories.
        /// </summary>
        public static void CreateCounter(Type categoryClass)
        {
            var definitions = categoryClass.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(PerformanceCounterDefinition))
                .Select(f => (PerformanceCounterDefinition)f.GetValue(null))
                .ToList();
            if (definitions.Count == 0) return;

            var categoryName = definitions[0].CategoryName;
            var data = new CounterCreationDataCollection();
            foreach (var definition in definitions)
            {
                data.Add(new CounterCreationData(definition.CounterName, definition.CounterHelp, definition.CounterType));
                if (definition.CounterType == PerformanceCounterType.AverageTimer32)
                {
                    data.Add(new CounterCreationData(definition.CounterName + " base", definition.CounterHelp, PerformanceCounterType.AverageBase));
                }
            }
            if (PerformanceCounterCategory.Exists(categoryName))
            {
                PerformanceCounterCategory.Delete(categoryName);
            }
            PerformanceCounterCategory.Create(categoryName, categoryName, PerformanceCounterCategoryType.SingleInstance, data);
        }
    }
}

namespace Lantedor.Sentinel.Common
{
    /// <summary>The platform's definitions, reached as <c>Define.X</c> (the same as namespace Config.Define).</summary>
    public static class Define
    {
        /// <summary>The performance counter categories of <see cref="Config.Define.PerformanceCounters"/>.</summary>
        public sealed class PerformanceCounters : Config.Define.PerformanceCounters
        {
            private PerformanceCounters()
            {
            }
        }
    }
}
