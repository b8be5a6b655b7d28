/*
 * Records labelled events with the time elapsed since the last Restart, stops recording once
 * Complete is called, and renders the list as one line per event. Every member locks the event
 * list, so entries from several threads are stored in order and Restart, Event and Complete never
 * interleave.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Lantedor.Utils;

namespace Lantedor.Media.Gateway.Source
{
    class FirstFrameLog
    {
        private readonly Stopwatch m_stopwatch = new Stopwatch();
        
        private readonly List<Tuple<TimeSpan, string>> m_events = new List<Tuple<TimeSpan, string>>();
        private bool m_completed;

        public void Restart()
        {
            lock (m_events)
            {
                m_completed = false;
                m_events.Clear();
                m_stopwatch.Restart();
            }
        }

        public void Event(string s)
        {
            lock (m_events)
            {
                // After Complete, further events are dropped until Restart clears the flag.
                if (m_completed)
                    return;

                m_events.Add(new Tuple<TimeSpan, string>(m_stopwatch.Elapsed, s));
            }
        }

        public void Complete(string s, bool success)
        {
            lock (m_events)
            {
                // Event takes the same lock again, which a Monitor lock allows on the same thread;
                // both entries are stored before the completed flag is set.
                Event(s);
                Event(success ? "Completed successfully" :  "Completed with error");
                m_completed = true;
                m_stopwatch.Stop();
            }
        }
        
        public override string ToString()
        {
            var result = new StringBuilder();
            lock (m_events)
            {
                foreach (var @event in m_events)
                {
                    result.AppendLine($"{@event.Item1.ToLogSpan()} {@event.Item2}");
                }
            }
            return result.ToString();
        }
    }
}
