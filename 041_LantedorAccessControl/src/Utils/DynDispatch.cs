/*
 * Routes a value to a handler chosen by the value's exact runtime type. Each class holds a
 * dictionary from Type to a delegate. Add<V> wraps a handler typed on V into a delegate over the
 * base type, and Run looks up dispatchValue.GetType(), invokes the match and reports whether one
 * existed. The variants differ only in how many extra arguments Run passes through, whether the
 * handler is awaited, and whether a result comes back through an out parameter. Implementing
 * IEnumerable alongside Add lets callers fill a dispatcher with collection initializer syntax, one
 * handler per braced entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// Handlers take only the dispatched value; the lookup rules noted in Run apply to every class
    /// in this file.
    /// </summary>
    public class DynDispatch<T> : IEnumerable
    {
        /// <summary>
        /// Keyed by the exact type a handler was registered for. Registering the same type again
        /// overwrites the earlier handler instead of throwing, because the indexer is used rather
        /// than Dictionary.Add.
        /// </summary>
        public Dictionary<Type, Action<T>> m_actions = new Dictionary<Type, Action<T>>();
        private bool m_ran;

        public void AddFromReflection(Type parameterType, object obj, MethodInfo meth)
        {
            // The caller must keep parameterType consistent with meth's single parameter. A
            // mismatch surfaces only when Run invokes the delegate, as an exception from
            // MethodInfo.Invoke; exceptions thrown by meth itself arrive wrapped in
            // TargetInvocationException.
            m_actions[parameterType] = p => { meth.Invoke(obj, new object[] { p }); };
        }

        public void Add<V>(Action<V> run)
            where V : T
        {
            // Run selects this delegate only when the value's runtime type is exactly V, so the
            // cast through object succeeds for every value that reaches it via Run.
            m_actions[typeof(V)] = p => { run((V)(object)p); };
        }

        public IEnumerator GetEnumerator()
        {
            // Enumeration yields the dictionary's KeyValuePair<Type, Action<T>> entries.
            return m_actions.GetEnumerator();
        }

        /// <summary>
        /// Returns true only when a handler was found and returned normally; an exception from the
        /// handler propagates to the caller instead of a result.
        /// </summary>
        public bool Run(T dispatchValue)
        {
            m_ran = true;

            Action<T> action;
            // Lookup uses the exact runtime type, so a value whose type derives from a registered
            // V finds no handler unless that subtype is registered too. A null dispatchValue throws
            // NullReferenceException here.
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                action(dispatchValue);
            }

            return res;
        }
    }

    /// <summary>
    /// Async counterpart: synchronous and Task-returning handlers are both stored as
    /// Func&lt;TParam, Task&gt;, so Run can await either the same way.
    /// </summary>
    public class DynDispatchAsync<TParam> : IEnumerable
    {
        public Dictionary<Type, Func<TParam, Task>> m_actions = new Dictionary<Type, Func<TParam, Task>>();
        private bool m_ran;

        public void Add<V>(Action<V> run)
            where V : TParam
        {
            // A synchronous handler runs to completion inside Run and is wrapped in an already
            // completed task. Because Run is async, any exception it throws comes back as a
            // faulted task from Run.
            m_actions[typeof(V)] = p =>
            {
                run((V)(object)p);
                return Task.FromResult(true);
            };
        }

        public void Add<V>(Func<V, Task> run)
            where V : TParam
        {
            // The handler's own task is returned, so Run awaits its real completion and observes
            // its exception.
            m_actions[typeof(V)] = p => run((V)(object)p);
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        /// <summary>
        /// Uses the same exact-type lookup as the synchronous Run. When nothing matches, the task
        /// completes with false without awaiting anything, and a null dispatchValue yields a
        /// faulted task rather than a synchronous throw.
        /// </summary>
        public async Task<bool> Run(TParam dispatchValue)
        {
            m_ran = true;

            Func<TParam, Task> action;
            var handled = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (handled)
            {
                await action(dispatchValue);
            }

            return handled;
        }
    }

    /// <summary>
    /// Same dispatch with one extra argument that Run hands unchanged to the handler; that argument
    /// plays no part in choosing the handler.
    /// </summary>
    public class DynDispatch<TDispatch, TParam1> : IEnumerable
    {
        public Dictionary<Type, Action<TDispatch, TParam1>> m_actions = new Dictionary<Type, Action<TDispatch, TParam1>>();
        private bool m_ran;

        public void Add<V>(Action<V, TParam1> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param) => { run((V)(object)dispatchValue, param); };
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param)
        {
            m_ran = true;

            Action<TDispatch, TParam1> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                action(dispatchValue, param);
            }

            return res;
        }
    }

    /// <summary>
    /// Two pass-through arguments; as in the other variants, only dispatchValue's exact type
    /// selects the handler.
    /// </summary>
    public class DynDispatch<TDispatch, TParam1, TParam2> : IEnumerable
    {
        public Dictionary<Type, Action<TDispatch, TParam1, TParam2>> m_actions = new Dictionary<Type, Action<TDispatch, TParam1, TParam2>>();
        private bool m_ran;

        public void Add<V>(Action<V, TParam1, TParam2> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param, param2) => { run((V)(object)dispatchValue, param, param2); };
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param, TParam2 param2)
        {
            m_ran = true;

            Action<TDispatch, TParam1, TParam2> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                action(dispatchValue, param, param2);
            }

            return res;
        }
    }

    /// <summary>
    /// Three pass-through arguments, forwarded in order as param, param2, param3.
    /// </summary>
    public class DynDispatch<TDispatch, TParam1, TParam2, TParam3> : IEnumerable
    {
        public Dictionary<Type, Action<TDispatch, TParam1, TParam2, TParam3>> m_actions = new Dictionary<Type, Action<TDispatch, TParam1, TParam2, TParam3>>();
        private bool m_ran;

        public void Add<V>(Action<V, TParam1, TParam2, TParam3> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param, param2, param3) => { run((V)(object)dispatchValue, param, param2, param3); };
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param, TParam2 param2, TParam3 param3)
        {
            m_ran = true;

            Action<TDispatch, TParam1, TParam2, TParam3> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                action(dispatchValue, param, param2, param3);
            }

            return res;
        }
    }

    /// <summary>
    /// Four pass-through arguments; handler lookup and the bool result match the smaller variants.
    /// </summary>
    public class DynDispatch<TDispatch, TParam1, TParam2, TParam3, TParam4> : IEnumerable
    {
        public Dictionary<Type, Action<TDispatch, TParam1, TParam2, TParam3, TParam4>> m_actions = new Dictionary<Type, Action<TDispatch, TParam1, TParam2, TParam3, TParam4>>();
        private bool m_ran;

        public void Add<V>(Action<V, TParam1, TParam2, TParam3, TParam4> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param, param2, param3, param4) => { run((V)(object)dispatchValue, param, param2, param3, param4); };
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param, TParam2 param2, TParam3 param3, TParam4 param4)
        {
            m_ran = true;

            Action<TDispatch, TParam1, TParam2, TParam3, TParam4> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                action(dispatchValue, param, param2, param3, param4);
            }

            return res;
        }
    }

    /// <summary>
    /// Returns the handler's result through an out parameter, while the bool still reports whether
    /// a handler matched.
    /// </summary>
    public class DynDispatchWithResult<TDispatch, TResult> : IEnumerable
    {
        public Dictionary<Type, Func<TDispatch, TResult>> m_actions = new Dictionary<Type, Func<TDispatch, TResult>>();
        private bool m_ran;

        public void Add<V>(Func<V, TResult> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue) => run((V)(object)dispatchValue);
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, out TResult output)
        {
            m_ran = true;
            // output is reset before the lookup so it is defined on a miss. For TResult int a miss
            // yields 0, which a handler might also return, so callers must test the bool rather
            // than the output.
            output = default(TResult);

            Func<TDispatch, TResult> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                output = action(dispatchValue);
            }

            return res;
        }
    }

    /// <summary>
    /// Result-returning variant with one pass-through argument; output defaults on a miss as in the
    /// single-argument form.
    /// </summary>
    public class DynDispatchWithResult<TDispatch, TResult, TParam1> : IEnumerable
    {
        public Dictionary<Type, Func<TDispatch, TParam1, TResult>> m_actions = new Dictionary<Type, Func<TDispatch, TParam1, TResult>>();
        private bool m_ran;

        public void Add<V>(Func<V, TParam1, TResult> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param) => run((V)(object)dispatchValue, param);
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param, out TResult output)
        {
            m_ran = true;
            output = default(TResult);

            Func<TDispatch, TParam1, TResult> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                output = action(dispatchValue, param);
            }

            return res;
        }
    }

    /// <summary>
    /// Two pass-through arguments before the out result.
    /// </summary>
    public class DynDispatchWithResult<TDispatch, TResult, TParam1, TParam2> : IEnumerable
    {
        public Dictionary<Type, Func<TDispatch, TParam1, TParam2, TResult>> m_actions = new Dictionary<Type, Func<TDispatch, TParam1, TParam2, TResult>>();
        private bool m_ran;

        public void Add<V>(Func<V, TParam1, TParam2, TResult> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param, param2) => run((V)(object)dispatchValue, param, param2);
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param, TParam2 param2, out TResult output)
        {
            m_ran = true;
            output = default(TResult);

            Func<TDispatch, TParam1, TParam2, TResult> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                output = action(dispatchValue, param, param2);
            }

            return res;
        }
    }

    /// <summary>
    /// Three pass-through arguments before the out result; same default-then-assign handling of
    /// output.
    /// </summary>
    public class DynDispatchWithResult<TDispatch, TResult, TParam1, TParam2, TParam3> : IEnumerable
    {
        public Dictionary<Type, Func<TDispatch, TParam1, TParam2, TParam3, TResult>> m_actions = new Dictionary<Type, Func<TDispatch, TParam1, TParam2, TParam3, TResult>>();
        private bool m_ran;

        public void Add<V>(Func<V, TParam1, TParam2, TParam3, TResult> run)
            where V : TDispatch
        {
            m_actions[typeof(V)] = (dispatchValue, param, param2, param3) => run((V)(object)dispatchValue, param, param2, param3);
        }

        public IEnumerator GetEnumerator()
        {
            return m_actions.GetEnumerator();
        }

        public bool Run(TDispatch dispatchValue, TParam1 param, TParam2 param2, TParam3 param3, out TResult output)
        {
            m_ran = true;
            output = default(TResult);

            Func<TDispatch, TParam1, TParam2, TParam3, TResult> action;
            var res = m_actions.TryGetValue(dispatchValue.GetType(), out action);

            if (res)
            {
                output = action(dispatchValue, param, param2, param3);
            }

            return res;
        }
    }
}
