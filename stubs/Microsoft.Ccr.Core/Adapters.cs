// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): adapters from APM Begin/End calls and from
// completion events onto ports. Every APM adapter calls Begin when it is created; End's result
// goes to the success port, and what Begin or End throws to the exception port.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Microsoft.Ccr.Core.Arbiters;

namespace Microsoft.Ccr.Core
{
    public static partial class Arbiter
    {
        public static PortSet<T, Exception> FromAsyncEndMethod<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
            => Apm.Start(begin, end);

        public static PortSet<T, Exception> FromIAsyncResult<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
            => Apm.Start(begin, end);

        public static PortSet<T, Exception> FromBeginEnd<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
            => Apm.Start(begin, end);

        public static PortSet<T, Exception> FromAsyncAction<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
            => Apm.Start(begin, end);

        /// <summary>Begin only: End is the End method of the object the Begin call was made on (see <see cref="Apm.FindEnd{T}"/>).</summary>
        public static PortSet<T, Exception> FromAsyncEnd<T>(Func<AsyncCallback, IAsyncResult> begin)
            => Apm.StartFindingEnd<T>(callback => begin(callback), begin);

        /// <summary>A task that completes once the handler of the outcome has run.</summary>
        public static ITask FromAsyncCallback<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end, Handler<T> handler, Handler<Exception> exceptionHandler)
            => Choice(Apm.Start(begin, end), handler, exceptionHandler);

        /// <summary>As above, End being found as for <see cref="FromAsyncEnd{T}"/>.</summary>
        public static ITask FromAsyncCallback<T>(Action<AsyncCallback> begin, Handler<T> handler, Handler<Exception> exceptionHandler)
            => Choice(Apm.StartFindingEnd<T>(begin, begin), handler, exceptionHandler);

