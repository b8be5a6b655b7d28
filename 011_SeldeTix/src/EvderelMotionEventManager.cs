/*
 * Turns a stream of motion notifications into paired on/off events for a camera unit. The first
 * SetMotionOn call sends the on event, and every call re-arms a one-shot timer. If no further call
 * arrives within twice the configured interval, the timer callback sends the off event. One lock
 * serializes the callback and SetMotionOn, so the flag and the events sent stay consistent.
 */
namespace SeldeTix
{
    using System;
    using System.Threading;

    internal class EvderelMotionEventManager : IDisposable
    {
        private readonly object m_Syncobj = new object();

        private readonly EvderelUnit m_cameraUnit;

        private readonly int m_cameraMotionEventTimeIntervalSeconds;

        private Timer m_timer;

        private bool m_motionOn;

        private bool m_isDisposed;

        public EvderelMotionEventManager(EvderelUnit cameraUnit, int cameraMotionEventTimeIntervalSeconds)
        {
            m_cameraUnit = cameraUnit;
            m_cameraMotionEventTimeIntervalSeconds = cameraMotionEventTimeIntervalSeconds;
            // Created with no due time, so the timer does not fire until SetMotionOn arms it.
            m_timer = new Timer(SetMotionOff);
            m_motionOn = false;
        }

        protected void SetMotionOff(object stateInfo)
        {
            lock (m_Syncobj)
            {
                // Stops the timer before clearing the flag, so the off event is not sent again
                // until motion is reported once more.
                m_timer.Change(Timeout.Infinite, Timeout.Infinite);
                m_motionOn = false;
                m_cameraUnit.SendEventMotionOff();
            }
        }

        public void SetMotionOn()
        {
            lock (m_Syncobj)
            {
                // The delay is in milliseconds with no period, making the timer one-shot; an
                // interval of 5 seconds arms it for 10000 ms. The on event is sent only on the
                // off-to-on change.
                m_timer.Change(m_cameraMotionEventTimeIntervalSeconds * 2 * 1000, Timeout.Infinite);
                if (!m_motionOn)
                {
                    m_motionOn = true;
                    m_cameraUnit.SendEventMotionOn();
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// Finalizer
        /// </summary>
        ~EvderelMotionEventManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose of this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementation of Dispose
        /// </summary>
        /// <param name="disposing">true if being disposed intentionally, false if being disposed through the finalizer</param>
        protected void Dispose(bool disposing)
        {
            // From the finalizer only the flag is set; the timer is disposed and cleared only on
            // an explicit Dispose.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_timer != null)
                    {
                        m_timer.Dispose();
                        m_timer = null;
                    }
                }

                m_isDisposed = true;
            }
        }

        #endregion IDisposable
    }
}
