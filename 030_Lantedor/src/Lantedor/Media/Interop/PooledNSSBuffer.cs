/*
 * Wraps a single native INSSBuffer pointer so it can sit in a managed pool and be released through
 * either Dispose or the finalizer.
 */
using System;
using System.Runtime.ExceptionServices;
namespace Lantedor.Media.Interop
{
    public unsafe partial class PooledNSSBuffer : IDisposable
    {
        private INSSBuffer* m_pBuffer;
        private Boolean m_isDisposed;

        /// <summary>
        /// The pointer is stored exactly as given, with no null check.
        /// </summary>
        public unsafe PooledNSSBuffer(INSSBuffer* pBuffer)
        {
            m_pBuffer = pBuffer;
            m_isDisposed = false;
        }

        ~PooledNSSBuffer()  // Finalizer
        {
            Dispose(false);
        }

        public unsafe INSSBuffer* NSSBuffer()
        {
            return m_pBuffer;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!m_isDisposed)
                {
                    // The flag is set before ReleaseBuffer runs, so a second explicit Dispose
                    // skips the release even if the first call threw.
                    m_isDisposed = true;
                    ReleaseBuffer();
                }
            }
            else
            {
                ReleaseBuffer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit release the finalizer is suppressed, so the buffer is not released
            // again from the finalizer thread.
            GC.SuppressFinalize(this);
        }

    }
}
