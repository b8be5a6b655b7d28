using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// The one outcome of a call, whatever its type: yielded by an iterator it completes when the
    /// outcome has been posted; then <see cref="Test{T}"/> tells which type it is.
    /// </summary>
    public class ResultPort : IterativeTask
    {
        private readonly Waiter m_waiter;

        public ResultPort() : this(new Waiter()) { }

        private ResultPort(Waiter waiter) : base(waiter.Wait)
        {
            m_waiter = waiter;
        }

        public void Post(object outcome) { m_waiter.Port.Post(outcome ?? Waiter.Null); }

        /// <summary>Type of the posted outcome (null before one arrived).</summary>
        public Type ResultType { get { return m_waiter.HasResult ? m_waiter.Result?.GetType() : null; } }

        public bool Test<T>(out T value)
        {
            if (m_waiter.HasResult && m_waiter.Result is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        private sealed class Waiter
        {
            internal static readonly object Null = new object();
            internal readonly Port<object> Port = new Port<object>();
            internal bool HasResult;
            internal object Result;

            internal IEnumerator<ITask> Wait()
            {
                yield return Arbiter.Receive(false, Port, outcome =>
                {
                    Result = ReferenceEquals(outcome, Null) ? null : outcome;
                    HasResult = true;
                });
            }
        }
    }
}
