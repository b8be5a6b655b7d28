/*
 * Takes raw bytes with a length through Packetize and holds a target forwarder set by
 * SetForwarder; it is disposable.
 */
using System;

namespace UnitDriverBase
{
    public interface IPacketizer : IDisposable
    {
        void SetForwarder(IStreamForwarder target);
        void Packetize(byte[] bytes, int size);
    }
}
