using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// One named client operation (the method that runs it and the ONVIF operation it calls):
    /// runs its steps, logging a step that throws and how long the whole took.
    /// </summary>
    public sealed class ClientOperation : IDisposable
    {
        private readonly string m_method;
        private readonly string m_operation;
        private readonly Stopwatch m_watch = Stopwatch.StartNew();

        public ClientOperation(string method, string operation, object state)
        {
            m_method = method;
            m_operation = operation;
            State = state;
        }

        public object State { get; private set; }

        /// <summary>The steps of <paramref name="steps"/>, with a failing step logged under the operation's name (and the steps' outcome kept).</summary>
        public IEnumerator<ITask> InvokeMethodInCCR(IEnumerator<ITask> steps)
        {
            return new LoggedSteps(steps, m_method + " (" + m_operation + ")");
        }

        private sealed class LoggedSteps : IOutcomeSteps
        {
            private readonly IEnumerator<ITask> m_steps;
            private readonly string m_name;

            public LoggedSteps(IEnumerator<ITask> steps, string name)
            {
                m_steps = steps;
                m_name = name;
            }

            public object Outcome { get { return (m_steps as IOutcomeSteps)?.Outcome; } }
            public ITask Current { get { return m_steps.Current; } }
            object System.Collections.IEnumerator.Current { get { return m_steps.Current; } }

            public bool MoveNext()
            {
                try
                {
                    return m_steps.MoveNext();
                }
                catch (Exception e)
                {
                    Log.WriteErrorLine(m_name + ": " + e.Message);
                    throw;
                }
            }

            public void Reset() { m_steps.Reset(); }
            public void Dispose() { m_steps.Dispose(); }
        }

        public void Dispose()
        {
            m_watch.Stop();
            Trace.WriteLine("[ONVIFCommunicationLayer] " + m_operation + " took " + m_watch.ElapsedMilliseconds + " ms");
        }
    }

    public static class IteratorExtensions
    {
        /// <summary>
        /// A task that runs <paramref name="steps"/> to their end, then posts their outcome (of
        /// steps that keep one) on <paramref name="resultPort"/>; an exception a step throws is
        /// posted there too.
        /// </summary>
        /// <remarks>
        /// The port may take the outcome itself, or a response that carries it as a member (a
        /// GetXxxConfigurationResponse for the configuration): the outcome is then set on a new one.
        /// </remarks>
        public static ITask RunToCompletion<T, TException>(this IEnumerator<ITask> steps, object resultPort)
            where TException : Exception
        {
            return Arbiter.FromIteratorHandler(() => Guarded<T, TException>(steps, resultPort));
        }

        private static void Post(object port, object value)
        {
            foreach (var post in port.GetType().GetMethods())
            {
                if (post.Name != "Post" || post.GetParameters().Length != 1)
                    continue;
                var type = post.GetParameters()[0].ParameterType;
                if (value == null ? !type.IsValueType : type.IsInstanceOfType(value))
                {
                    post.Invoke(port, new[] { value });
                    return;
                }
            }
            foreach (var post in port.GetType().GetMethods())
            {
                if (post.Name != "Post" || post.GetParameters().Length != 1 || value == null)
                    continue;
                var type = post.GetParameters()[0].ParameterType;
                var ctor = type.GetConstructor(Type.EmptyTypes);
                if (ctor == null)
                    continue;
                foreach (var member in type.GetProperties())
                {
                    if (member.CanWrite && member.PropertyType.IsInstanceOfType(value))
                    {
                        var carrier = ctor.Invoke(null);
                        member.SetValue(carrier, value, null);
                        post.Invoke(port, new[] { carrier });
                        return;
                    }
                }
            }
            throw new InvalidOperationException("The port " + port.GetType().Name + " takes no " + value?.GetType().Name + ".");
        }

        private static IEnumerator<ITask> Guarded<T, TException>(IEnumerator<ITask> steps, object resultPort)
            where TException : Exception
        {
            while (true)
            {
                ITask step;
                try
                {
                    if (!steps.MoveNext())
                        break;
                    step = steps.Current;
                }
                catch (TException e)
                {
                    Post(resultPort, e);
                    yield break;
                }
                yield return step;
            }
            var outcome = (steps as IOutcomeSteps)?.Outcome;
            if (outcome is T || outcome is Exception)
                Post(resultPort, outcome);
        }
    }
}
