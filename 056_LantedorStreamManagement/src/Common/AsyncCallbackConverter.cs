/*
 * Adapts an asynchronous operation yielding TFrom into one yielding TTo: when the source
 * completes, its result is converted and passed to a new result built with the stored callback and
 * context.
 */
using System;

namespace Lantedor.StreamManagement.Common
{
    internal class AsyncCallbackConverter<TFrom, TTo>
    {
        readonly AsyncCallback m_callback;
        readonly object m_context;
        readonly Func<TFrom, TTo> m_convert;

        public AsyncCallbackConverter(AsyncCallback callback, object context, Func<TFrom, TTo> convert)
        {
            m_callback = callback;
            m_context = context;
            m_convert = convert;
        }

        public void Callback(IAsyncResult ar)
        {
            var newResult = new AsyncResult<TTo>(m_callback, m_context);
            // A wrong result type at the cast, a rethrow from EndInvoke or a throwing converter
            // completes the new result with the exception rather than escaping the callback.
            try
            {
                var result = ((AsyncResult<TFrom>)ar).EndInvoke();
                var converted = m_convert(result);
                newResult.Complete(converted);
            }
            // ReSharper disable once CatchAllClause (marshall the error)
            catch (Exception e)
            {
                newResult.Complete(e);
            }
        }
    }
}
