/*
 * Immutable, serializable timing settings for a network test. TimeOut bounds every service's loop
 * from its start, WaitInterval is the TCP sender's retry period and RetryCount caps the TCP
 * sender's checks.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    [DataContract]
    public sealed class TestParameters
    {
        [DataMember]
        public readonly int RetryCount;

        [DataMember]
        public readonly TimeSpan TimeOut;

        [DataMember]
        public readonly TimeSpan WaitInterval;


        public TestParameters(TimeSpan waitInterval, int retryCount, TimeSpan timeOut)
        {
            WaitInterval = waitInterval;
            TimeOut = timeOut;
            RetryCount = retryCount;
        }
    }
}
