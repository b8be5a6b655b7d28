using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using UnitDriverCommon;

namespace Tests
{
    /// <summary>
    /// A driver loaded by the example driver host, with the replies and events it printed.
    /// </summary>
    public sealed class HostSession : IDisposable
    {
        private readonly BlockingCollection<Tuple<string, object[]>> m_received = new BlockingCollection<Tuple<string, object[]>>();

        public HostSession(string driverFileName)
        {
            Host = new DriverHost.DriverHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driverFileName), TextWriter.Null);
            Host.Received += (name, values) => m_received.Add(Tuple.Create(name, values));
        }

        public DriverHost.DriverHost Host { get; private set; }

        public void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Host.Execute(line);
            }
        }

        /// <summary>
        /// The next reply or event of that name (others are skipped), deserialized, and the unit
        /// GUID it came with.
        /// </summary>
        public T Next<T>(string callback, out string unitGuid, int seconds = 60) where T : class
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            Tuple<string, object[]> item;
            while (m_received.TryTake(out item, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (item.Item1 == callback)
                {
                    unitGuid = (string)item.Item2[0];
                    return (T)XmlInterfaceHelpers.XMLDeSerializeObject((string)item.Item2[1]);
                }
            }
            throw new TimeoutException("No " + callback + " within " + seconds + " s");
        }

        public T Next<T>(string callback, int seconds = 60) where T : class
        {
            string unitGuid;
            return Next<T>(callback, out unitGuid, seconds);
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }

    /// <summary>
    /// A folder of its own for one test, removed afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lantedor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public void Dispose()
        {
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }
    }
}
