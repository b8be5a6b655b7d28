/*
 * Wraps one wait on a result-or-exception port as a one-task iterator for CCR iterator scheduling.
 * The first MoveNext yields a Choice task that fires for whichever message arrives first. That
 * task stores the message in Outcome and runs the matching callback, which may be null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>Steps that end with an outcome: a result or an exception (null before the end).</summary>
    public interface IOutcomeSteps : IEnumerator<ITask>
    {
        object Outcome { get; }
    }

    /// <summary>One step, waiting for <c>outcome</c>, then keeping what arrived.</summary>
    public sealed class OutcomeSteps<T> : IOutcomeSteps
    {
        private readonly PortSet<T, Exception> m_outcome;
        private readonly Action m_succeeded, m_failed;
        private int m_step;

        public OutcomeSteps(PortSet<T, Exception> outcome, Action succeeded, Action failed)
        {
            m_outcome = outcome;
            m_succeeded = succeeded;
            m_failed = failed;
        }

        public object Outcome { get; private set; }
        public ITask Current { get; private set; }
        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext()
        {
            // Only the first call yields the Choice and every later call ends the sequence, so the
            // steps are single-use; that is also why Reset throws.
            if (m_step++ != 0)
                return false;
            Current = Arbiter.Choice(m_outcome,
                result => { Outcome = result; m_succeeded?.Invoke(); },
                exception => { Outcome = exception; m_failed?.Invoke(); });
            return true;
        }

        public void Reset() { throw new NotSupportedException(); }
        public void Dispose() { }
    }
}
