/*
 * Adds a UDP-port setting to the generic UDP listener. SetConfig reads ParameterType.UdpPort and
 * stores it in ReceptionPort when it differs from the current value.
 */
using Cameras.Common.Parameters;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using UnitDriverBase.CCR;

namespace UnitDriverBase.DataReceivers
{
    public class UdpListener : GenericUdpListener<ParamValuePairContainer, ParamValuePair, ParameterType>, IDataReceiver
    {
        public override bool SetConfig(ParamValuePairContainer paramValuePairContainer)
        {
            ParamValuePair vp;
            int udpPort = 1024;
            // .. Set UDP port if updated
            if (paramValuePairContainer.TryGetValue(ParameterType.UdpPort, out vp) && vp.TryGetIntValue(ref udpPort))
            {
                // An unchanged port causes no restart. A listener that is not receiving only
                // stores the port, which takes effect at its next start.
                if (udpPort != ReceptionPort)
                {
                    ReceptionPort = udpPort;

                    if (IsReceiving())
                    {
                        StopReceiving();
                        StartReceiving();
                    }
                }
            }
            return true;
        }
    }
}
