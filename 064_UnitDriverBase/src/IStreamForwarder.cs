/*
 * Sends IBuffer data over a connection: connect, check, reconnect and close each report a bool,
 * and SetConfig takes parameter pairs.
 */
using Lantedor.Memory;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public interface IStreamForwarder
    {
        bool Connect();
        bool IsConnected();
        void Send(IBuffer buffer);
        bool Reconnect();
        bool Close();
        bool SetConfig(ParamValuePairContainer paramValuePairContainer);
    }
}