        public static ITask FromBeginEndMethods<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end, Handler<T> handler, Handler<Exception> exceptionHandler)
            => Choice(Apm.Start(begin, end), handler, exceptionHandler);

        /// <summary>
        /// As <see cref="FromAsyncCallback{T}(Action{AsyncCallback}, Handler{T}, Handler{Exception})"/>;
        /// a <see cref="TimeoutException"/> goes to <paramref name="timeoutHandler"/> before the exception handler.
        /// </summary>
        public static ITask FromAsyncEndMethod<T>(Handler<TimeoutException> timeoutHandler, Action<AsyncCallback> begin, Handler<T> handler, Handler<Exception> exceptionHandler)
        {
            return Choice(Apm.StartFindingEnd<T>(begin, begin), handler, exception =>
            {
                if (exception is TimeoutException timeout) timeoutHandler?.Invoke(timeout);
                exceptionHandler(exception);
            });
        }

        /// <summary>The two receivers of the outcome, for <see cref="Choice(ReceiverTask[])"/>; End is found as for <see cref="FromAsyncEnd{T}"/>.</summary>
        public static ReceiverTask[] FromBeginEndAsyncOperation<T>(Action<AsyncCallback> begin, Handler<T> handler, Handler<Exception> exceptionHandler)
        {
            var ports = Apm.StartFindingEnd<T>(begin, begin);
            return new ReceiverTask[] { Receive(false, ports.P0, handler), Receive(false, ports.P1, exceptionHandler) };
        }

        /// <summary>A task that completes once End has returned (its result is not kept) or the exception handler has run.</summary>
        public static ITask FromAsyncPattern<TRequest, TResponse>(Func<TRequest, AsyncCallback, object, IAsyncResult> begin,
            Func<IAsyncResult, TResponse> end, TRequest request, Handler<Exception> exceptionHandler)
        {
            return Choice(Apm.Start(callback => begin(request, callback, null), end), CcrServiceBase.EmptyHandler, exceptionHandler);
        }

        /// <summary>Same as <see cref="FromAsyncPattern{TRequest,TResponse}"/>.</summary>
        public static ITask FromAsyncEnd<TRequest, TResponse>(Func<TRequest, AsyncCallback, object, IAsyncResult> begin,
            Func<IAsyncResult, TResponse> end, TRequest request, Handler<Exception> exceptionHandler)
            => FromAsyncPattern(begin, end, request, exceptionHandler);

        /// <summary>An exception handler that handles the exceptions of type T; others go on to the causality.</summary>
        public static Handler<Exception> Trap<T>(Handler<T> handler) where T : Exception
        {
            return exception =>
            {
                if (exception is T trapped) handler(trapped);
                else ExceptionDispatchInfo.Capture(exception).Throw();
            };
        }

        /// <summary>
        /// Makes an event handler of the delegate type (sender, args) for a completion event, and a
        /// task that completes at once. Give the handler to <see cref="FromEvent{TArgs}"/> to get its ports.
        /// </summary>
        public static ITask FromHandler<TDelegate>(out TDelegate handler) where TDelegate : Delegate
        {
            var parameters = typeof(TDelegate).GetMethod("Invoke").GetParameters();
            if (parameters.Length != 2)
                throw new ArgumentException(typeof(TDelegate).Name + " is not an event handler (sender, args).");
            var sinkType = typeof(EventSink<>).MakeGenericType(parameters[1].ParameterType);
            var sink = Activator.CreateInstance(sinkType, nonPublic: true);
            handler = (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), sink, sinkType.GetMethod(nameof(EventSink<object>.Invoke)));
            return CompletionTask.Completed();
        }

        /// <summary>
        /// The ports of a handler made by <see cref="FromHandler{TDelegate}"/>: the event args, or the
        /// exception for args that carry an error (an <see cref="AsyncCompletedEventArgs"/> with
        /// Error set, or cancelled).
        /// </summary>
        public static PortSet<TArgs, Exception> FromEvent<TArgs>(Delegate handler)
        {
            if (handler?.Target is EventSink<TArgs> sink) return sink.Ports;
            throw new ArgumentException("The handler was not made by Arbiter.FromHandler for " + typeof(TArgs).Name + ".", nameof(handler));
        }

        private sealed class EventSink<TArgs>
        {
            internal readonly PortSet<TArgs, Exception> Ports = new PortSet<TArgs, Exception>();

            public void Invoke(object sender, TArgs args)
            {
                if (args is AsyncCompletedEventArgs completed && (completed.Error != null || completed.Cancelled))
                    Ports.P1.Post(completed.Error ?? new OperationCanceledException("The operation was cancelled."));
                else
                    Ports.P0.Post(args);
            }
        }
    }

    internal static class Apm
    {
        internal static PortSet<T, Exception> Start<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
        {
            var ports = new PortSet<T, Exception>();
            try
            {
                begin(asyncResult =>
                {
                    T result;
                    try
                    {
                        result = end(asyncResult);
                    }
                    catch (Exception e)
                    {
                        ports.P1.Post(e);
                        return;
                    }
                    ports.P0.Post(result);
                });
            }
            catch (Exception e)
            {
                ports.P1.Post(e);
            }
            return ports;
        }

        /// <summary>Begin without End: End is found from <paramref name="beginDelegate"/> first.</summary>
        internal static PortSet<T, Exception> StartFindingEnd<T>(Action<AsyncCallback> begin, Delegate beginDelegate)
        {
            Func<IAsyncResult, T> end;
            try
            {
                end = FindEnd<T>(beginDelegate);
            }
            catch (Exception e)
            {
                var failed = new PortSet<T, Exception>();
                failed.P1.Post(e);
                return failed;
            }
            return Start(begin, end);
        }

        /// <summary>
        /// Finds the End method for a Begin call made inside <paramref name="begin"/>: a public
        /// End…(IAsyncResult) returning T on an object the delegate captured (its closure's fields,
        /// two levels deep). When the delegate's code calls Begin…, only End… of the same name fits.
        /// </summary>
        internal static Func<IAsyncResult, T> FindEnd<T>(Delegate begin)
        {
            var beginNames = new HashSet<string>();
            foreach (var name in CalledMethodNames(begin.Method))
                if (name.StartsWith("Begin", StringComparison.Ordinal)) beginNames.Add(name);

            foreach (var target in Captured(begin.Target, 0, new List<object>()))
            {
                var types = new List<Type> { target.GetType() };
                types.AddRange(target.GetType().GetInterfaces());
                foreach (var type in types)
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!method.Name.StartsWith("End", StringComparison.Ordinal) || !typeof(T).IsAssignableFrom(method.ReturnType)) continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length != 1 || parameters[0].ParameterType != typeof(IAsyncResult)) continue;
                    if (beginNames.Count > 0 && !beginNames.Contains("Begin" + method.Name.Substring(3))) continue;
                    var instance = target;
                    return asyncResult => Invoke<T>(method, instance, asyncResult);
                }
            }
            throw new MissingMethodException("No End method returning " + typeof(T).Name + " found for " +
                (beginNames.Count > 0 ? string.Join(", ", beginNames) : "the Begin call") + ".");
        }

        private static T Invoke<T>(MethodInfo method, object target, IAsyncResult asyncResult)
        {
            try
            {
                return (T)method.Invoke(target, new object[] { asyncResult });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static IEnumerable<object> Captured(object value, int depth, List<object> seen)
        {
            if (value == null || value is Delegate || value is string || value.GetType().IsPrimitive || value is Array) yield break;
            foreach (var s in seen)
                if (ReferenceEquals(s, value)) yield break;
            seen.Add(value);
            yield return value;
            if (depth >= 2) yield break;
            var type = value.GetType();
            if (type.Assembly == typeof(object).Assembly) yield break;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (var inner in Captured(field.GetValue(value), depth + 1, seen))
                    yield return inner;
        }

        /// <summary>Names of the methods called by call/callvirt in the method's IL.</summary>
        private static IEnumerable<string> CalledMethodNames(MethodInfo method)
        {
            byte[] il;
            try
            {
                il = method.GetMethodBody()?.GetILAsByteArray();
            }
            catch (Exception)
            {
                il = null;
            }
            if (il == null) yield break;
            var typeArguments = method.DeclaringType != null && method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
            var methodArguments = method.IsGenericMethod ? method.GetGenericArguments() : null;
            for (int i = 0; i + 4 < il.Length; i++)
            {
                if (il[i] != 0x28 && il[i] != 0x6F) continue; // call, callvirt
                int token = BitConverter.ToInt32(il, i + 1);
                int table = (token >> 24) & 0xFF;
                if (table != 0x06 && table != 0x0A && table != 0x2B) continue; // MethodDef, MemberRef, MethodSpec
                MethodBase called = null;
                try
                {
                    called = method.Module.ResolveMethod(token, typeArguments, methodArguments);
                }
                catch (Exception)
                {
                }
                if (called != null) yield return called.Name;
            }
        }
    }
}
