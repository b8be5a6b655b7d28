using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using IntrusionPanelDdk;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Ddk.Attributes;

namespace Tests.IntrusionDdk
{
    /// <summary>
    /// The example plug-in's panel, built and connected as examples/IntrusionPanelDdk does it (from the plug-in's
    /// own attribute: the kit's descriptor holds WPF types, which Mono lacks), with every change the kit raises
    /// from its processing thread collected as text.
    /// </summary>
    sealed class PanelSession : IDisposable
    {
        readonly AutoResetEvent m_batchDone = new AutoResetEvent(false);
        readonly Queue<DdkEventArgs> m_queue;
        volatile bool m_inBatch;
        public readonly List<string> Events = new List<string>();
        public readonly ExamplePanel Panel;

        public PanelSession()
        {
            var attribute = typeof(ExamplePanel).Assembly.GetCustomAttribute<AlarmPanelExtensionAttribute>();
            Panel = (ExamplePanel)Activator.CreateInstance(attribute.AlarmPanelType);
            m_queue = (Queue<DdkEventArgs>)typeof(AlarmPanel).GetField("m_eventsQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Panel);
            Panel.StartProcessingEvents += (s, e) => m_inBatch = true;
            Panel.StopProcessingEvents += (s, e) => { m_inBatch = false; m_batchDone.Set(); };
            Panel.AlarmPanelChanged += (s, e) => Add($"panel {((IntrusionUnitOnlineStateChange)e).OnlineState}");
            Panel.IntrusionAreaStateChanged += (s, e) => Add(Describe(e));
            Panel.InputStateChanged += (s, e) => Add(Describe(e));
            Panel.ApplySettings(new XElement("ExamplePanel", new XAttribute("Host", "127.0.0.1"), new XAttribute("Port", "3101")), false);
            Panel.ConnectToAlarmPanel().Wait();
            Push();
        }

        /// <summary>
        /// Pushes the queued changes and waits until the processing thread has raised them all: a batch may end
        /// while the push is still queueing, and the rest then comes in the next one.
        /// </summary>
        public List<string> Push(TimeSpan? wait = null)
        {
            lock (Events)
                Events.Clear();
            Panel.UpdateAlarmPanel();
            var deadline = DateTime.UtcNow + (wait ?? TimeSpan.FromSeconds(5));
            while (!Drained() && DateTime.UtcNow < deadline)
                m_batchDone.WaitOne(TimeSpan.FromMilliseconds(20));
            lock (Events)
                return new List<string>(Events);
        }

        bool Drained()
        {
            lock (m_queue)
                return m_queue.Count == 0 && !m_inBatch;
        }

        public IntrusionArea Area(string id) => Panel.GetSpecificInstrusionArea(id);

        void Add(string text)
        {
            lock (Events)
                Events.Add(text);
        }

        static string Describe(DdkEventArgs e)
        {
            switch (e)
            {
                case IntrusionAreaStateChange c: return $"area {c.UniqueId} {c.PreviousState}->{c.State}";
                case IntrusionAreaBypassStateChange c: return $"area {c.UniqueId} bypass {c.State}";
                case InputStateChange c: return $"input {c.UniqueId} {c.State}";
                case InputBypassStateChange c: return $"input {c.UniqueId} bypass {c.State}";
                default: return e.GetType().Name;
            }
        }

        public void Dispose() => Panel.Dispose();
    }
}
