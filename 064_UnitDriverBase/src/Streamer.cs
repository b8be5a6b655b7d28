/*
 * Connects a data receiver to a packetizer and a stream forwarder: the receiver's OnDataReceived
 * event is handled by the packetizer, which the constructor has given the forwarder.
 * StartStreaming connects the forwarder if needed, then subscribes the packetizer and starts the
 * receiver. StopStreaming and Dispose shut down the receiver before the forwarder.
 */
using System;
using UnitDriverBase.DataReceivers;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public class Streamer: IDisposable
    {
        private bool m_disposed;
        readonly IDataReceiver m_dataReceiver;
        readonly IPacketizer m_packetizer; 
        readonly IStreamForwarder m_streamForwarder;

        public Streamer(IStreamForwarder streamForwarder, IDataReceiver dataReceiver, IPacketizer packetizer)
        {
            m_disposed = false;
            m_dataReceiver = dataReceiver;
            m_packetizer = packetizer;
            m_streamForwarder = streamForwarder;
            // The forwarder is bound to the packetizer only here, so StartStreaming relies on this
            // binding already being set.
            packetizer.SetForwarder(streamForwarder);
        }

        ~Streamer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When called from the finalizer, disposing is false and only the flag is set, because the
        /// other objects may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_dataReceiver != null && m_dataReceiver.IsReceiving())
                    {
                        m_dataReceiver.StopReceiving();
                    }

                    if (m_streamForwarder != null &&
                        m_streamForwarder.IsConnected())
                    {
                        m_streamForwarder.Close();
                    }

                    if (m_packetizer != null)
                    {
                        m_packetizer.Dispose();
                    }
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Start streaming process
        /// </summary>
        public bool StartStreaming()
        {
            if (!m_streamForwarder.IsConnected())
            {
                if (!m_streamForwarder.Connect())
                {
                    // If connecting fails, no handler is attached and the receiver is not started.
                    return false;
                }
            }
            // Any earlier handler is removed first, so data is packetized once however often
            // StartStreaming is called.
            m_dataReceiver.OnDataReceived -= m_packetizer.Packetize;
            m_dataReceiver.OnDataReceived += m_packetizer.Packetize;
            return m_dataReceiver.StartReceiving();
        }

        /// <summary>
        /// Stop streaming process
        /// </summary>
        public bool StopStreaming()
        {
            bool success = false;
            m_dataReceiver.OnDataReceived -= m_packetizer.Packetize;
            var isConnected = m_streamForwarder.IsConnected();
            // If the forwarder is not connected, the receiver is not stopped and false is
            // returned, even though the handler was already removed.
            if (isConnected)
            {
                // Because && short-circuits, a failed StopReceiving skips Close and leaves the
                // forwarder connected.
                success = m_dataReceiver.StopReceiving() && m_streamForwarder.Close();
            }
            return success;
        }

        public bool SetConfig(ParamValuePairContainer paramValuePairContainer)
        {
            // The single & runs both SetConfig calls even if the first fails, and the result is
            // true only when both succeed.
            return m_dataReceiver.SetConfig(paramValuePairContainer) & 
                   m_streamForwarder.SetConfig(paramValuePairContainer);
        }
    }
}
