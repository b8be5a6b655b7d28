/*
 * Wraps a payload object together with the channel it is sent on. The base Dispose does nothing;
 * ReleasableContent adds a reference on creation and releases it once on disposal, keeping a
 * reference-counted buffer alive while it waits in a queue. EventContent fixes the channel to
 * Event.
 */
using System;
using Lantedor.Memory;

namespace Lantedor.Media.Gateway.Source.Writers
{
    internal class StreamableContent : IDisposable
    {
        protected readonly object Content;

        public StreamChannel Channel { get; }
        public Type ContentType => Content.GetType();

        public StreamableContent(object content, StreamChannel channel)
        {
            Channel = channel;
            Content = content;
        }

        public T To<T>()
        {
            // A direct cast that throws on a type mismatch; Try returns default(T) instead.
            return (T)Content;
        }

        public T Try<T>()
        {
            if (!(Content is T))
                return default(T);
            return To<T>();
        }

        public virtual void Dispose()
        {
        }
    }

    internal class EventContent : StreamableContent
    {
        public EventContent(object content) : base(content, StreamChannel.Event)
        {
        }
    }

    internal class ReleasableContent : StreamableContent
    {
        private bool m_isDisposed;

        public ReleasableContent(IReferencableData referencable, StreamChannel channel) : base(referencable, channel)
        {
            referencable.AddRef();
        }

        public override void Dispose()
        {
            // Guards against repeated disposal, so the reference is released only once.
            if(m_isDisposed)
                return;

            m_isDisposed = true;
            ((IReferencableData)Content).Release();
        }
    }
}
