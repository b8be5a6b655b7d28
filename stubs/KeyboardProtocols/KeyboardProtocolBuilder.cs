// Stand-in for the platform's CCTV keyboard protocol drivers: the builder that lists the keyboard protocols and
// builds one for the keyboard bridge (054's CctvKeyboardService and CctvExternalKeyboard call it). The drivers of
// the keyboards themselves are not in the checkout and are not rebuilt: no protocol is listed, and a protocol
// asked for by its identifier is not built (null), which leaves the keyboard unconnected.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Joystick;
using Lantedor.VideoSurveillance.Interfaces.Cctv;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    public static class KeyboardProtocolBuilder
    {
        /// <summary>The keyboard protocols the drivers offer: none here.</summary>
        public static IEnumerable<IKeyboardProtocol> KeyboardProtocols
        {
            get { return new IKeyboardProtocol[0]; }
        }

        /// <summary>The keyboard of the protocol with that identifier, reporting to the bridge; null for a protocol not offered.</summary>
        public static ICctvKeyboard Build(Guid protocolId, ICctvKeyboardBridge bridge)
        {
            return null;
        }

        /// <summary>Releases the keyboard built for that protocol; nothing is built here.</summary>
        public static void Destroy(Guid protocolId)
        {
        }
    }
}
