/*
 * Turns a Ping's PingCompleted event into CCR messages, retrying when the ping times out. Create
 * binds the ports, retry count and address into a private object and returns its
 * CompletedCallBack, which detaches itself from m_Sender.PingCompleted once an outcome is reached.
 * A Success reply posts EmptyValue to the result port. A timeout resends from the same Ping while
 * retries remain. Any other status, an event error or a thrown exception goes to the exception
 * port. On every path where unregister stays true, the handler detaches and the Ping is disposed.
 */
using System;
using static System.Math;
using System.Net;
using System.Net.NetworkInformation;
using Microsoft.Ccr.Core;

namespace UnitDriverBase.CCR
{
    internal sealed class PingResultToCCrResultFactory
    {
        public static PingCompletedEventHandler Create(Ping sender, Port<EmptyValue> portResult,
            Port<Exception> portException, int nbRetries, IPAddress ipAddress)
        {
            return new PingResultToCcrResult(sender, portResult, portException, nbRetries, ipAddress).CompletedCallBack;
        }

        private sealed class PingResultToCcrResult
        {
            private Ping m_Sender;
            private Port<EmptyValue> m_PortResult;
            private Port<Exception> m_PortException;
            private int m_NbRetries;
            private IPAddress m_ipAddress;

            internal PingResultToCcrResult(Ping sender, Port<EmptyValue> portResult, Port<Exception> portException,
                int nbRetries, IPAddress ipAddress)
            {
                m_Sender = sender;
                m_PortResult = portResult;
                m_PortException = portException;
                // A negative count is clamped to zero, so with -3 the first timeout is reported at
                // once.
                m_NbRetries = Max(nbRetries, 0);
                m_ipAddress = ipAddress;
            }

            internal void CompletedCallBack(object sender, PingCompletedEventArgs e)
            {
                try
                {
                    var unregister = true;
                    if (e.Error == null)
                    {
                        // e.Reply is read only when there is no Error. The return value tells
                        // whether the handler must stay attached for a resend.
                        unregister = HandlePingReply(sender as Ping, m_ipAddress, e.Reply.Status);
                    }
                    else
                    {
                        m_PortException.Post(e.Error);
                    }
                    // The handler stays subscribed only while a retry is pending, so that
                    // attempt's completion arrives here again.
                    if (unregister)
                    {
                        m_Sender.PingCompleted -= CompletedCallBack;
                        m_Sender.Dispose();
                    }
                }
                catch (Exception x)
                {
                    // Failures while handling the event are posted rather than thrown out of the
                    // event handler.
                    m_PortException.Post(x);
                }
            }

            internal bool HandlePingReply(Ping sender, IPAddress address, IPStatus status)
            {
                bool unregister = true;
                try
                {
                    switch (status)
                    {
                        case IPStatus.Success:
                            m_PortResult.Post(EmptyValue.SharedInstance);
                            break;

                        case IPStatus.TimedOut:
                            // The counter is decremented after it is compared. With nbRetries 2,
                            // the first timeout sees 2 and resends, the second sees 1 and resends,
                            // and the third sees 0 and posts the timeout exception: three attempts
                            // in all.
                            if (m_NbRetries-- > 0)
                            {
                                // There is still retries to do so try again.
                                // However, we don't remove the callback from the object
                                // so we are waiting for this second attempt...
                                // Retry ping
                                if (sender != null)
                                {
                                    unregister = false;
                                    // The resend reuses the same Ping and address with a null user
                                    // token, so this subscribed handler receives its completion.
                                    sender.SendAsync(address, null);
                                }
                            }
                            else
                            {
                                m_PortException.Post(new Exception(status.ToString()));
                            }
                            break;

                        default:
                            m_PortException.Post(new Exception(status.ToString()));
                            break;
                    }
                }
                catch (Exception x)
                {
                    m_PortException.Post(x);
                }
                return unregister;
            }
        }
    }
}
